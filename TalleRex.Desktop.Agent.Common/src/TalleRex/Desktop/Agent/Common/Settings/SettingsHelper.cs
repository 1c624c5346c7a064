using System;
using System.Globalization;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.Settings
{
    /// <summary>
    /// Typed reads and writes over the string settings: strings are kept as they are, simple
    /// values (numbers, flags, dates, enums) as their invariant text, anything else as JSON.
    /// </summary>
    public static class SettingsHelper
    {
        public static T Get<T, TKey>(this IReadOnlySettings<TKey> settings, TKey key) where TKey : struct, IConvertible
        {
            string value = settings[key];
            if (string.IsNullOrEmpty(value))
                return default(T);

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)value;
            if (type.IsEnum)
                return (T)Enum.Parse(type, value, true);
            if (type == typeof(Guid))
                return (T)(object)Guid.Parse(value);
            if (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime))
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// The common settings' form of Get, with only the value type named.
        /// </summary>
        public static T Get<T>(IReadOnlySettings<CommonSettingKeys> settings, CommonSettingKeys key)
        {
            return Get<T, CommonSettingKeys>(settings, key);
        }

        public static T Set<T, TKey>(this ISettings<TKey> settings, TKey key, T value) where TKey : struct, IConvertible
        {
            settings[key] = ToText(value);
            return value;
        }

        private static string ToText(object value)
        {
            if (value == null)
                return null;
            if (value is string text)
                return text;
            Type type = value.GetType();
            if (type.IsEnum || type == typeof(Guid))
                return value.ToString();
            if (value is IConvertible convertible && (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime)))
                return convertible.ToString(CultureInfo.InvariantCulture);
            return JsonConvert.SerializeObject(value);
        }
    }
}
