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
	//   Group|Microsoft 365 group.|group
	//   User|Individual Microsoft 365 user.|user
	//   Site|SharePoint site.|site
	//   Team|Teams.|team
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTJobSessionObjectType
	{
		// 摘要:
		//     Microsoft 365 group.
		[EnumMember(Value = "Group")]
		Group = 1,
		// 摘要:
		//     Individual Microsoft 365 user.
		[EnumMember(Value = "User")]
		User = 2,
		// 摘要:
		//     SharePoint site.
		[EnumMember(Value = "Site")]
		Site = 3,
		// 摘要:
		//     Teams.
		[EnumMember(Value = "Team")]
		Team = 4
	}
}
