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
	//   Worldwide|Microsoft 365 worldwide datacenter region.|worldwide
	//   Germany|Microsoft 365 Germany datacenter region.|germany
	//   China|Microsoft 365 China datacenter region.|china
	//   USDefence|Microsoft 365 U.S. Defense datacenter region.|usDefence
	//   USGovernment|Microsoft 365 U.S. Government datacenter region.|usGovernment
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RestOrganizationRegion
	{
		// 摘要:
		//     Microsoft 365 worldwide datacenter region.
		[EnumMember(Value = "Worldwide")]
		Worldwide = 1,
		// 摘要:
		//     Microsoft 365 Germany datacenter region.
		[EnumMember(Value = "Germany")]
		Germany = 2,
		// 摘要:
		//     Microsoft 365 China datacenter region.
		[EnumMember(Value = "China")]
		China = 3,
		// 摘要:
		//     Microsoft 365 U.S. Defense datacenter region.
		[EnumMember(Value = "USDefence")]
		USDefence = 4,
		// 摘要:
		//     Microsoft 365 U.S. Government datacenter region.
		[EnumMember(Value = "USGovernment")]
		USGovernment = 5
	}
}
