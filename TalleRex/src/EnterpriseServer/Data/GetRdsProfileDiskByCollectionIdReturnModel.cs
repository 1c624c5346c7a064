using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EnterpriseServerBase;
using EnterpriseServerBase.ORM;

namespace TalleRex.EnterpriseServer.Data
{
    [System.Runtime.Serialization.DataContract]
	[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	public class GetRdsProfileDiskByCollectionIdReturnModel
    {
        [System.Runtime.Serialization.DataMember(Order = 1, IsRequired = true)]
		public int ID { get; set; } // ID

        [System.Runtime.Serialization.DataMember(Order = 2, IsRequired = true)]
		public int RdsCollectionID { get; set; } // RdsCollectionID

        [System.Runtime.Serialization.DataMember(Order = 3, IsRequired = true)]
		public int StorageFolderId { get; set; } // StorageFolderId

        [System.Runtime.Serialization.DataMember(Order = 4, IsRequired = true)]
		public int StorageSpaceId { get; set; } // StorageSpaceId

        [System.Runtime.Serialization.DataMember(Order = 5, IsRequired = true)]
		public string DiskPath { get; set; } // DiskPath

        [System.Runtime.Serialization.DataMember(Order = 6, IsRequired = false)]
		public int? MaxUserProfileDiskSizeGB { get; set; } // MaxUserProfileDiskSizeGB

        [System.Runtime.Serialization.DataMember(Order = 7, IsRequired = true)]
		public string IncludeFilePath { get; set; } // IncludeFilePath

        [System.Runtime.Serialization.DataMember(Order = 8, IsRequired = true)]
		public string IncludeFolderPath { get; set; } // IncludeFolderPath

        [System.Runtime.Serialization.DataMember(Order = 9, IsRequired = true)]
		public string ExcludeFilePath { get; set; } // ExcludeFilePath

        [System.Runtime.Serialization.DataMember(Order = 10, IsRequired = true)]
		public string ExcludeFolderPath { get; set; } // ExcludeFolderPath

	}

}
