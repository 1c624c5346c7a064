/*
 * Property-name attribute that also carries a GetterType; the name defaults to null.
 */
using System;


namespace TalleRex.Providers.Base.Common.Attributes
{

    public class PsObjectPropertyAttribute : PsObjectPropertyNameAttribute
    {
        public PsObjectPropertyAttribute(string name = null)
            : base(name)
        {
        }

        public Type GetterType { get; set; }
    }
}
