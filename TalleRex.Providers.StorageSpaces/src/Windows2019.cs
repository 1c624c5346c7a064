/*
 * Adds nothing to the 2016 provider; IsInstalled simply returns the base result.
 */
using System.Management.Automation.Runspaces;
using TalleRex.Extensions;
using System.Management.Automation;

namespace TalleRex.Providers.StorageSpaces
{
    public class Windows2019 : Windows2016
    {
        public override bool IsInstalled()
        {
            return base.IsInstalled();
        }
    }

}
