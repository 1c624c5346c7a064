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
	//   GoogleGmail|Google Gmail.|googleGmail
	//   Microsoft365|Microsoft Entra ID (Microsoft 365).|microsoft365
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTOAuth2ServiceKind
	{
		// 摘要:
		//     Google Gmail.
		[EnumMember(Value = "GoogleGmail")]
		GoogleGmail = 1,
		// 摘要:
		//     Microsoft Entra ID (Microsoft 365).
		[EnumMember(Value = "Microsoft365")]
		Microsoft365 = 2
	}
}
