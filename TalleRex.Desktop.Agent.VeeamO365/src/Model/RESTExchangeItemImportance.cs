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
	//   Low|Indicates that search results will include email messages with low priority.|low
	//   Normal|Indicates that search results will include email messages with normal priority.|normal
	//   High|Indicates that search results will include email messages with high priority.|high
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTExchangeItemImportance
	{
		// 摘要:
		//     Indicates that search results will include email messages with low priority.
		[EnumMember(Value = "Low")]
		Low = 1,
		// 摘要:
		//     Indicates that search results will include email messages with normal priority.
		[EnumMember(Value = "Normal")]
		Normal = 2,
		// 摘要:
		//     Indicates that search results will include email messages with high priority.
		[EnumMember(Value = "High")]
		High = 3
	}
}
