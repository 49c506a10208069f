/*
 * An album's id and name, as the album endpoint lists them.
 */
using System;

namespace PicSharp.Application.Contacts
{
    public class OutputAlbumDto
    {
        public Guid Id { get; set; }
        public string AlbumName { get; set; }
    }
}
