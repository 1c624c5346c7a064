/*
 * Custom formatter that prints TimeSpan values as days.hours:minutes:seconds and hands every other
 * value to its own formatting. GetFormat returns this instance only when asked for
 * ICustomFormatter, which is how string.Format routes each argument to Format.
 */
using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.Log
{
    /// <summary>
    /// Formatter to be able to print a <see cref="TimeSpan"/> in a certain format or just delegate to another
    /// formatter in case is not a duration
    /// </summary>
    public class DurationFormatter : IFormatProvider, ICustomFormatter
    {
        #region Implementation of ICustomFormatter

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
            {
                // Null arguments become an empty string before any type check.
                return string.Empty;
            }

            if (arg is TimeSpan)
            {
                // The caller's format string is ignored; e.g. 1 day 2 h 3 min 4 s prints
                // "01.02:03:04", with milliseconds dropped.
                return string.Format(CultureInfo.InvariantCulture, "{0:dd\\.hh\\:mm\\:ss}", arg);
            }

            try
            {
                return HandleOtherFormats(format, arg);
            }
            catch (FormatException e)
            {
                // Wraps the inner error and names the offending format text.
                throw new FormatException($"The {"format"} of '{format}' is invalid.", e);
            }
        }

        public object GetFormat(Type formatType)
        {
            if (formatType == null || formatType != typeof(ICustomFormatter))
            {
                return default;
            }

            return this;
        }

        private static string HandleOtherFormats(string format, object arg)
        {
            if (arg is IFormattable formattableArg)
            {
                // Non-TimeSpan values use the current culture, unlike durations, which always use
                // the invariant culture.
                return formattableArg.ToString(format, CultureInfo.CurrentCulture);
            }
            return arg.ToString();
        }

        #endregion
    }
}
