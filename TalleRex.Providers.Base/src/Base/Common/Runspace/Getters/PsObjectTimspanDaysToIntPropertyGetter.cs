/*
 * Returns the whole Days of the member's value parsed as a TimeSpan string, 0 for a null value and
 * false for a missing member. Example: "3.04:00:00" gives 3.
 */
using System;
using System.Management.Automation;
using System.Linq;

namespace TalleRex.Providers.Base.Common.Runspace.Getters
{
    public class PsObjectTimspanDaysToIntPropertyGetter : IPsObjectPropertyGetter
    {
        public object Get(PSObject item, string propertyName)
        {
            var member = item.Members.FirstOrDefault(x => x.Name == propertyName);
            if (member == null)
                return false;

            return member.Value == null ? 0 : TimeSpan.Parse(member.Value.ToString()).Days;
        }
    }
}
