using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace TalleRex.Providers.Base.Common.LogExtension
{
    /// <summary>
    /// Text helpers for the LogProperty attributes: a property becomes one "Name: value" entry of
    /// a log line.
    /// </summary>
    public static class LogExtensionHelper
    {
        /// <summary>Null gives an empty string; a collection gives its items joined by ", ".</summary>
        public static string GetString(object value)
        {
            if (value == null)
                return string.Empty;

            if (value is IEnumerable items && !(value is string))
                return string.Join(", ", items.Cast<object>().Select(GetString));

            return Convert.ToString(value);
        }

        /// <summary>A property name as words: "PrimaryEmailAddress" gives "Primary Email Address".</summary>
        public static string DecorateName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                    result.Append(' ');
                result.Append(name[i]);
            }

            return result.ToString();
        }

        public static string CombineString(string name, string value)
        {
            return name + ": " + value;
        }
    }
}
