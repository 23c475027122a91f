/*
 * Pairs a folder's Guid identifier with its display name.
 */
using System;

namespace ZenriTro.Application.Dtos.Folders
{
    public sealed class FolderDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
