using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    // enterprise_folders_owa_permissions
    public partial class EnterpriseFoldersOwaPermission
    {
        public EnterpriseFoldersOwaPermission()
        {
            PostInitialize();
        }

        [Key]
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name="Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name="Item ID")]
        public int ItemId { get; set; } // item_id

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name="Folder ID")]
        public int FolderId { get; set; } // folder_id

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name="Account ID")]
        public int AccountId { get; set; } // account_id

        // Foreign keys
        [JsonIgnore]
        public virtual EnterpriseFolder EnterpriseFolder { get; set; } // FK_enterprise_folders_owa_permissions_enterprise_folders_folder_id
        [JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; } // FK_enterprise_folders_owa_permissions_exchange_account_account_id

        partial void PostInitialize();
    }
}
