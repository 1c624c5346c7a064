/*
 * String extensions that bring drive URLs and drive letters to one comparable form. NormalUrl
 * turns a WebDAV UNC path into a lower-case http or https URL, and EqualsUrl compares two URLs
 * after normalizing both. The drive-letter pair keeps only the upper-cased first character.
 */
namespace TalleRex.Desktop.Agent.Common.User.Services
{
    using System.Linq;
    using System.Text;

    public static class MapDriveServiceHelper
    {
        public static string NormalUrl(this string url)
        {
            if (url.StartsWith(@"\\"))
            {
                // Convert WebDav url
                var result = new StringBuilder(@"");
                var arr = url.TrimStart('\\').Split('\\');
                for (var i = 0; i < arr.Length; i++)
                {
                    var value = arr[i];
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Segment 0 is the host; segment 1 is dropped when it is "davwwwroot" in
                        // any case, and that word is kept if it appears further along.
                        if (i == 0)
                        {
                            if (value.EndsWith("@ssl"))
                            {
                                // Only the text before the first '@' is kept as the host, and
                                // "@ssl" selects https.
                                result.Append("https://" + value.Split('@')[0] + "/");
                            }
                            else
                            {
                                result.Append("http://" + value + "/");
                            }
                        }
                        else if (i > 1 || i == 1 && !value.Equals("davwwwroot", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            result.Append(value + "/");
                        }
                    }
                }

                return result.ToString()
                    .TrimEnd('/')
                    .ToLower();
            }
            else
            {
                // Trim slash
                return url
                    .TrimEnd('/')
                    .ToLower();

            }
        }

        public static bool EqualsUrl(this string url1, string url2)
        {
            return NormalUrl(url1).Equals(NormalUrl(url2), System.StringComparison.OrdinalIgnoreCase);
        }

        public static string NormalDriveLetter(this string driveLetter)
        {
            // "e:" and "E:\" both become "E"; an empty string makes First() throw
            // InvalidOperationException.
            return driveLetter.First().ToString().ToUpper();
        }

        public static bool EqualsDriveLetter(this string driveLetter1, string driveLetter2)
        {
            return NormalDriveLetter(driveLetter1).Equals(NormalDriveLetter(driveLetter2), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
