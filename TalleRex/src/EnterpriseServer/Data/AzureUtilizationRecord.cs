namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class AzureUtilizationRecord
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Id")]
        [Key]
        public long Id { get; set; } // Id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Organization item ID")]
        public int OrganizationItemId { get; set; } // Organization_item_id

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Usage start time utc")]
        public System.DateTime UsageStartTimeUtc { get; set; } // Usage_start_time_utc

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Usage end time utc")]
        public System.DateTime UsageEndTimeUtc { get; set; } // Usage_end_time_utc

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Origin time offset")]
        public double OriginTimeOffset { get; set; } // Origin_time_offset

        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [MaxLength(36)]
        [StringLength(36)]
        [Display(Name = "Resource ID")]
        public string ResourceId { get; set; } // Resource_id (length: 36)

        [DataMember(Order = 7, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Resource name")]
        public string ResourceName { get; set; } // Resource_name (length: 256)

        [DataMember(Order = 8, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Resource category")]
        public string ResourceCategory { get; set; } // Resource_category (length: 256)

        [DataMember(Order = 9, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Resource subcategory")]
        public string ResourceSubcategory { get; set; } // Resource_subcategory (length: 256)

        [DataMember(Order = 10, IsRequired = true)]
        [Required]
        [Display(Name = "Quantity")]
        public double Quantity { get; set; } // Quantity

        [DataMember(Order = 11, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Unit")]
        public string Unit { get; set; } // Unit (length: 50)

        [DataMember(Order = 12, IsRequired = true)]
        [Required]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Resource uri")]
        public string ResourceUri { get; set; } // Resource_uri (length: 256)

        [DataMember(Order = 13, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Location")]
        public string Location { get; set; } // Location (length: 50)

        [DataMember(Order = 14, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Part number")]
        public string PartNumber { get; set; } // Part_number (length: 50)

        [DataMember(Order = 15, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Order number")]
        public string OrderNumber { get; set; } // Order_number (length: 50)

        [DataMember(Order = 16, IsRequired = true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name = "Attributes object type")]
        public string AttributesObjectType { get; set; } // Attributes_object_type (length: 50)

        [DataMember(Order = 17, IsRequired = true)]
        [Required]
        [Display(Name = "Is accounted")]
        public bool IsAccounted { get; set; } // Is_accounted

        [JsonIgnore]
        public virtual AzureUtilizationRecordAccountsData AzureUtilizationRecordAccountsData { get; set; } // Core.Azure_utilization_record_accounts_data_Utilization_record_id_Id

        [JsonIgnore]
        public virtual ICollection<AzureUtilizationRecordInfoField> AzureUtilizationRecordInfoFields { get; set; } // Core.Azure_utilization_record_info_fields_Utilization_record_id_Id

        [JsonIgnore]
        public virtual ICollection<AzureUtilizationRecordTag> AzureUtilizationRecordTags { get; set; } // Core.Azure_utilization_record_tags_Utilization_record_id_Id

        public AzureUtilizationRecord()
        {
            IsAccounted = false;
            AzureUtilizationRecordInfoFields = new List<AzureUtilizationRecordInfoField>();
            AzureUtilizationRecordTags = new List<AzureUtilizationRecordTag>();
        }
    }
}
