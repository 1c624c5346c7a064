/*
 * Extension methods that pick parts out of a slash-separated resource URI, dropping empty
 * segments. A null string throws.
 */
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public static class ResourceHelper
    {
        public static string Resource(this string resourceUri)
        {
            var resourceUriItems = resourceUri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var length = resourceUriItems.Count - 1;
            // Joins the last two segments with "/ ", so "/a/resourceGroups/rg/type/name" gives
            // "type/ name"; fewer than two segments returns "".
            if (length >= 1) return resourceUriItems[length - 1] + "/ " + resourceUriItems[length];
            return "";
        }

        public static string ResourceGroup(this string resourceUri)
        {
            var resourceUriItems = resourceUri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var indexOfGroup = resourceUriItems.IndexOf("resourceGroups");
            // Requires an exact, case-sensitive "resourceGroups" segment and returns the segment
            // after it, here "rg".
            if (indexOfGroup >= 0 && indexOfGroup + 1 < resourceUriItems.Count) return resourceUriItems[indexOfGroup + 1];
            return "";
        }
    }
}
