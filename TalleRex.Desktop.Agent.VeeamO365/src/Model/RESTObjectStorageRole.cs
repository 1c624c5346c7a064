using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
	//
	// 摘要:
	//     ENUM has the following members:
	//
	//   -|-|-
	//   Name|Description|Constant
	//   Primary|Primary object storage repository.|primary
	//   Secondary|Secondary object storage repository of a JetStream backup data copy.|secondary
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTObjectStorageRole
	{
		// 摘要:
		//     Primary object storage repository.
		[EnumMember(Value = "Primary")]
		Primary = 1,
		// 摘要:
		//     Secondary object storage repository of a JetStream backup data copy.
		[EnumMember(Value = "Secondary")]
		Secondary = 2
	}
}
