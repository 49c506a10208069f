/*
 * Checks the site's shell: the home page's header, wallpaper and footer, which header buttons are
 * shown or hidden depending on a stored access token, logout, the API button and the notice for a
 * failed call. Hidden buttons carry display:none in their inline style, which StyleOf reads.
 */
using Bunit;
using Xunit;

namespace PicSharp.Blazor.Tests
{
    public class LayoutTests : SiteTest
    {
        private static string StyleOf(IRenderedComponent<App> site, string caption)
        {
            // HeaderButton throws unless exactly one header button's text contains the caption.
            return HeaderButton(site, caption).GetAttribute("style");
        }

        [Fact]
        public void Home_shows_the_wallpaper_under_the_header_and_footer()
        {
            var site = Open("/");
            Assert.NotNull(site.Find(".header .logo img"));
            Assert.Equal("/wallhaven-72w5pv_3840x1600.png", site.Find(".content img.pic").GetAttribute("src"));
            Assert.Contains("Powered By", site.Find(".footer").TextContent);
        }

        [Fact]
        public void Header_shows_sign_in_buttons_without_a_token()
        {
            var site = Open("/");
            Assert.DoesNotContain("display:none", StyleOf(site, "登录"));
            Assert.DoesNotContain("display:none", StyleOf(site, "注册"));
            Assert.Contains("display:none", StyleOf(site, "上传"));
            Assert.Contains("display:none", StyleOf(site, "登出"));
        }

        [Fact]
        public void Logout_removes_the_tokens_and_switches_the_header_back()
        {
            // The header treats any stored access_token as signed in, even this one the API never
            // issued.
            Browser.Storage["access_token"] = "token";
            Browser.Storage["refresh_token"] = "refresh";
            var site = Open("/album");
            Assert.Contains("display:none", StyleOf(site, "登录"));
            Assert.DoesNotContain("display:none", StyleOf(site, "相册"));

            HeaderButton(site, "登出").Click();

            // Logout removes both keys through Browser's removeItem, so Storage ends empty, then
            // the site returns home.
            site.WaitForAssertion(() => Assert.Empty(Browser.Storage));
            Assert.DoesNotContain("display:none", StyleOf(site, "登录"));
            Assert.Contains("display:none", StyleOf(site, "登出"));
            Assert.Equal("http://localhost/", Navigation.Uri);
        }

        [Fact]
        public void Api_button_opens_the_swagger_page()
        {
            var site = Open("/");
            HeaderButton(site, "API").Click();
            // The API button passes PicUrl plus /swagger to the openSwagger script call, which
            // Browser records in Opened.
            site.WaitForAssertion(() => Assert.Equal(new[] { PicUrl + "/swagger" }, Browser.Opened));
        }

        [Fact]
        public void A_failed_call_shows_an_error_notification()
        {
            // The API's signed-in endpoints answer 401 for a token Store.UserOf cannot find;
            // clicking upload makes such a call, and the notice must show the status.
            Browser.Storage["access_token"] = "not a token of the API";
            var site = Open("/");
            HeaderButton(site, "上传").Click();
            site.WaitForAssertion(() => Assert.Contains("401", site.Find(".ant-notification-notice").TextContent));
        }
    }
}
