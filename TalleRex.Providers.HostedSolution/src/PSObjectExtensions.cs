using System;
using System.Globalization;
using System.Management.Automation;

namespace TalleRex.Providers
{
    /// <summary>
    /// Typed reads of the properties of the objects that Exchange and Exchange Online cmdlets
    /// return. An absent property, or one whose value is null, gives the default that the caller
    /// passes (or the type's default).
    /// </summary>
    public static class PSObjectExtensions
    {
        /// <summary>
        /// The property's value, unwrapped from a PSObject; null when the property is absent.
        /// </summary>
        public static object GetProperty(this PSObject obj, string name)
        {
            var property = obj?.Properties[name];
            var value = property?.Value;
            return value is PSObject psObject ? psObject.BaseObject : value;
        }

        /// <summary>
        /// The value as T. A value of another type is converted by PowerShell's own conversion
        /// rules, so for example "5" becomes 5; a value that does not convert throws.
        /// </summary>
        public static T GetProperty<T>(this PSObject obj, string name)
        {
            var property = obj?.Properties[name];
            var value = property?.Value;
            if (value == null)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            if (value is PSObject psObject && psObject.BaseObject is T baseTyped)
            {
                return baseTyped;
            }
            return LanguagePrimitives.ConvertTo<T>(value);
        }

        public static string GetString(this PSObject obj, string name, string defaultValue = null)
        {
            var value = obj.GetProperty(name);
            return value == null ? defaultValue : value.ToString();
        }

        public static bool GetBool(this PSObject obj, string name, bool defaultValue = false)
        {
            var value = obj.GetProperty(name);
            if (value == null)
            {
                return defaultValue;
            }
            if (value is bool flag)
            {
                return flag;
            }
            return bool.TryParse(value.ToString(), out var parsed) ? parsed : defaultValue;
        }

        public static int GetInt(this PSObject obj, string name, int defaultValue = 0)
        {
            return obj.GetNullableInt(name) ?? defaultValue;
        }

        public static int? GetNullableInt(this PSObject obj, string name, int? defaultValue = null)
        {
            var value = obj.GetProperty(name);
            if (value == null)
            {
                return defaultValue;
            }
            if (value is int number)
            {
                return number;
            }
            return int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ? parsed : defaultValue;
        }

        public static Guid GetGuid(this PSObject obj, string name)
        {
            var value = obj.GetProperty(name);
            if (value is Guid guid)
            {
                return guid;
            }
            return value != null && Guid.TryParse(value.ToString(), out var parsed) ? parsed : Guid.Empty;
        }

        public static DateTime? GetNullableDateTime(this PSObject obj, string name, DateTime? defaultValue = null)
        {
            var value = obj.GetProperty(name);
            if (value == null)
            {
                return defaultValue;
            }
            if (value is DateTime date)
            {
                return date;
            }
            return DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) ? parsed : defaultValue;
        }

        /// <summary>
        /// An enum member from the value's name (any case) or number; a missing or unknown value
        /// gives defaultValue.
        /// </summary>
        public static T GetEnum<T>(this PSObject obj, string name, T defaultValue = default(T)) where T : struct
        {
            return obj.GetNullableEnum<T>(name) ?? defaultValue;
        }

        public static T? GetNullableEnum<T>(this PSObject obj, string name, T? defaultValue = null) where T : struct
        {
            var value = obj.GetProperty(name);
            if (value == null)
            {
                return defaultValue;
            }
            if (value is T typed)
            {
                return typed;
            }
            var text = value.ToString();
            if (Enum.TryParse<T>(text, true, out var parsed) && (Enum.IsDefined(typeof(T), parsed) || text.Contains(",")))
            {
                return parsed;
            }
            return defaultValue;
        }
    }
}
