/*
 * Carries one agent command: its id, a command type name and its content as a serialized string.
 */
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent
{
	[DataContract]
	[AutoDataContract]
	public class AgentCommand
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string CommandType { get; set; }

		[DataMember]
		public string SerializedContent { get; set; }
	}
}
