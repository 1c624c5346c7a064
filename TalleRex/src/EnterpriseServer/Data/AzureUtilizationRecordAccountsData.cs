namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class AzureUtilizationRecordAccountsData
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Utilization record ID")]
        [Key]
        public long UtilizationRecordId { get; set; } // Utilization_record_id (Primary key)

        [DataMember(Order = 2, IsRequired = false)]
        [Display(Name = "Account statement ID")]
        public int? AccountStatementId { get; set; } // Account_statement_id

        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name = "Ec invoice ID")]
        public int? EcInvoiceId { get; set; } // Ec_invoice_id

        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name = "Account statement ID for ec invoice")]
        public int? AccountStatementIdForEcInvoice { get; set; } // Account_statement_id_for_ec_invoice

        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Adding time")]
        public System.DateTime AddingTime { get; set; } // Adding_time

        [JsonIgnore]
        public virtual AzureAccountStatement AzureAccountStatement { get; set; } // Core.Azure_utilization_record_accounts_data_Account_statement_id_Id

        [JsonIgnore]
        public virtual AzureEcInvoice AzureEcInvoice { get; set; } // Core.Azure_utilization_record_accounts_data_EC_invoice_id_Id

        [JsonIgnore]
        public virtual AzureUtilizationRecord AzureUtilizationRecord { get; set; } // Core.Azure_utilization_record_accounts_data_Utilization_record_id_Id

        public AzureUtilizationRecordAccountsData()
        {
            AddingTime = System.DateTime.Now;
        }
    }
}
