using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PicSharp.Application.Contacts
{
    public interface IAlbumAppService
    {
        /// <summary>
        /// The signed-in user's albums.
        /// </summary>
        Task<Collection<OutputAlbumDto>> GetAllAlbums();
    }
}
