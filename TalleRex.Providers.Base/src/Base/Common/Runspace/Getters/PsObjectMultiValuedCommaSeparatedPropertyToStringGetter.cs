/*
 * Splits the named member's string value on commas and trims each piece into a List<string>, or
 * null for a missing member or null value. Example: "a, b,,c" gives "a", "b", "", "c".
 */
using System.Linq;
using System.Management.Automation;

namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public class PsObjectMultiValuedCommaSeparatedPropertyToStringGetter : IPsObjectPropertyGetter
    {
        public object Get(PSObject item, string propertyName)
        {
            var member = item.Members.FirstOrDefault(x => x.Name == propertyName);
            if (member == null || member.Value == null)
                return null;


            return member.Value
                         .ToString()
                         .Split(new[] { ',' })
                         .Select(x => x.Trim())
                         .ToList();
        }
    }
}
