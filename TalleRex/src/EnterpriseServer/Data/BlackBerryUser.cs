#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class BlackBerryUser
    {
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Black berry user ID")]
        public Int32 BlackBerryUserId { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Account ID")]
        public Int32 AccountId { get; set; }
        
        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Created date")]
        public System.DateTime CreatedDate { get; set; }
        
        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Modified date")]
        public System.DateTime ModifiedDate { get; set; }
    
        // BlackBerryUser Exchange_accounts
        [Newtonsoft.Json.JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; }
    
        
        public BlackBerryUser()
        {
            this.CreatedDate = System.DateTime.Now;
        }
    }

}
#pragma warning restore 1591
