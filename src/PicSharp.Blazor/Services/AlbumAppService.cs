/*
 * Reads the signed-in user's albums by sending one GET through the injected TokenClient, which is
 * shared with the other app-service clients in the same scope, and parsing the JSON answer.
 */
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Auth;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Services
{
    public class AlbumAppService : IAlbumAppService
    {
        private readonly TokenClient client;

        public AlbumAppService(TokenClient client)
        {
            this.client = client;
        }

        public async Task<Collection<OutputAlbumDto>> GetAllAlbums()
        {
            var content = await client.Send(HttpMethod.Get, "api/app/album");
            // The answer must be a JSON array of objects with Id and AlbumName; a JSON null body
            // yields null rather than an empty collection.
            return await content.ReadFromJsonAsync<Collection<OutputAlbumDto>>();
        }
    }
}
