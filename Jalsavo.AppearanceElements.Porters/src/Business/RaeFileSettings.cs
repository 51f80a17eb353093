/*
 * Holds constants for the RAE format: file extensions, MIME types and the header bytes that the
 * exporter writes and the importer checks.
 */
using Jalsavo.DataVault.Entities.Base;
using System;
using System.Linq;

namespace Jalsavo.AppearanceElements.Porters.Business
{
    public static class RaeFileSettings
    {
        public const string FileExtension = "rae";
        public const string FileExtensionArchive = "raa";
        public const string MimeTypeBinary = "application/vnd.jalsavo.rae+binary";
        public const string MimeTypeJson = "application/vnd.jalsavo.rae+json";
        public const byte Version = 0x01;
        public static readonly byte[] MagicNumber = "RAE"u8.ToArray();

        /// <summary>
        /// The header is "RAE" plus the version byte, four bytes in all. The importer reads the
        /// version at index 3.
        /// </summary>
        public static readonly byte[] MagicNumberWithVersion = MagicNumber.Append(Version).ToArray();
    }
}
