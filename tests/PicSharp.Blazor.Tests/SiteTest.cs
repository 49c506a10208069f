/*
 * Shared base for the site tests: the constructor registers configuration, the Browser script
 * runtime, AntDesign, a named HttpClient routed into an in-memory test server and the app-service
 * clients, and Open then navigates and renders App. SignIn, Upload and PicsNum talk to the same
 * server directly, so tests set up and check data without the page. Each instance owns its
 * WebApplicationFactory and Browser, and xUnit makes one instance per test, so Store data and
 * storage start empty for every test.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using PicSharp.ApiStub;
using PicSharp.Application.Contacts;
using PicSharp.Blazor;
using PicSharp.Blazor.Services;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using AntDesign;

namespace PicSharp.Blazor.Tests
{
    /// <summary>
    /// Renders the site's App with the services that Program.cs registers, against the API
    /// stand-in hosted in the test process, in a browser whose storage and clipboard are in memory.
    /// </summary>
    public abstract class SiteTest : BunitContext
    {
        /// <summary>
        /// The tests only compare addresses against this base; no request is sent to it.
        /// </summary>
        protected const string PicUrl = "http://pics.test";
        /// <summary>
        /// The factory builds the program of Store's assembly on first use of Server or
        /// CreateClient, and Store is a singleton there, so every helper and the site share one
        /// Store.
        /// </summary>
        protected readonly WebApplicationFactory<Store> Api = new WebApplicationFactory<Store>();
        protected readonly Browser Browser = new Browser();

        protected SiteTest()
        {
            // WaitForAssertion, WaitForElement and WaitForComponent retry for up to ten seconds
            // before failing.
            DefaultWaitTimeout = System.TimeSpan.FromSeconds(10);
            Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["RemoteServices:PicSharp:BaseUrl"] = "http://localhost",
                ["PicUrl:Url"] = PicUrl,
            }).Build());
            // Browser answers the site's JS interop calls, turning storage, clipboard and window
            // opening into in-memory collections the tests read.
            Services.AddSingleton<IJSRuntime>(Browser);
            Services.AddAntDesign();
            // Requests from the client named cs go through the test server's in-memory handler
            // instead of the network; the unreachable-API test replaces this handler.
            Services.AddHttpClient("cs").ConfigurePrimaryHttpMessageHandler(() => Api.Server.CreateHandler());
            Services.AddApiClients();
        }

        protected NavigationManager Navigation => ((System.IServiceProvider)Services).GetRequiredService<NavigationManager>();

        protected IRenderedComponent<App> Open(string path)
        {
            // Navigating before rendering makes the router show the page for path on the first
            // render.
            Navigation.NavigateTo(path);
            return Render<App>();
        }

        protected static AngleSharp.Dom.IElement HeaderButton(IRenderedComponent<App> site, string caption)
        {
            // Single throws unless exactly one header button's text contains the caption.
            return site.FindAll("header button").Single(button => button.TextContent.Contains(caption));
        }

        /// <summary>
        /// Registers a user through the API and stores an access token as Login does.
        /// </summary>
        protected async Task<string> SignIn(string name = "alice")
        {
            var client = Api.CreateClient();
            // Registering a name twice gets the taken-name message as a normal answer, not an
            // exception, so SignIn can be called again for a name; the password is always pw,
            // which the login tests reuse.
            await client.PostAsJsonAsync("api/app/user/register", new { UserName = name, Password = "pw" });
            // Lowercase property names still bind, because minimal APIs read JSON with
            // case-insensitive names.
            var login = await client.PostAsJsonAsync("auth/login", new { username = name, password = "pw" });
            // A failed login answers 401 without a tokenContent field, so this line throws.
            var token = (await login.Content.ReadFromJsonAsync<Dictionary<string, object>>())["tokenContent"].ToString();
            // Only the access token is stored; the refresh token and expiry from the answer are
            // left out.
            Browser.Storage["access_token"] = token;
            return token;
        }

        private HttpClient ApiClient(string token)
        {
            var client = Api.CreateClient();
            // Store.UserOf compares the scheme ignoring case and looks up the rest of the header
            // as the token.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
            return client;
        }

        /// <summary>
        /// Uploads pictures into the user's first album through the API, as the upload area does.
        /// </summary>
        protected async Task<string> Upload(string token, int count)
        {
            var client = ApiClient(token);
            // Index 0 is the album Store.Register created, the only one a new user has.
            var album = (await client.GetFromJsonAsync<List<OutputAlbumDto>>("api/app/album"))[0];
            var form = new MultipartFormDataContent();
            for (var i = 0; i < count; i++)
            {
                // Each part is named imgs, the field the upload endpoint reads, with bytes made
                // distinct by i and an image/png type; for example i = 2 gives bytes 1, 2, 2 named
                // 2.png.
                form.Add(new ByteArrayContent(new byte[] { 1, 2, (byte)i }) { Headers = { ContentType = new MediaTypeHeaderValue("image/png") } }, "imgs", $"{i}.png");
            }
            // One request carries all count files; the answer is a JSON array with id, name,
            // status, url and thumbUrl for each file, in form order.
            var answer = await client.PostAsync($"uploadimgs/{album.Id}", form);
            return await answer.Content.ReadAsStringAsync();
        }

        protected async Task<int> PicsNum(string token)
        {
            // Without AlbumId the count covers all of the user's albums; Page and PageSize do not
            // change it.
            return await ApiClient(token).GetFromJsonAsync<int>("api/app/pic/count?Page=1&PageSize=10");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Api.Dispose();
        }
    }

    /// <summary>
    /// The site's script functions over in-memory storage; AntDesign's own calls get an empty
    /// answer of the type they ask for.
    /// </summary>
    public class Browser : IJSRuntime
    {
        public readonly Dictionary<string, string> Storage = new Dictionary<string, string>();
        public readonly List<string> Clipboard = new List<string>();
        public readonly List<string> Opened = new List<string>();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            object result = null;
            switch (identifier)
            {
                // The value is stored in its string form, and the call answers true.
                case "setItem": Storage[(string)args[0]] = args[1].ToString(); result = true; break;
                case "getItem": result = Storage.GetValueOrDefault((string)args[0]); break;
                // removeItem and openSwagger leave result null, so callers get default(TValue).
                case "removeItem": Storage.Remove((string)args[0]); break;
                case "copyUrl": Clipboard.Add((string)args[0]); result = true; break;
                case "openSwagger": Opened.Add((string)args[0]); break;
                // Any other identifier gets a new instance when TValue has a public parameterless
                // constructor; structs without one declared, such as int or bool, leave result
                // null.
                default:
                    if (typeof(TValue).GetConstructor(System.Type.EmptyTypes) != null)
                    {
                        result = System.Activator.CreateInstance<TValue>();
                    }
                    break;
            }
            // A result that is not a TValue, such as null or a string asked for as another type,
            // falls back to default(TValue), for example 0 or false.
            return new ValueTask<TValue>(result is TValue value ? value : default);
        }
    }
}
