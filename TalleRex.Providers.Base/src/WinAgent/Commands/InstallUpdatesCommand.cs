/*
 * An empty data contract; the type alone is the whole instruction.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Commands
{
    using System.Runtime.Serialization;

    [DataContract]
    [AutoDataContract]
    public class InstallUpdatesCommand
    {
    }
}
