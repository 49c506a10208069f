/*
 * Implements the picture contract over HTTP: each method sends one request through the injected
 * TokenClient and reads the JSON answer as the contract's return type. GetPics and PicsNum build
 * their query from the same SelectPicDto through Query, so a page of pictures and the total count
 * always use one filter.
 */
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Auth;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Services
{
    public class PicAppService : IPicAppService
    {
        private readonly TokenClient client;

        public PicAppService(TokenClient client)
        {
            this.client = client;
        }

        public async Task<List<OutputPicDto>> GetPics(SelectPicDto input)
        {
            var content = await client.Send(HttpMethod.Get, "api/app/pic" + Query(input));
            return await content.ReadFromJsonAsync<List<OutputPicDto>>();
        }

        public async Task<int> PicsNum(SelectPicDto input)
        {
            var content = await client.Send(HttpMethod.Get, "api/app/pic/count" + Query(input));
            return await content.ReadFromJsonAsync<int>();
        }

        public async Task<bool> RemovePic(Guid id)
        {
            var content = await client.Send(HttpMethod.Delete, $"api/app/pic/{id}");
            return await content.ReadFromJsonAsync<bool>();
        }

        private static string Query(SelectPicDto input)
        {
            // Null AlbumId or Order is sent as an empty value, and both strings are escaped.
            // Example: AlbumId null, Order "desc", Page 2, PageSize 10 gives
            // ?AlbumId=&Order=desc&Page=2&PageSize=10.
            return $"?AlbumId={Uri.EscapeDataString(input.AlbumId ?? "")}&Order={Uri.EscapeDataString(input.Order ?? "")}&Page={input.Page}&PageSize={input.PageSize}";
        }
    }
}
