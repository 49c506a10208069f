using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PicSharp.Application.Contacts
{
    public interface IPicAppService
    {
        /// <summary>
        /// One page of the signed-in user's pictures; an empty AlbumId means all albums.
        /// </summary>
        Task<List<OutputPicDto>> GetPics(SelectPicDto input);

        /// <summary>
        /// How many pictures the same filter finds.
        /// </summary>
        Task<int> PicsNum(SelectPicDto input);

        Task<bool> RemovePic(Guid id);
    }
}
