/*
 * Class-level attribute that keeps an optional description string in a private field and exposes
 * nothing else.
 */
using System;

namespace TalleRex.Core.Web
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultSecurityAttribute : Attribute
    {
        private readonly string _desctiption;

        public DefaultSecurityAttribute(string desctiption = "")
        {
            _desctiption = desctiption;
        }
    }
}
