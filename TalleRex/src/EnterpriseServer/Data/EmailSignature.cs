using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    // email_signature
    public partial class EmailSignature
    {
        public EmailSignature()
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
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name="Name")]
        public string Name { get; set; } // name

        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name="Text")]
        public string Text { get; set; } // text

        partial void PostInitialize();
    }
}
