/*
 * Empty type whose instances carry no data of their own.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    [AutoDataContract]
    public class RepairSettingsCommand
    {
        
    }
}
