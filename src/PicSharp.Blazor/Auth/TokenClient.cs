/*
 * Sends an HTTP request to the configured API and returns the response body. It attaches the
 * browser-stored access token as a bearer header when one exists. Each call creates its own named
 * client and reads the base URL and token fresh, so nothing is cached between calls.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Auth
{
    /// <summary>
    /// Sends requests to the API at RemoteServices:PicSharp:BaseUrl with the access token that
    /// Login put in browser storage.
    /// </summary>
    public class TokenClient
    {
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IConfiguration configuration;
        private readonly IJSRuntime jsRuntime;

        public TokenClient(IHttpClientFactory httpClientFactory, IConfiguration configuration, IJSRuntime jsRuntime)
        {
            this.httpClientFactory = httpClientFactory;
            this.configuration = configuration;
            this.jsRuntime = jsRuntime;
        }

        /// <summary>
        /// Throws HttpRequestException unless the API answers with a success status.
        /// </summary>
        public async Task<HttpContent> Send(HttpMethod method, string path, HttpContent content = null)
        {
            var client = httpClientFactory.CreateClient("cs");
            // A missing base URL setting makes the Uri constructor throw before any request is
            // sent.
            client.BaseAddress = new Uri(configuration.GetSection("RemoteServices:PicSharp:BaseUrl").Value);
            var request = new HttpRequestMessage(method, path) { Content = content };
            var token = await jsRuntime.InvokeAsync<string>("getItem", "access_token");
            // With no stored token, the request goes out without an Authorization header.
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("bearer", token);
            }
            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return response.Content;
        }
    }
}
