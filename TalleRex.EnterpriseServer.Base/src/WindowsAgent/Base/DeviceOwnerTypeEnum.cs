/*
 * Device owner kinds; Company and Personal carry Description text, and Unknown (0, the default)
 * has none.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum DeviceOwnerTypeEnum
    {
        Unknown = 0,
        [Description("Company")]
        Company,
        [Description("Personal")]
        Personal
    }
}
