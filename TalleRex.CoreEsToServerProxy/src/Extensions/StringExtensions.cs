using System;
using System.Globalization;

namespace TalleRex.Core.Common.Extensions
{
    /// <summary>
    /// Conversions of the text that the server agent answers with (a JSON value read as a
    /// string). Text that does not parse gives the type's default (false, 0, an empty Guid, or
    /// null for ToNullableGuid).
    /// </summary>
    public static class StringExtensions
    {
        public static bool ToBool(this string value)
        {
            bool result;
            if (bool.TryParse(value?.Trim(), out result))
                return result;
            return false;
        }

        public static int ToInt(this string value)
        {
            int result;
            return int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static long ToLong(this string value)
        {
            long result;
            return long.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static double ToDouble(this string value)
        {
            double result;
            return double.TryParse(value?.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static decimal ToDecimal(this string value)
        {
            decimal result;
            return decimal.TryParse(value?.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static Guid ToGuid(this string value)
        {
            Guid result;
            return Guid.TryParse(value?.Trim(), out result) ? result : Guid.Empty;
        }

        public static Guid? ToNullableGuid(this string value)
        {
            Guid result;
            return Guid.TryParse(value?.Trim(), out result) ? result : (Guid?)null;
        }
    }
}
