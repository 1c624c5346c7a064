/*
 * Case-insensitive string equality, and lookup of the id segment that follows a named segment.
 */
using System;
using System.Linq;

namespace TalleRex.Providers.o365.Api.Extensions
{
    public static class StringExtensions
    {
		public static bool EqualsCI(this string s1, string s2)
		{
            return s1.Equals(s2, StringComparison.InvariantCultureIgnoreCase);
		}            

        public static string ResourceGroupInId(this string id)
        {
            return GetValueFromId(id, "resourcegroups");
        }

        public static string GetValueFromId(this string id, string key)
        {
            var arr = id.Split('/').ToList();
            // For a/resourceGroups/rg1/vm and key resourcegroups, the match is at index 1 and rg1
            // is returned with its case kept; a missing key, or a key in the last segment, gives
            // null.
            var index = arr.Select(s => s.ToLower()).ToList().IndexOf(key.ToLower());
            if (index < 0 || index + 1 >= arr.Count)
            {
                return null;
            }
            return arr[index + 1];
        }
    }
}
