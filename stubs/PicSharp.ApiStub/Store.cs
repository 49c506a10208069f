// Stand-in for the picture site's API server: users, tokens, albums and pictures held in memory.
using PicSharp.Application.Contacts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PicSharp.ApiStub
{
    public class Store
    {
        public record Picture(OutputPicDto Dto, string User, Guid AlbumId, long Uploaded, byte[] Data, string ContentType);

        private readonly object gate = new object();
        private readonly Dictionary<string, InputUserDto> users = new Dictionary<string, InputUserDto>();
        private readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, Collection<OutputAlbumDto>> albums = new Dictionary<string, Collection<OutputAlbumDto>>();
        private readonly Dictionary<Guid, Picture> pictures = new Dictionary<Guid, Picture>();
        private long uploads;

        /// <summary>
        /// "true", or the message to show. A new user gets one album.
        /// </summary>
        public string Register(InputUserDto input)
        {
            if (string.IsNullOrEmpty(input.UserName) || string.IsNullOrEmpty(input.Password))
            {
                return "用户名和密码不能为空";
            }
            lock (gate)
            {
                if (users.ContainsKey(input.UserName))
                {
                    return "用户名已存在";
                }
                users[input.UserName] = input;
                albums[input.UserName] = new Collection<OutputAlbumDto> { new OutputAlbumDto { Id = Guid.NewGuid(), AlbumName = "默认相册" } };
                return "true";
            }
        }

        /// <summary>
        /// A new access token for a registered pair, else null.
        /// </summary>
        public string Login(string userName, string password)
        {
            lock (gate)
            {
                if (userName == null || !users.TryGetValue(userName, out var user) || user.Password != password)
                {
                    return null;
                }
                var token = Guid.NewGuid().ToString("N");
                accessTokens[token] = userName;
                return token;
            }
        }

        /// <summary>
        /// The user whose access token is in the header value "bearer token", else null.
        /// </summary>
        public string UserOf(string authorization)
        {
            var parts = authorization?.Split(' ', 2);
            if (parts?.Length != 2 || !parts[0].Equals("bearer", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            lock (gate)
            {
                return accessTokens.GetValueOrDefault(parts[1]);
            }
        }

        public Collection<OutputAlbumDto> Albums(string user)
        {
            lock (gate)
            {
                return albums[user];
            }
        }

        public OutputPicDto Add(string user, Guid albumId, byte[] data, string contentType)
        {
            lock (gate)
            {
                if (!albums[user].Any(album => album.Id == albumId))
                {
                    return null;
                }
                var id = Guid.NewGuid();
                var dto = new OutputPicDto { Id = id, Path = $"/pics/{id}", ThumblPath = $"/pics/{id}" };
                pictures[id] = new Picture(dto, user, albumId, ++uploads, data, contentType);
                return dto;
            }
        }

        /// <summary>
        /// The user's pictures in the album (all albums when AlbumId is empty), ordered by upload.
        /// </summary>
        public List<Picture> Find(string user, SelectPicDto input)
        {
            lock (gate)
            {
                var found = pictures.Values.Where(pic => pic.User == user
                    && (string.IsNullOrEmpty(input.AlbumId) || pic.AlbumId.ToString() == input.AlbumId));
                return (input.Order == "desc" ? found.OrderByDescending(pic => pic.Uploaded) : found.OrderBy(pic => pic.Uploaded)).ToList();
            }
        }

        public Picture Get(Guid id)
        {
            lock (gate)
            {
                return pictures.GetValueOrDefault(id);
            }
        }

        public bool Remove(string user, Guid id)
        {
            lock (gate)
            {
                return pictures.TryGetValue(id, out var pic) && pic.User == user && pictures.Remove(id);
            }
        }
    }
}
