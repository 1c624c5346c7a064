namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;

    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ExchangeAccountsArchive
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


        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name = "Name")]
        public string Name { get; set; }


        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name = "Archive path")]
        public string ArchivePath { get; set; }


        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Date")]
        public System.DateTime Date { get; set; }


        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name = "Type")]
        public int Type { get; set; }


        [DataMember(Order = 7, IsRequired = true)]
        [Required]
        [Display(Name = "Size")]
        public long Size { get; set; }


        [Newtonsoft.Json.JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; }
    }
}
