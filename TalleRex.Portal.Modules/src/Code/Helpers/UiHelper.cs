/*
 * Formats a byte count using powers of 1024.
 */
using System;

namespace TalleRex.Portal.Code.Helpers
{
    public class UiHelper
    {
        public static string BytesSizeToString(long size)
        {
            string[] suffix = { "Bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            if (size < 1)
            {
                return size + " " + suffix[0];
            }
            int divider = 1024;
            // i is the largest power of 1024 not above size; for example, 1536 gives i = 1 and
            // "1.5 KB".
            int i = (int)Math.Floor(Math.Log(size) / Math.Log(divider));

            return (Math.Round(size / Math.Pow(divider, i), 2)) + " " + suffix[i];
        }
    }
}
