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
	//   Exchange|Indicates that data to be restored from Exchange Online service.|exchange
	//   OneDrive|Indicates that data to be restored from OneDrive for Business service.|oneDrive
	//   SharePoint|Indicates that data to be restored from SharePoint Online service.|sharePoint
	//   Teams|Indicates that data to be restored from Teams service.|teams
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTDataRetrievalType
	{
		// 摘要:
		//     Indicates that data to be restored from Exchange Online service.
		[EnumMember(Value = "Exchange")]
		Exchange = 1,
		// 摘要:
		//     Indicates that data to be restored from OneDrive for Business service.
		[EnumMember(Value = "OneDrive")]
		OneDrive = 2,
		// 摘要:
		//     Indicates that data to be restored from SharePoint Online service.
		[EnumMember(Value = "SharePoint")]
		SharePoint = 3,
		// 摘要:
		//     Indicates that data to be restored from Teams service.
		[EnumMember(Value = "Teams")]
		Teams = 4
	}
}
