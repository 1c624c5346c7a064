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
	//   Success|Indicates that the object has been successfully processed.|success
	//   Warning|Indicates that the object has been processed with a warning.|warning
	//   Failed|Indicates that the object processing has failed.|failed
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTJobSessionObjectStatus
	{
		// 摘要:
		//     Indicates that the object has been successfully processed.
		[EnumMember(Value = "Success")]
		Success = 1,
		// 摘要:
		//     Indicates that the object has been processed with a warning.
		[EnumMember(Value = "Warning")]
		Warning = 2,
		// 摘要:
		//     Indicates that the object processing has failed.
		[EnumMember(Value = "Failed")]
		Failed = 3
	}
}
