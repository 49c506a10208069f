using System.Threading.Tasks;

namespace PicSharp.Application.Contacts
{
    public interface IUserAppService
    {
        /// <summary>
        /// Answers "true" on success, otherwise the message to show.
        /// </summary>
        Task<string> Register(InputUserDto input);
    }
}
