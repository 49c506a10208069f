/*
 * Blazor login page that posts the form's username and password as JSON to auth/login under the
 * configured base URL. On HTTP 200 it stores the returned tokens and expiry through JavaScript,
 * awaits the cascaded Error component's LoginStatus, and navigates to the root page. Any other
 * status shows an error notification, and OnFinish passes exceptions to Error.ProcessError. On
 * initialization, a stored access_token sends the user straight back to the root page.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using PicSharp.Blazor.Shared;
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Pages
{
    [Route("/login")]
    public partial class Login:ComponentBase
    {
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IConfiguration configuration;
        private readonly NavigationManager navigationManager;
        private readonly IJSRuntime jsRuntime;
        private readonly NotificationService notice;

        [CascadingParameter]
        public Error Error { get; set; }

        /// <summary>
        /// Form model; Newtonsoft serializes it with these lowercase property names, so the request
        /// body carries username and password keys.
        /// </summary>
        private UserLogin model = new UserLogin();

        public Login(
            IHttpClientFactory httpClientFactory,
            IConfiguration configuration,
            NavigationManager navigationManager,
            IJSRuntime jsRuntime,
            NotificationService notice
        )
        {
            this.httpClientFactory = httpClientFactory;
            this.configuration = configuration;
            this.navigationManager = navigationManager;
            this.jsRuntime = jsRuntime;
            this.notice = notice;
        }
        /// <summary>
        /// Set at the start of GetToken and cleared only on failure paths, because success
        /// navigates away.
        /// </summary>
        private bool loading = false;
        public class UserLogin
        {
            [Required]
            public string username { get; set; }

            [Required]
            public string password { get; set; }
        }

        /// <summary>
        /// Shape of the success response, deserialized by Newtonsoft with its default property-name
        /// matching.
        /// </summary>
        public class JwtToken
        {
            public string TokenContent { get; set; }

            public string RefreshToken { get; set; }

            public DateTime Expires { get; set; }
        }

        public async Task GetToken()
        {
            loading = true;
            // The base address is read from configuration on every call; if the setting is
            // missing, the Uri constructor throws and OnFinish handles it.
            var client = this.httpClientFactory.CreateClient("cs");
            var baseAddress = configuration.GetSection("RemoteServices:PicSharp:BaseUrl").Value;
            client.BaseAddress = new Uri(baseAddress);
            var body = new StringContent(JsonConvert.SerializeObject(model), null,"application/json");
            var res = await client.PostAsync("auth/login", body);
            // Only exactly 200 counts as success, so statuses such as 201 or 204 take the error
            // branch.
            if(res.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var jwtContent = await res.Content.ReadAsStringAsync();
                var token = JsonConvert.DeserializeObject<JwtToken>(jwtContent);
                await jsRuntime.InvokeAsync<bool>("setItem", new[] { "access_token", token.TokenContent });
                await jsRuntime.InvokeAsync<bool>("setItem", new[] { "refresh_token", token.RefreshToken });
                // Uses an object array because Expires is a DateTime, not a string.
                await jsRuntime.InvokeAsync<bool>("setItem", new object[] { "expires", token.Expires });

                client.Dispose();
                await Error.LoginStatus();
                this.navigationManager.NavigateTo("/", forceLoad: false);

                token = null;
            }
            else
            {
                loading = false;
                // Waits one second, re-renders so the cleared loading flag shows, then opens the
                // notification.
                await Task.Delay(1000);
                await InvokeAsync(StateHasChanged);
                await this.notice.Open(new NotificationConfig()
                {
                    Message = "用户名密码错误",
                    Description = "用户名密码错误，请检查您的用户名密码",
                    NotificationType = NotificationType.Error,
                    Placement = NotificationPlacement.BottomRight
                });
            }
            
        }

        private async Task OnFinish(EditContext editContext)
        {
            try
            {
                await GetToken();
            }
            catch (Exception e)
            {
                // Clears the flag so the form can be submitted again after an exception.
                loading = false;
                await Error.ProcessError(e);
            }
        }

        private void OnFinishFailed(EditContext editContext)
        {
            
        }

        protected async override Task OnInitializedAsync()
        {
            var token = await jsRuntime.InvokeAsync<string>("getItem","access_token");
            // Any non-null stored value counts as already logged in.
            if (token != null)
            {
                await Error.ShowError("您已经登录了", "您已经登录了，无须重新登录！");
                this.navigationManager.NavigateTo("/", forceLoad: false);
            }
        }
    }
}
