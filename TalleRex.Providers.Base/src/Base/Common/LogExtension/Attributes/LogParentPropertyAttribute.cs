/*
 * Class-level, repeatable variant of LogPropertyAttribute that names its property by string.
 * Because it passes null to the base constructor, the label comes from DecorateName unless
 * NameInLog is set as a named argument.
 */
using System;
using System.Reflection;

namespace TalleRex.Providers.Base.Common.LogExtension.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class LogParentPropertyAttribute : LogPropertyAttribute
    {
        public LogParentPropertyAttribute(string name) : base(null)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// The property is looked up on the static type T, not the runtime type. If no public
        /// property matches, the inherited GetLogString returns an empty string.
        /// </summary>
        public string GetLogString<T>(T obj)
        {
            var parentPropertyInfo = typeof(T).GetProperty(Name);

            return GetLogString(obj, parentPropertyInfo);
        }
    }
}
