/*
 * A file carried as Base64 text along with its id, name and size; IsImage classifies the file by
 * its extension.
 */
using System;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
    public class BrilalinFileInfo
    {
        public int FileId { get; set; }
        public string Base64 { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }

        public bool IsImage => IsImageFileName(Name);

        /// <summary>
        /// Lowercases the extension and checks it against a fixed list, so "Scan.JPG" matches
        /// ".jpg"; null, empty or extensionless names give false, and ".pdf" also counts.
        /// </summary>
        public static bool IsImageFileName(string name)
        {
            if (String.IsNullOrEmpty(name))
                return false;

            return new[] { ".tif", ".tiff", ".gif", ".jpeg", ".jpg", ".jif", ".jfif", ".jp2", ".jpx", ".j2k", ".j2c", ".fpx", ".pcd", ".png", ".pdf" }.Contains(System.IO.Path.GetExtension(name).ToLower());
        }
    }
}
