/*
 * Marks a property for logging and formats it. GetLogString reads the property's value from an
 * object, converts it with LogExtensionHelper.GetString, and joins it to a label. The label is
 * NameInLog when set; otherwise it is the property name passed through DecorateName.
 */
using System;
using System.Reflection;


namespace TalleRex.Providers.Base.Common.LogExtension.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LogPropertyAttribute : Attribute
    {
        public LogPropertyAttribute()
        {
        }

        public LogPropertyAttribute(string nameInLog)
        {
            NameInLog = nameInLog;
        }

        public string NameInLog { get; set; }

        public string GetLogString(object obj, PropertyInfo propertyInfo)
        {
            // Returns an empty string when either the object or the property info is null.
            if (obj != null &&
                propertyInfo != null)
            {
                var value = LogExtensionHelper.GetString(propertyInfo.GetValue(obj, null));

                return GetLogString(propertyInfo.Name, value);
            }

            return "";
        }

        public string GetLogString(string name, string value)
        {
            return LogExtensionHelper.CombineString(string.IsNullOrEmpty(NameInLog) ? LogExtensionHelper.DecorateName(name) : NameInLog, value);
        }
    }
}
