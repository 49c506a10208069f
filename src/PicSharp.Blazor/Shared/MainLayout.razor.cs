/*
 * Drives the layout's upload drawer. Opening it checks login, loads albums and builds a bearer
 * Authorization header from the cascaded Error's token. Picking an album sets the upload URL and
 * reveals the uploader. Each successful upload's response writes the server id and thumbnail URL
 * onto the file item, which remove later parses to delete the picture.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Auth;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace PicSharp.Blazor.Shared
{
    public partial class MainLayout : LayoutComponentBase
    {
        [CascadingParameter] public Error Error { get; set; }
        /// <summary>
        /// 上传所需
        /// </summary>
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        [Inject] private IPicAppService pic { get; set; }
        [Inject] private MessageService _message { get; set; }
        [Inject] private IAlbumAppService album { get; set; }
        [Inject] private IConfiguration configuration { get; set; }
        [Inject] private IJSRuntime jsRuntime { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The login check runs on first render; the cascaded Error must be present.
            await Error.LoginStatus();
        }
        /// <summary>
        /// 上传插件部分
        /// </summary>
        private string placement = "top";
        private bool visible;

        private async Task open()
        {
            try
            {
                // The drawer is made visible before the awaits, so it shows while albums load.
                visible = true;
                albums = await album.GetAllAlbums();
                await Error.LoginStatus();
                // The header is rebuilt on each open, after LoginStatus, from the token Error then
                // holds.
                headers = new Dictionary<string, string>()
                {
                    { "Authorization",$"bearer {Error.AccessToken}"},
                };
            }
            catch (Exception e)
            {
                // Failures from album loading or the login check both go to ProcessError.
                await Error.ProcessError(e);
            }
        }

        private void close()
        {
            visible = false;
            StateHasChanged();
        }

        private async Task<bool> remove(UploadFileItem file)
        {
            // Guid.Parse throws if the item's Id was not set by a successful response.
            return await pic.RemovePic(Guid.Parse(file.Id));
        }
        private string upload_show = "display:none";
        private string UploadUrl = "";
        private void OnSingleCompleted(UploadInfo fileinfo)
        {
            if (fileinfo.File.State == UploadState.Success)
            {
                // With several entries in the response, the loop leaves the last one's id and URL
                // on the file.
                var list = fileinfo.File.GetResponse<Collection<ResponseModel>>();
                foreach (var res in list)
                {
                    fileinfo.File.Id = res.id.ToString();
                    // No separator is added: base "B" and thumbUrl "/t/1.png" give "B/t/1.png".
                    fileinfo.File.Url = configuration.GetSection("RemoteServices:PicSharp:BaseUrl").Value + res.thumbUrl;
                }
            }
        }

        public class ResponseModel
        {
            public Guid id { get; set; }
            public string name { get; set; }
            public string status { get; set; }
            public string url { get; set; }
            public string thumbUrl { get; set; }
        }
        //select下拉事件
        private Collection<OutputAlbumDto> albums = new Collection<OutputAlbumDto>();
        private void handleChange(string value)
        {
            // The value "abc" gives "{PicUrl:Url}/uploadimgs/abc".
            UploadUrl = $"{configuration.GetSection("PicUrl:Url").Value}/uploadimgs/{value}";
            upload_show = "display:flex;";
            StateHasChanged();
        }
    }
}
