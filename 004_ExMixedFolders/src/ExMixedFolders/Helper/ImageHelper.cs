using System;
using System.Text;

namespace ExMixedFolders.Helper
{
    /// <summary>The content type of an inline attachment without a name, from its first bytes, and its file extension (MixJob.Attachments.cs).</summary>
    public static class ImageHelper
    {
        /// <summary>
        /// Guesses the type from the leading bytes only; anything unrecognised is reported as
        /// "application/octet-stream".
        /// </summary>
        public static string GetImageMimeType(byte[] content)
        {
            // Fewer than four bytes cannot be recognised, and this guard also keeps the four-byte
            // checks below inside the array.
            if (content == null || content.Length < 4)
                return "application/octet-stream";
            if (content[0] == 0xFF && content[1] == 0xD8)
                return "image/jpeg";
            if (content[0] == 0x89 && content[1] == 0x50 && content[2] == 0x4E && content[3] == 0x47)
                return "image/png";
            // At most six bytes are read as ASCII; the "GIF8" prefix matches both GIF87a and
            // GIF89a.
            string head = Encoding.ASCII.GetString(content, 0, Math.Min(6, content.Length));
            if (head.StartsWith("GIF8"))
                return "image/gif";
            if (head.StartsWith("BM"))
                return "image/bmp";
            if (content[0] == 0x49 && content[1] == 0x49 || content[0] == 0x4D && content[1] == 0x4D)
                return "image/tiff";
            return "application/octet-stream";
        }

        /// <summary>
        /// Unknown or null types get ".bin", so a generated name always ends in an extension.
        /// </summary>
        public static string GetFileExtentionFromContentType(string contentType)
        {
            switch (contentType)
            {
                case "image/jpeg": return ".jpg";
                case "image/png": return ".png";
                case "image/gif": return ".gif";
                case "image/bmp": return ".bmp";
                case "image/tiff": return ".tif";
                default: return ".bin";
            }
        }
    }
}
