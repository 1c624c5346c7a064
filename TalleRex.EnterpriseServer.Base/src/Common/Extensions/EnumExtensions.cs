using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Base.Common.Extensions
{
    /// <summary>
    /// Reads attributes placed on enum members.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute of type T on the member that holds this value, or null when the value is
        /// no declared member or the member has none.
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The member's [Description] text, the wording meant for display; the member's name when
        /// it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return value.GetAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
