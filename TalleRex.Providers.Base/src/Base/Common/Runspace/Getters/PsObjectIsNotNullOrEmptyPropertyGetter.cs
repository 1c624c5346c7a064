/*
 * Returns a bool: false for a missing member, otherwise whether its value's string form is
 * non-empty.
 */
using System.Management.Automation;
using System.Linq;

namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public class PsObjectIsNotNullOrEmptyPropertyGetter : IPsObjectPropertyGetter
    {
        public object Get(PSObject item, string propertyName)
        {
            var member = item.Members.FirstOrDefault(x => x.Name == propertyName); ;
            if (member == null)
                return false;

            return !string.IsNullOrEmpty(member.Value?.ToString());
        }
    }
}
