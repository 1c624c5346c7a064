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
	//   AzureArchive|Data to be retrieved from an Azure Archive.|azureArchive
	//   AmazonS3Glacier|Data to be retrieved from an Amazon S3 Glacier Archive.|amazonS3Glacier
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTDataRetrievalStorageType
	{
		// 摘要:
		//     Data to be retrieved from an Azure Archive.
		[EnumMember(Value = "AzureArchive")]
		AzureArchive = 1,
		// 摘要:
		//     Data to be retrieved from an Amazon S3 Glacier Archive.
		[EnumMember(Value = "AmazonS3Glacier")]
		AmazonS3Glacier = 2
	}
}
