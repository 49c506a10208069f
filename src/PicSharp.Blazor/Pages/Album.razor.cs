/*
 * Page component for browsing pictures. On initialization it loads every album and the first page
 * of pictures, then renders one button per album, a grid of picture cards and a pagination bar.
 * The single selectPicDto field is the shared query state: OnInitializedAsync, BtnClick and
 * PageChange each change it and then refetch picDtos, so a later page change keeps whatever album
 * filter an earlier button click set. Each picture card shows the full image with its thumbnail as
 * placeholder, and offers buttons that copy a link through JavaScript or remove the picture
 * through the picture service.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using OneOf;
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Pages
{
    [Route("/album")]
    public class Album:ComponentBase
    {
        /// <summary>
        /// Services supplied through the constructor; album reads the album list, and picAppService
        /// handles counting, paging and removal of pictures.
        /// </summary>
        private readonly IAlbumAppService album;
        private readonly IPicAppService picAppService;
        private readonly IConfiguration configuration;
        private readonly NavigationManager navigationManager;
        private readonly IJSRuntime jSRuntime;
        private readonly MessageService message;

        /// <summary>
        /// Supplied by an ancestor component; OnInitializedAsync hands load exceptions to it, so
        /// the page expects to be rendered under a provider of Error.
        /// </summary>
        [CascadingParameter]
        public Error Error { get; set; }

        public Album(IAlbumAppService album,IPicAppService picAppService,
            IConfiguration configuration, NavigationManager navigationManager,
            IJSRuntime jSRuntime,
            MessageService message)
        {
            this.album=album;
            this.picAppService=picAppService;
            this.configuration=configuration;
            this.navigationManager=navigationManager;
            this.jSRuntime=jSRuntime;
            this.message=message;
        }
        /// <summary>
        /// Builds the link from the PicUrl:Url setting plus the stored path, which is a different
        /// setting from the RemoteServices base that Cs uses for displayed images, then asks the
        /// JavaScript function copyUrl to copy it; its boolean result picks the success or the
        /// failure toast.
        /// </summary>
        public async Task GetUrl(string path)
        {
            string url = configuration.GetSection("PicUrl:Url").Value + path;
            if(await jSRuntime.InvokeAsync<bool>("copyUrl", url)==true)
            {
                await message.Success("已复制至剪贴板！");
            }
            else
            {
                await message.Error("复制失败！");
            }
            
        }
        /// <summary>
        /// 拼接圖片完整地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string Cs(string url)
        {
            // Plain concatenation with no separator: a base of "X/" and a path of "y.png" give
            // "X/y.png", so the configured base must end where the stored paths expect it to; Url
            // stays empty until OnInitializedAsync sets it.
            return Url+url;
        }
        /// <summary>
        /// 分類按鈕
        /// </summary>
        /// <param name="albumId"></param>
        /// <returns></returns>
        public async Task BtnClick(string albumId)
        {
            // Overwrites the shared query with this album, ascending order and page one of ten, so
            // any page or page size chosen earlier is reset; only picDtos is refreshed, and Total
            // keeps the value set during initialization.
            selectPicDto.AlbumId=albumId;
            selectPicDto.Order="asc";
            selectPicDto.Page=1;
            selectPicDto.PageSize=10;
            picDtos=await picAppService.GetPics(selectPicDto);
        }
        /// <summary>
        /// 刪除指定照片
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public async Task PicRemove(Guid guid)
        {
            await picAppService.RemovePic(guid);
        }
        protected override async Task OnInitializedAsync()
        {
            // Set before the try so that image addresses built by Cs have their base even when the
            // loads below fail.
            Url=configuration.GetSection("RemoteServices:PicSharp:BaseUrl").Value;
            try
            {
                // AlbumId stays unset here, so both the count and the first page cover pictures
                // from every album, and the same query object feeds both calls.
                selectPicDto.Order = "asc";
                selectPicDto.Page = 1;
                selectPicDto.PageSize = 10;
                AlbumDtos = await album.GetAllAlbums();
                //默認顯示全部照片
                Total = await picAppService.PicsNum(selectPicDto);
                picDtos = await picAppService.GetPics(selectPicDto);
            }
            catch (Exception e)
            {
                // A failure in any of the three service calls goes to the cascaded Error component
                // instead of escaping; fields not yet assigned keep their empty initial
                // collections, so rendering still works.
                await Error.ProcessError(e);
            }
        }
        /// <summary>
        /// 條數過多。換頁方法
        /// </summary>
        /// <param name="paginationEventArgs"></param>
        /// <returns></returns>
        public async Task PageChange(PaginationEventArgs paginationEventArgs)
        {
            // Keeps AlbumId and Order from the current query and swaps only the paging values, so
            // paging after an album button stays inside that album; this handler serves both
            // OnChange and OnShowSizeChange of the pagination bar.
            selectPicDto.Page=paginationEventArgs.Page;
            selectPicDto.PageSize=paginationEventArgs.PageSize;
            picDtos=await picAppService.GetPics(selectPicDto);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Hand-written render tree: the sequence numbers are fixed literals in source order
            // and are reused on every loop iteration, which lets Blazor's diff match elements
            // between renders; computing or reordering them would weaken that matching.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "album_pic");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "select_album");
            // AlbumDtos is empty until GetAllAlbums returns, so the first render shows no album
            // buttons.
            foreach (var albumDto in AlbumDtos)
            {
                builder.OpenComponent<Button>(4);
                builder.AddAttribute(5, "Type", "default");
                builder.AddAttribute(6, "Size", "large");
                builder.AddAttribute(7, "Icon", "picture");
                builder.AddAttribute(8, "Ghost", true);
                // The lambda captures the loop variable, so each button filters by its own album
                // id, turned into the string that BtnClick takes.
                builder.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BtnClick(albumDto.Id.ToString())));
                builder.AddAttribute(10, "ChildContent", new RenderFragment(buttonBuilder =>
                {
                    buttonBuilder.AddMarkupContent(11, "\r\n                默认相册\r\n            ");
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n\r\n    ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "showpic");
            // One Space card per picture in the current page of picDtos.
            foreach (var picDto in picDtos)
            {
                builder.OpenComponent<Space>(15);
                builder.AddAttribute(16, "Size", OneOf<string, (string, string)>.FromT0("12px"));
                builder.AddAttribute(17, "Class", "picall");
                builder.AddAttribute(18, "ChildContent", new RenderFragment(spaceBuilder =>
                {
                    spaceBuilder.OpenElement(19, "div");
                    spaceBuilder.AddAttribute(20, "class", "picbox");

                    spaceBuilder.OpenComponent<SpaceItem>(21);
                    spaceBuilder.AddAttribute(22, "Class", "pic");
                    spaceBuilder.AddAttribute(23, "ChildContent", new RenderFragment(itemBuilder =>
                    {
                        itemBuilder.OpenComponent<Image>(24);
                        itemBuilder.AddAttribute(25, "class", "img");
                        // Full image through Cs; while it loads, the placeholder shows the
                        // thumbnail, with preview turned off.
                        itemBuilder.AddAttribute(26, "Src", Cs(picDto.Path));
                        itemBuilder.AddAttribute(27, "Placeholder", new RenderFragment(placeholderBuilder =>
                        {
                            placeholderBuilder.OpenComponent<Image>(28);
                            placeholderBuilder.AddAttribute(29, "Preview", false);
                            placeholderBuilder.AddAttribute(30, "Src", Cs(picDto.ThumblPath));
                            placeholderBuilder.CloseComponent();
                        }));
                        itemBuilder.CloseComponent();
                    }));
                    spaceBuilder.CloseComponent();
                    spaceBuilder.AddMarkupContent(31, "\r\n                    ");

                    spaceBuilder.OpenElement(32, "div");
                    spaceBuilder.AddAttribute(33, "class", "picbtn");

                    spaceBuilder.OpenComponent<Button>(34);
                    spaceBuilder.AddAttribute(35, "Style", "width:50%;");
                    spaceBuilder.AddAttribute(36, "Type", "default");
                    spaceBuilder.AddAttribute(37, "Size", "large");
                    spaceBuilder.AddAttribute(38, "Icon", "copy");
                    spaceBuilder.AddAttribute(39, "Ghost", true);
                    spaceBuilder.AddAttribute(40, "Shape", "round");
                    // Copies a link that GetUrl builds from the raw path and its own setting, not
                    // the Cs address shown in the image.
                    spaceBuilder.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetUrl(picDto.Path)));
                    spaceBuilder.AddAttribute(42, "ChildContent", new RenderFragment(buttonBuilder =>
                    {
                        buttonBuilder.AddMarkupContent(43, "链接");
                    }));
                    spaceBuilder.CloseComponent();
                    spaceBuilder.AddMarkupContent(44, "\r\n                        ");

                    spaceBuilder.OpenComponent<Button>(45);
                    spaceBuilder.AddAttribute(46, "Style", "width:50%;");
                    spaceBuilder.AddAttribute(47, "Type", "default");
                    spaceBuilder.AddAttribute(48, "Size", "large");
                    spaceBuilder.AddAttribute(49, "Icon", "delete");
                    spaceBuilder.AddAttribute(50, "Ghost", true);
                    spaceBuilder.AddAttribute(51, "Shape", "round");
                    spaceBuilder.AddAttribute(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PicRemove(picDto.Id)));
                    spaceBuilder.AddAttribute(53, "ChildContent", new RenderFragment(buttonBuilder =>
                    {
                        buttonBuilder.AddMarkupContent(54, "删除");
                    }));
                    spaceBuilder.CloseComponent();

                    spaceBuilder.CloseElement();
                    spaceBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n\r\n    ");

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "pageinfo");
            builder.OpenComponent<Pagination>(58);
            // Total drives the page count; with PageSize 10 and a Total of 37 the bar shows four
            // pages.
            builder.AddAttribute(59, "Total", Total);
            builder.AddAttribute(60, "ShowSizeChanger", true);
            builder.AddAttribute(61, "ShowQuickJumper", true);
            builder.AddAttribute(62, "PageSizeOptions", new int[] { 10, 20, 50, 55 });
            builder.AddAttribute(63, "OnChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageChange));
            builder.AddAttribute(64, "OnShowSizeChange", EventCallback.Factory.Create<PaginationEventArgs>(this, PageChange));
            // OneOf selects the function form of ShowTotal rather than a RenderFragment.
            builder.AddAttribute(65, "ShowTotal", OneOf<Func<PaginationTotalContext, string>, RenderFragment<PaginationTotalContext>>.FromT0(showTotal));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(66, "\r\n\r\n\r\n\r\n");
            // Styles are emitted inline after the markup; .picall uses height 0 with
            // padding-bottom 17% so each card's height follows its width.
            builder.AddMarkupContent(67, "<style>\r\n    .album_pic {\r\n        display: flex;\r\n        width: 100%;\r\n        height:100%;\r\n        flex-flow:column wrap;\r\n        justify-content:space-between;\r\n        align-content:center;\r\n    }\r\n    .select_album {\r\n        display: flex;\r\n        width: 100%;\r\n        height: 8%;\r\n    }\r\n   \r\n    .pageinfo {\r\n        display: flex;\r\n        width: 100%;\r\n        height: 8%;\r\n        flex-flow: row nowrap;\r\n        justify-content: center;\r\n        align-content: center;\r\n    }\r\n    .showpic {\r\n        display: flex;\r\n        width: 100%;\r\n        height: 84%;\r\n        flex-flow: row wrap;\r\n        justify-content: space-around;\r\n        overflow-y: auto;\r\n        overflow-x: hidden;\r\n        -ms-overflow-style: none;\r\n        overflow: -moz-scrollbars-none;\r\n    }\r\n\r\n    .showpic::-webkit-scrollbar {\r\n        display: none\r\n    }\r\n\r\n    .picall {\r\n        display: flex;\r\n        flex-flow: column wrap;\r\n        justify-content: space-around;\r\n        align-content: space-around;\r\n        width: 17%;\r\n        height: 0;\r\n        padding-bottom: 17%;\r\n        position: relative;\r\n    }\r\n    .picbox {\r\n        display: flex;\r\n        width: 100%;\r\n        height: 100%;\r\n        position: absolute;\r\n        margin-top: 100%;\r\n        flex-flow: column wrap;\r\n        justify-content: flex-start;\r\n        align-content: center;\r\n    }\r\n    .pic {\r\n        margin-top:1%;\r\n        display: flex;\r\n        width: 100%;\r\n        height: 85%;\r\n        position:relative;\r\n    }\r\n    .img {\r\n        display: flex;\r\n        width: 100%;\r\n        height: 100%;\r\n        position: relative;\r\n    }\r\n    .picbtn {\r\n        display: flex;\r\n        width: 100%;\r\n        height: 10%;\r\n        position: relative;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Picture count for the pagination bar, set only in OnInitializedAsync.
        /// </summary>
        int Total;

        string Url = string.Empty;

        /// <summary>
        /// Shared query state changed by initialization, album buttons and paging; each fetch reads
        /// whatever values it holds at that moment.
        /// </summary>
        SelectPicDto selectPicDto = new SelectPicDto();
        /// <summary>
        /// Formats the pagination summary; a total of 37 renders as "共 37 条".
        /// </summary>
        private Func<PaginationTotalContext, string> showTotal = ctx => $"共 {ctx.Total} 条";
        /// <summary>
        /// Starts as an empty collection so the render loop never meets null before the service
        /// returns; picDtos below is set up the same way.
        /// </summary>
        private Collection<OutputAlbumDto> AlbumDtos = new Collection<OutputAlbumDto>();

        List<OutputPicDto> picDtos = new List<OutputPicDto>();
    }
}
