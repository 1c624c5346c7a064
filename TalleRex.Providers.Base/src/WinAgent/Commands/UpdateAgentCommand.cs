/*
 * An empty data contract; its type alone is the request.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Commands
{
    
    [DataContract]
    [AutoDataContract]
    public class UpdateAgentCommand
    {
    }
}
