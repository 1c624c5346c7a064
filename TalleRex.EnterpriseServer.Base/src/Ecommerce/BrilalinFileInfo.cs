/*
 * Carries a file as Base64 text with its id, name and size. IsImage decides from the file name's
 * extension alone, using the shared static check.
 */
namespace TalleRex.EnterpriseServer.Base.Ecommerce
{
    public class BrilalinFileInfo
    {
        public static bool IsImageFileName(string name)
        {
            // Null or empty names are never images.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            string[] imageExtensions =
            [
                ".tif",
                ".tiff",
                ".gif",
                ".jpeg",
                ".jpg",
                ".jif",
                ".jfif",
                ".jp2",
                ".jpx",
                ".j2k",
                ".j2c",
                ".fpx",
                ".pcd",
                ".png",
                ".pdf"
            ];

            // The extension is lowercased, so ".JPG" matches. A name with no extension gives an
            // empty string and fails. Note that ".pdf" is in the list.
            return imageExtensions.Contains(Path.GetExtension(name).ToLower());
        }

        public int FileId { get; set; }
        public string Base64 { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }
        public bool IsImage => IsImageFileName(Name);
    }
}
