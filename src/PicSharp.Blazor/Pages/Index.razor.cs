/*
 * Home page at the root route that renders a single fixed image sized to fill its container,
 * together with the style rule that sizes it.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using PicSharp.Blazor.Shared;


namespace PicSharp.Blazor.Pages
{
    [Route("/")]
    public class Index : ComponentBase
    {
        private readonly IJSRuntime jsRuntime;
        private readonly IConfiguration configuration;
        private readonly NavigationManager navigationManager;
        private readonly NotificationService notice;

        [CascadingParameter]
        public Error Error { get; set; }
        public Index(IJSRuntime jsRuntime, IConfiguration configuration, NavigationManager navigationManager, NotificationService notice)
        {
            this.jsRuntime = jsRuntime;
            this.configuration = configuration;
            this.navigationManager = navigationManager;
            this.notice = notice;
        }

        /// <summary>
        /// Both pieces are static markup added as raw content with sequence numbers 0 and 1, so the
        /// output is the same on every render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<img src=\"/wallhaven-72w5pv_3840x1600.png\" class=\"pic\">\r\n");
            builder.AddMarkupContent(1, "<style>\r\n    .pic {\r\n        display:flex;\r\n        height:100%;\r\n        width:100%;\r\n    }\r\n</style>");
        }
    }
}
