/*
 * Extensions that turn policy settings into short codes. A bool gives "1" or "0"; a string gives
 * its lower-cased index in a list, so "moderate" against GiphyRatingTypes gives "1" and a value
 * not in the list gives "-1".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public static class TeamPolicyHelpers
    {
        public static string Name(this Boolean property)
        {
            return property ? "1" : "0";
        }
        public static string Name(this String property, List<String> values)
        {
            return values.Select(v => v.ToLower())
                         .ToList()
                         .IndexOf(property.ToLower())
                         .ToString();
        }
    }
}
