using System;
using System.Collections.Generic;

namespace TalleRex.Portal.ExchangeServer
{
    /// <summary>
    /// Class for a string compare without case sensitive
    /// </summary>
    public class StringIgnorecaseComparer : IEqualityComparer<String>
    {
        public bool Equals(String x, String y)
        {
            // x must not be null. A null y gives false.
            return x.Equals(y, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(string obj)
        {
            // Strings differing only in case hash alike through ToLower.
            return obj.ToLower().GetHashCode();
        }
    }
}
