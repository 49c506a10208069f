/*
 * Blazor registration page that sends the form model to the user service when the form is
 * submitted. The service's string result picks the outcome. "true" shows a success notification
 * and then moves to /login. Any other text is shown as an error notification. Any exception is
 * passed to the cascaded Error component.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Shared;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Pages
{
    [Route("/register")]
    public partial class Register
    {
        /// <summary>
        /// Cascaded from an ancestor component and used only in RegisterUser's catch block to
        /// handle exceptions.
        /// </summary>
        [CascadingParameter] public Error Error { get; set; }
        public readonly IUserAppService user;
        public readonly IHttpClientFactory httpClientFactory;
        public readonly IConfiguration configuration;
        public readonly NavigationManager navigationManager;
        public readonly IJSRuntime jsRuntime;
        public readonly NotificationService notice;
        public bool loading;
        /// <summary>
        /// Bound to the form and kept across submits, so a failed attempt leaves the entered values
        /// in place.
        /// </summary>
        public InputUserDto model = new InputUserDto();
        public Register(IUserAppService user, IHttpClientFactory httpClientFactory, IConfiguration configuration, NavigationManager navigationManager, IJSRuntime jsRuntime, NotificationService notice)
        {
            this.user = user;
            this.httpClientFactory = httpClientFactory;
            this.configuration = configuration;
            this.navigationManager = navigationManager;
            this.jsRuntime = jsRuntime;
            this.notice = notice;
        }
        public async Task RegisterUser()
        {
            try
            {
                var result = await user.Register(model);
                // The service returns "true" on success and a message otherwise. The ordinal,
                // case-sensitive match sends "True" to the error branch.
                if (result.Equals("true"))
                {
                    await notice.Open(new NotificationConfig()
                    {
                        Message = "注册成功",
                        Description = "注册成功,等待跳转到登录页面！",
                        NotificationType = NotificationType.Success,
                        Placement = NotificationPlacement.BottomRight
                    });
                    // Runs only after the notification call has been awaited.
                    navigationManager.NavigateTo("/login");
                }
                else
                {
                    // The returned text serves as both the title and the start of the description.
                    await notice.Open(new NotificationConfig()
                    {
                        Message = result,
                        Description = result + ",请检查后重新注册！",
                        NotificationType = NotificationType.Error,
                        Placement = NotificationPlacement.BottomRight
                    });
                }
            }
            catch (Exception ex)
            {
                // Also catches failures from the notification and navigation calls, not only from
                // Register.
                await Error.ProcessError(ex);
            }
        }
        public async Task OnFinish(EditContext editContext)
        {
            // The form has no separate nickname input, so the user name is copied into NickName
            // before the model is sent.
            model.NickName = model.UserName;
            await RegisterUser();
        }

        /// <summary>
        /// Invalid submissions end here without calling RegisterUser.
        /// </summary>
        public void OnFinishFailed(EditContext editContext)
        {

        }
    }
}
