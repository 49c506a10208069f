/*
 * Registration fields that UserAppService sends as JSON to the register endpoint.
 */
namespace PicSharp.Application.Contacts
{
    public class InputUserDto
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string NickName { get; set; }
    }
}
