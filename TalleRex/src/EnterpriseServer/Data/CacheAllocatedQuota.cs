#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class CacheAllocatedQuota
    {
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Package ID")]
        public Int32 PackageId { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Quota ID")]
        public Int32 QuotaId { get; set; }
        
        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name = "Quota value")]
        public Int32? QuotaValue { get; set; }
    
        
        public CacheAllocatedQuota()
        {
        }
    }

}
#pragma warning restore 1591
