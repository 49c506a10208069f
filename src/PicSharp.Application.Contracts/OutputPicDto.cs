/*
 * A picture's id with its Path and ThumblPath addresses, as picture endpoints return them.
 */
using System;

namespace PicSharp.Application.Contacts
{
    public class OutputPicDto
    {
        public Guid Id { get; set; }
        public string Path { get; set; }
        public string ThumblPath { get; set; }
    }
}
