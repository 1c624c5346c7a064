// Attributes on the fields of the body classes of TalleRex.Core.Web's and TalleRex.Server's Web API controllers. OptionalField marks a field the caller may leave out of the JSON body; DefaultFieldValue names the
// value such a field then has (every use names the field type's own default, which the JSON binding leaves).
using System;

namespace TalleRex.Core.Web
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class OptionalFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DefaultFieldValueAttribute : Attribute
    {
        public DefaultFieldValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
