#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class DeviceItemView
    {
    
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Item ID")]
        public Int32 ItemId { get; set; }
        
        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name = "Deauthorized all")]
        public Boolean? DeauthorizedAll { get; set; }
        
        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name = "Deauthorized one")]
        public Boolean? DeauthorizedOne { get; set; }
        
        [DataMember(Order = 5, IsRequired = false)]
        [Display(Name = "Current user ID")]
        public Int32? CurrentUserId { get; set; }
        
        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Current user")]
        public System.String CurrentUser { get; set; }
    
        
        public DeviceItemView()
        {
        }
    }

}
#pragma warning restore 1591
