namespace PicSharp.Application.Contacts
{
    public class SelectPicDto
    {
        public string AlbumId { get; set; }
        /// <summary>
        /// asc or desc by upload time.
        /// </summary>
        public string Order { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
    }
}
