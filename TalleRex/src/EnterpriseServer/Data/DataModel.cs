using System;
using System.Linq;
using System.Net.Http;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TalleRex.Core.Common.Http;


namespace TalleRex.EnterpriseServer.Data
{
	//The class defines an entity in the database
	[GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RdpSetting
	{
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display (Name = "Id")]
		public int Id { get; set; } // Id (Primary key)

		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[MaxLength(255), StringLength(255)]
		[Display (Name = "Name")]
		public string Name { get; set; } // Name (length: 255)

		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display (Name = "Code")]
		public int Code { get; set; } // Code

		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[MaxLength(1), StringLength(1)]
		[Display (Name = "Type")]
		public string Type { get; set; } // Type (length: 1)

		[DataMember(Order = 5, IsRequired = false)]
		[Display (Name = "Default value")]
		public string DefaultValue { get; set; } // DefaultValue

		[DataMember(Order = 6, IsRequired = false)]
		[Display (Name = "Description")]
		public string Description { get; set; } // Description

		[DataMember(Order = 7, IsRequired = true)]
		[Required]
		[Display (Name = "Hide setting")]
		public bool HideSetting { get; set; } // HideSetting

		/// <summary>
		/// Child rdsCollectionCustomSettings where [rdsCollectionCustomSettings].[RdpSettingId] = [rdpSettings].[Id]
		/// </summary>
		[JsonIgnore]
		public virtual ICollection<RdsCollectionCustomSetting> RdsCollectionCustomSettings { get; set; } // rdsCollectionCustomSettings.FK_rdsCollectionCustomSetting_rdpSettingId

		public RdpSetting()
		{
			HideSetting = false;
			RdsCollectionCustomSettings = new System.Collections.Generic.List<RdsCollectionCustomSetting>();
		}
	}

	//The class defines an entity in the database
	[GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RdsCertificate
	{
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display (Name = "Id")]
		public int Id { get; set; } // Id (Primary key)

		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Display (Name = "Service ID")]
		public int ServiceId { get; set; } // ServiceId

		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[MaxLength]
		[Display (Name = "Content")]
		public string Content { get; set; } // Content

		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[MaxLength(255), StringLength(255)]
		[Display (Name = "Hash")]
		public string Hash { get; set; } // Hash (length: 255)

		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[MaxLength(255), StringLength(255)]
		[Display (Name = "File name")]
		public string FileName { get; set; } // FileName (length: 255)

		[DataMember(Order = 6, IsRequired = false)]
		[Display (Name = "Valid from")]
		public DateTime? ValidFrom { get; set; } // ValidFrom

		[DataMember(Order = 7, IsRequired = false)]
		[Display (Name = "Expiry date")]
		public DateTime? ExpiryDate { get; set; } // ExpiryDate

		public RdsCertificate()
		{
		}
	}

	//The class defines an entity in the database
	[GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RdsCollectionCustomSetting
	{
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display (Name = "Id")]
		public int Id { get; set; } // Id (Primary key)

		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Display (Name = "Rdps etting ID")]
		public int RdpSettingId { get; set; } // RdpSettingId

		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display (Name = "Rds collection ID")]
		public int RdsCollectionId { get; set; } // RdsCollectionId

		[DataMember(Order = 4, IsRequired = false)]
		[Display (Name = "Value")]
		public string Value { get; set; } // Value

		/// <summary>
		/// Parent rdpSetting pointed by [rdsCollectionCustomSettings].([RdpSettingId]) (FK_rdsCollectionCustomSetting_rdpSettingId)
		/// </summary>
		[JsonIgnore]
		public virtual RdpSetting RdpSetting { get; set; } // FK_rdsCollectionCustomSetting_rdpSettingId

		/// <summary>
		/// Parent rdsCollection pointed by [rdsCollectionCustomSettings].([RdsCollectionId]) (FK_rdsCollectionCustomSetting_rdsCollectionId)
		/// </summary>
		[JsonIgnore]
		public virtual RdsCollection RdsCollection { get; set; } // FK_rdsCollectionCustomSetting_rdsCollectionId

		public RdsCollectionCustomSetting()
		{
		}
	}

	//The class defines an entity in the database
	[GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public class RdsCollectionProfileDisk
	{
		[DataMember(Order = 1, IsRequired = true)]
		[Required]
		[Key]
		[Display (Name = "Id")]
		public int Id { get; set; } // Id (Primary key)

		[DataMember(Order = 2, IsRequired = true)]
		[Required]
		[Display (Name = "Rds collection ID")]
		public int RdsCollectionId { get; set; } // RdsCollectionId

		[DataMember(Order = 3, IsRequired = true)]
		[Required]
		[Display (Name = "Storage folder ID")]
		public int StorageFolderId { get; set; } // StorageFolderId

		[DataMember(Order = 4, IsRequired = true)]
		[Required]
		[Display (Name = "Storage space ID")]
		public int StorageSpaceId { get; set; } // StorageSpaceId

		[DataMember(Order = 5, IsRequired = true)]
		[Required]
		[MaxLength(2147483647), StringLength(2147483647)]
		[Display (Name = "Disk path")]
		public string DiskPath { get; set; } // DiskPath (length: 2147483647)

		[DataMember(Order = 6, IsRequired = false)]
		[Display (Name = "Max user profile disk size gb")]
		public int? MaxUserProfileDiskSizeGb { get; set; } // MaxUserProfileDiskSizeGb

		[DataMember(Order = 7, IsRequired = false)]
		[MaxLength(2147483647), StringLength(2147483647)]
		[Display (Name = "Include file path")]
		public string IncludeFilePath { get; set; } // IncludeFilePath (length: 2147483647)

		[DataMember(Order = 8, IsRequired = false)]
		[MaxLength(2147483647), StringLength(2147483647)]
		[Display (Name = "Include folder path")]
		public string IncludeFolderPath { get; set; } // IncludeFolderPath (length: 2147483647)

		[DataMember(Order = 9, IsRequired = false)]
		[MaxLength(2147483647), StringLength(2147483647)]
		[Display (Name = "Exclude file path")]
		public string ExcludeFilePath { get; set; } // ExcludeFilePath (length: 2147483647)

		[DataMember(Order = 10, IsRequired = false)]
		[MaxLength(2147483647), StringLength(2147483647)]
		[Display (Name = "Exclude folder path")]
		public string ExcludeFolderPath { get; set; } // ExcludeFolderPath (length: 2147483647)

		/// <summary>
		/// Parent rdsCollection pointed by [rdsCollectionProfileDisks].([RdsCollectionId]) (FK_rdsCollectionProfileDisk_rdsCollectionId)
		/// </summary>
		[JsonIgnore]
		public virtual RdsCollection RdsCollection { get; set; } // FK_rdsCollectionProfileDisk_rdsCollectionId

		public RdsCollectionProfileDisk()
		{
		}
	}

}
