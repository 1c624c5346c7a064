/*
 * An empty data contract; its only meaning lies in its type.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Commands
{
   
    [AutoDataContract]
    [DataContract]
    public class RepairSettingsCommand
    {
    }
}
