#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class DeviceUser
    {
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Guid")]
        public System.Guid Guid { get; set; }
        
        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name = "Name")]
        public System.String Name { get; set; }
        
        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Account ID")]
        public Int32 AccountId { get; set; }
        
        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Last heartbeat")]
        public System.DateTime LastHeartbeat { get; set; }
        
        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Deauthorized")]
        public Boolean? Deauthorized { get; set; }
        
        [DataMember(Order = 7, IsRequired = false)]
        [StringLength(255)]
        [MaxLength(255)]
        [Display(Name = "Antivirus status")]
        public System.String AntivirusStatus { get; set; }
        
        [DataMember(Order = 8, IsRequired = false)]
        [Display(Name = "Device ID")]
        public Int32? DeviceId { get; set; }
    
        // DeviceUsers Devices
        [Newtonsoft.Json.JsonIgnore]
        public virtual Device Device { get; set; }
    
        // DeviceUsers Exchange_accounts
        [Newtonsoft.Json.JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; }
    
        
        public DeviceUser()
        {
        }
    }

}
#pragma warning restore 1591
