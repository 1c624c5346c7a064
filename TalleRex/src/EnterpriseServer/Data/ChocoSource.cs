#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class ChocoSource
    {
        public ChocoSource()
        {
            this.ChocoSourcePackages = new List<ChocoSourcePackage>();
        }
    
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [StringLength(255)]
        [Required]
        [MaxLength(255)]
        [Display(Name = "Name")]
        public System.String Name { get; set; }
        
        [DataMember(Order = 3, IsRequired = true)]
        [StringLength(255)]
        [Required]
        [MaxLength(255)]
        [Url]
        [Display(Name = "Url")]
        public System.String Url { get; set; }
        
        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Status")]
        public Int32 Status { get; set; }
    
        // ChocoSources Choco_source_packages
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<ChocoSourcePackage> ChocoSourcePackages { get; set; }
    }
}
#pragma warning restore 1591
