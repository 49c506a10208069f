using Microsoft.Extensions.DependencyInjection;
using PicSharp.Application.Contacts;
using PicSharp.Blazor.Auth;

namespace PicSharp.Blazor.Services
{
    public static class ApiClientServiceCollectionExtensions
    {
        /// <summary>
        /// The clients of the API behind the app-service contracts, one set per circuit.
        /// </summary>
        public static IServiceCollection AddApiClients(this IServiceCollection services)
        {
            return services.AddScoped<TokenClient>()
                .AddScoped<IAlbumAppService, AlbumAppService>()
                .AddScoped<IPicAppService, PicAppService>()
                .AddScoped<IUserAppService, UserAppService>();
        }
    }
}
