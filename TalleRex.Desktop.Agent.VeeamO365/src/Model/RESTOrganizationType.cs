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
	//   Office365|Microsoft 365 organization.|office365
	//   OnPremises|On-premises Exchange organization.|onPremises
	//   Hybrid|Hybrid Exchange organization.|hybrid
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RestOrganizationType
	{
		// 摘要:
		//     Microsoft 365 organization.
		[EnumMember(Value = "Office365")]
		Office365 = 1,
		// 摘要:
		//     On-premises Exchange organization.
		[EnumMember(Value = "OnPremises")]
		OnPremises = 2,
		// 摘要:
		//     Hybrid Exchange organization.
		[EnumMember(Value = "Hybrid")]
		Hybrid = 3
	}
}
