/*
 * Extension methods that parse an Azure resource URI after splitting it on '/' and dropping empty
 * segments.
 */
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public static class ResourceHelper
    {
        public static string Resource(this string resourceUri)
        {
            var splittedUrl = resourceUri.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();

            var index = splittedUrl.Count - 1;

            // Needs at least two segments and returns the last two joined by "/ ", so
            // ".../sites/app" gives "sites/ app"; otherwise it returns "".
            if (index >= 1)
            {
                return splittedUrl[index - 1] + "/ " + splittedUrl[index];
            }

            return "";
        }

        public static string ResourceGroup(this string resourceUri)
        {
            var splitedUrl = resourceUri.Split(new[] {'/' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            // The match on "resourceGroups" is case-sensitive, and the segment after it is
            // returned.
            var index = splitedUrl.IndexOf("resourceGroups");

            if (index >= 0)
            {
                return splitedUrl[index + 1];
            }

            return "";
        }
    }
}
