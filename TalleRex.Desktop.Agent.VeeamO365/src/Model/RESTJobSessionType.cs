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
	//   Backup|A backup job session.|backup
	//   Copy|A backup copy job session.|copy
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTJobSessionType
	{
		// 摘要:
		//     A backup job session.
		[EnumMember(Value = "Backup")]
		Backup = 1,
		// 摘要:
		//     A backup copy job session.
		[EnumMember(Value = "Copy")]
		Copy = 2
	}
}
