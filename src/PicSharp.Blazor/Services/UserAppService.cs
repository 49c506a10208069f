/*
 * Registers a user by posting the form as JSON through the injected TokenClient and returning the
 * API's answer as text.
 */
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Auth;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace PicSharp.Blazor.Services
{
    public class UserAppService : IUserAppService
    {
        private readonly TokenClient client;

        public UserAppService(TokenClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The API answers the text "true" or the message to show.
        /// </summary>
        public async Task<string> Register(InputUserDto input)
        {
            var content = await client.Send(HttpMethod.Post, "api/app/user/register", JsonContent.Create(input));
            // The body is read raw, not as JSON: a minimal API that returns a string writes it as
            // plain text, so this gives true or the message without JSON quotes.
            return await content.ReadAsStringAsync();
        }
    }
}
