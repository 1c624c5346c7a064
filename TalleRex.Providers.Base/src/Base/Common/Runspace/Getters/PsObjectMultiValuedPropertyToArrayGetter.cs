/*
 * Returns the named member's values as a string array through MultiValuedProperty.Values; a null
 * item, missing member or null value gives null.
 */
using System.Management.Automation;
using System.Linq;
namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public class PsObjectMultiValuedPropertyToArrayGetter : IPsObjectPropertyGetter
    {
        public object Get(PSObject item, string propertyName)
        {
            if (item == null)
                return null;

            var values = MultiValuedProperty.Values(item.Members.FirstOrDefault(x => x.Name == propertyName)?.Value);

            if (values == null)
                return null;

            return values.ToArray();
        }
    }
}
