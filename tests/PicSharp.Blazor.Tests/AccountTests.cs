/*
 * Drives the register and login pages through the rendered App against the in-process API and
 * checks notices, navigation and stored tokens. Existing users are created directly through the
 * API with SignIn, and Browser.Storage is then cleared when a test needs the page signed out for a
 * user the API already knows. Submit fills the AntDesign inputs by position and submits the form.
 */
using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace PicSharp.Blazor.Tests
{
    public class AccountTests : SiteTest
    {
        /// <summary>
        /// Hands each value to its field's binding, as AntDesign's Input does once the typed text
        /// settles, then submits the form.
        /// </summary>
        private static void Submit(IRenderedComponent<App> site, params string[] values)
        {
            // Fields are matched by position: the first value goes to the first Input found, so
            // values must follow the form's field order, and inputs beyond the values keep what
            // they hold.
            var inputs = site.FindComponents<AntDesign.Input<string>>();
            for (var i = 0; i < values.Length; i++)
            {
                var input = inputs[i].Instance;
                // Copying into locals makes each lambda capture this pass's input and value; the
                // for loop's i is one shared variable, so a lambda that read it after the loop
                // would see the final count.
                var value = values[i];
                site.InvokeAsync(() => input.ValueChanged.InvokeAsync(value));
            }
            site.Find("form").Submit();
        }

        [Fact]
        public void Registering_a_new_user_gives_a_notice_and_goes_to_login()
        {
            var site = Open("/register");
            Submit(site, "bob", "pw", "bob@example.com");
            site.WaitForAssertion(() => Assert.Contains("注册成功", site.Find(".ant-notification-notice").TextContent));
            site.WaitForAssertion(() => Assert.Equal("http://localhost/login", Navigation.Uri));
        }

        [Fact]
        public async Task Registering_a_taken_name_shows_the_api_message()
        {
            await SignIn("bob");
            // SignIn has registered bob and stored a token; clearing storage keeps bob in the
            // API's Store but opens the page signed out.
            Browser.Storage.Clear();
            var site = Open("/register");
            Submit(site, "bob", "other", "");
            // The notice carries the text Store.Register returns for a name already in its users,
            // and the page does not navigate away.
            site.WaitForAssertion(() => Assert.Contains("用户名已存在", site.Find(".ant-notification-notice").TextContent));
            Assert.Equal("http://localhost/register", Navigation.Uri);
        }

        [Fact]
        public async Task Logging_in_stores_the_tokens_and_goes_home_signed_in()
        {
            await SignIn("carol");
            Browser.Storage.Clear();
            var site = Open("/login");
            Submit(site, "carol", "pw");
            site.WaitForAssertion(() => Assert.Equal("http://localhost/", Navigation.Uri));
            // Assert.Equal compares in sequence, so this expects exactly these three keys, in the
            // order the Dictionary enumerates them.
            Assert.Equal(new[] { "access_token", "refresh_token", "expires" }, Browser.Storage.Keys);
            Assert.DoesNotContain("display:none", HeaderButton(site, "登出").GetAttribute("style"));
        }

        [Fact]
        public async Task A_wrong_password_shows_the_wrong_credentials_notice()
        {
            await SignIn("carol");
            Browser.Storage.Clear();
            var site = Open("/login");
            Submit(site, "carol", "wrong");
            site.WaitForAssertion(() => Assert.Contains("用户名密码错误", site.Find(".ant-notification-notice").TextContent));
            // A failed login writes nothing to storage, not even a partial set of tokens.
            Assert.Empty(Browser.Storage);
        }

        [Fact]
        public void An_unreachable_api_shows_an_error_and_stops_the_login_spinner()
        {
            // Registered after the base constructor's, so these win: the base URL points at port 1
            // on localhost and the named client gets a real socket handler instead of the test
            // server's, making the login request fail to connect.
            Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["RemoteServices:PicSharp:BaseUrl"] = "http://localhost:1",
            }).Build());
            Services.AddHttpClient("cs").ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler());
            var site = Open("/login");
            Submit(site, "carol", "pw");
            site.WaitForAssertion(() => Assert.Contains("出错了", site.Find(".ant-notification-notice").TextContent));
            // No button keeps the ant-btn-loading class once the error is shown, so the spinner is
            // reset on failure.
            site.WaitForAssertion(() => Assert.Empty(site.FindAll(".ant-btn-loading")));
        }

        [Fact]
        public async Task Opening_login_while_signed_in_shows_a_notice_and_goes_home()
        {
            await SignIn();
            var site = Open("/login");
            site.WaitForAssertion(() => Assert.Contains("您已经登录了", site.Find(".ant-notification-notice").TextContent));
            site.WaitForAssertion(() => Assert.Equal("http://localhost/", Navigation.Uri));
        }
    }
}
