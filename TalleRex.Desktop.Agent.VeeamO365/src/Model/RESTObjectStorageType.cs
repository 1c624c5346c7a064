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
	//   AzureBlob|Azure Blob storage.|azureBlob
	//   AmazonS3|Amazon S3 storage.|amazonS3
	//   AmazonS3Compatible|S3 compatible storage.|amazonS3Compatible
	//   AzureBlobArchive|Azure Archive Blob storage.|azureArchive
	//   AmazonS3Glacier|Amazon S3 Glacier storage.|amazonS3Glacier
	//   WasabiCloud|Wasabi Cloud Storage.|wasabiCloud
	//   IBMCloud|IBM Cloud.|ibmCloudStorage
	[JsonConverter(typeof(StringEnumConverter))]
	public enum RESTObjectStorageType
	{
		// 摘要:
		//     Azure Blob storage.
		[EnumMember(Value = "AzureBlob")]
		AzureBlob = 1,
		// 摘要:
		//     Amazon S3 storage.
		[EnumMember(Value = "AmazonS3")]
		AmazonS3 = 2,
		// 摘要:
		//     S3 compatible storage.
		[EnumMember(Value = "AmazonS3Compatible")]
		AmazonS3Compatible = 3,
		// 摘要:
		//     Azure Archive Blob storage.
		[EnumMember(Value = "AzureBlobArchive")]
		AzureBlobArchive = 4,
		// 摘要:
		//     Amazon S3 Glacier storage.
		[EnumMember(Value = "AmazonS3Glacier")]
		AmazonS3Glacier = 5,
		// 摘要:
		//     Wasabi Cloud Storage.
		[EnumMember(Value = "WasabiCloud")]
		WasabiCloud = 6,
		// 摘要:
		//     IBM Cloud.
		[EnumMember(Value = "IBMCloud")]
		IBMCloud = 7
	}
}
