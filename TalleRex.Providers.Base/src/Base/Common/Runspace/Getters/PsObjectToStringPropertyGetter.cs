/*
 * Returns the named member's value as a string, or null if the member is missing or its value is
 * null.
 */
using System.Management.Automation;
using System.Linq;

namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public class PsObjectToStringPropertyGetter : IPsObjectPropertyGetter
    {
        public object Get(PSObject item, string propertyName)
        {
            var member = item.Members.FirstOrDefault(x => x.Name == propertyName);
            if (member == null)
                return null;

            return member.Value?.ToString();
        }
    }
}
