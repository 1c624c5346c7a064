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
	//   PartialOrganization|Partial organization.|partialOrganization
	//   PersonalSites|Personal SharePoint and OneDrive sites.|personalSites
	//   OneDriveFolders|OneDrive for Business sites for individual users.|oneDriveFolders
	//   Team|Teams.|team
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTJobBackupItemType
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
		//     Partial organization.
		[EnumMember(Value = "PartialOrganization")]
		PartialOrganization = 4,
		// 摘要:
		//     Personal SharePoint and OneDrive sites.
		[EnumMember(Value = "PersonalSites")]
		PersonalSites = 5,
		// 摘要:
		//     OneDrive for Business sites for individual users.
		[EnumMember(Value = "OneDriveFolders")]
		OneDriveFolders = 6,
		// 摘要:
		//     Teams.
		[EnumMember(Value = "Team")]
		Team = 7
	}
}
