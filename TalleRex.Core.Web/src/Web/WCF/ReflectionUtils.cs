/*
 * Reads and writes instance members by name through reflection, including non-public ones, and
 * maps enum values to the names used on the wire. The extension method uses GetValue to reach a
 * message header description's header type. GetEnumMembers and GetDataContractAttribute both use
 * GetAttribute, which returns the first declared attribute of a given type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace TalleRex.Core.Web.WCF
{
    static class Extensions
    {
        public static string GetHeaderType(this System.ServiceModel.Description.MessageHeaderDescription header)
        {
            // Reads the member named BaseType, public or not, and casts it to string, so a
            // non-string value throws.
            return (string)ReflectionUtils.GetValue(header, "BaseType");
        }
    }

    static class ReflectionUtils
    {
        internal static object GetValue(object obj, string propertyName)
        {
            // Takes the first field or property with that name. If none exists, indexing the empty
            // array throws, and any member that is not a field is treated as a property.
            MemberInfo member = obj.GetType().GetMember(propertyName,
                            MemberTypes.Property | MemberTypes.Field,
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
            if (member.MemberType == MemberTypes.Field)
                return ((FieldInfo)member).GetValue(obj);
            else
                return ((PropertyInfo)member).GetValue(obj, null);
        }

        internal static void SetValue(object obj, string propertyName, object value)
        {
            MemberInfo member = obj.GetType().GetMember(propertyName,
                            MemberTypes.Property | MemberTypes.Field,
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
            if (member.MemberType == MemberTypes.Field)
                ((FieldInfo)member).SetValue(obj, value);
            else
                ((PropertyInfo)member).SetValue(obj, value, null);
        }

        internal static Dictionary<string, MemberInfo> GetEnumMembers(Type type)
        {
            // For a data contract enum, only values marked EnumMember are kept. Each is keyed by
            // the attribute's Value, or by the field name when Value is empty, so Value "on" on
            // field On gives key "on". Otherwise every public static field is kept under its own
            // name, and a repeated key makes Add throw.
            bool isDataContract = GetDataContractAttribute(type) != null;
            FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
            Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>(fields.Length);

            foreach (MemberInfo field in fields)
            {
                if (isDataContract)
                {
                    EnumMemberAttribute enumMember = GetAttribute<EnumMemberAttribute>(field);
                    if (enumMember != null)
                    {
                        string name = enumMember.Value;
                        if (string.IsNullOrEmpty(name))
                            name = field.Name;
                        members.Add(name, field);
                    }
                }
                else
                {
                    members.Add(field.Name, field);
                }
            }

            return members;
        }

        internal static DataContractAttribute GetDataContractAttribute(Type type)
        {
            return GetAttribute<DataContractAttribute>(type);
        }

        private static T GetAttribute<T>(MemberInfo memberInfo) where T : class
        {
            // Inherited attributes are ignored, the first match wins, and no match yields null.
            object[] attrs = memberInfo.GetCustomAttributes(typeof(T), false);
            if (attrs.Length > 0)
                return (T)attrs[0];
            return default(T);
        }
    }
}
