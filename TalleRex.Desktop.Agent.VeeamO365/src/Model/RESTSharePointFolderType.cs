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
	//   ListFolder|Indicates that search results will be restricted within SharePoint online list folder.|listFolder
	//   LibraryFolder|Indicates that search results will be restricted within SharePoint online library folder.|libraryFolder
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTSharePointFolderType
	{
		// 摘要:
		//     Indicates that search results will be restricted within SharePoint online list
		//     folder.
		[EnumMember(Value = "ListFolder")]
		ListFolder = 1,
		// 摘要:
		//     Indicates that search results will be restricted within SharePoint online library
		//     folder.
		[EnumMember(Value = "LibraryFolder")]
		LibraryFolder = 2
	}
}
