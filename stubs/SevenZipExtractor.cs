// Stand-in for SevenZipSharp's SevenZipExtractor (not served here): an .olm file is a ZIP archive,
// so this lists and reads its entries with System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SevenZip
{
    public struct ArchiveFileInfo
    {
        public string FileName { get; set; }
        public bool IsDirectory { get; set; }
    }

    public class SevenZipExtractor
    {
        readonly ZipArchive archive;

        public SevenZipExtractor(string archiveFullName)
        {
            archive = ZipFile.OpenRead(archiveFullName);
        }

        public IList<ArchiveFileInfo> ArchiveFileData =>
            archive.Entries.Select(e => new ArchiveFileInfo { FileName = e.FullName, IsDirectory = e.FullName.EndsWith("/") }).ToList();

        /// <summary>Writes the entry named fileName into stream; throws when the archive has no such entry.</summary>
        public void ExtractFile(string fileName, Stream stream)
        {
            ZipArchiveEntry entry = archive.GetEntry(fileName);
            if (entry == null)
            {
                throw new ArgumentException("No entry " + fileName + " in the archive");
            }
            using (Stream source = entry.Open())
            {
                source.CopyTo(stream);
            }
        }

        public void ExtractArchive(string directory)
        {
            archive.ExtractToDirectory(directory);
        }
    }
}
