namespace TalleRex.EnterpriseServer.Data
{
    using System.ComponentModel.DataAnnotations;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;

    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ExchangeAccountFolder
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public int Id { get; set; }


        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Account ID")]
        public int AccountId { get; set; }


        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Folder ID")]
        public int FolderId { get; set; }


        [Newtonsoft.Json.JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public virtual StorageSpaceFolder StorageSpaceFolder { get; set; }
    }
}
