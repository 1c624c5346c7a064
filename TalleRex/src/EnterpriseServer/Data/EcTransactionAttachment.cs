using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    // ec_transaction_attachment
    public partial class EcTransactionAttachment
    {
        public EcTransactionAttachment()
        {
            PostInitialize();
        }

        [Key]
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name="Id")]
        public int Id { get; set; } // id (Primary key)

        [Key]
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name="User ID")]
        public int UserId { get; set; } // user_id (Primary key)

        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name="Transaction ID")]
        public int TransactionId { get; set; } // transaction_id

        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name="File ID")]
        public int FileId { get; set; } // file_id

        // Foreign keys
        [JsonIgnore]
        public virtual EcTransaction EcTransaction { get; set; } // FK_ec_transaction_attachment_ec_transaction_transaction_id
        [JsonIgnore]
        public virtual File File { get; set; } // FK_ec_transaction_attachment_file_file_id

        partial void PostInitialize();
    }
}
