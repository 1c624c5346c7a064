/*
 * Attribute carrying an optional Name string, which is null when omitted.
 */
using System;

namespace TalleRex.Providers.Base.Common.Attributes
{

    public class PsObjectPropertyNameAttribute : Attribute
    {
        public PsObjectPropertyNameAttribute(string name = null)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
