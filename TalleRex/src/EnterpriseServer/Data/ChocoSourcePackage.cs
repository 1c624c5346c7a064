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
    public class ChocoSourcePackage
    {
        public ChocoSourcePackage()
        {
            this.RdsServerApplications = new List<RdsServerApplication>();
        }
    
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Source ID")]
        public Int32 SourceId { get; set; }
        
        [DataMember(Order = 3, IsRequired = true)]
        [StringLength(255)]
        [Required]
        [MaxLength(255)]
        [Display(Name = "Name")]
        public System.String Name { get; set; }
        
        [DataMember(Order = 4, IsRequired = false)]
        [StringLength(255)]
        [MaxLength(255)]
        [Display(Name = "Title")]
        public System.String Title { get; set; }
        
        [DataMember(Order = 5, IsRequired = false)]
        [StringLength(128)]
        [MaxLength(128)]
        [Display(Name = "Version")]
        public System.String Version { get; set; }
        
        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Published date")]
        public System.DateTime? PublishedDate { get; set; }
        
        [DataMember(Order = 7, IsRequired = false)]
        [Display(Name = "Description")]
        public System.String Description { get; set; }
        
        [DataMember(Order = 8, IsRequired = true)]
        [Required]
        [Display(Name = "Status")]
        public Int32 Status { get; set; }
    
        // ChocoSourcePackages Rds_server_applications
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<RdsServerApplication> RdsServerApplications { get; set; }
    
        // ChocoSourcePackages Choco_sources
        [Newtonsoft.Json.JsonIgnore]
        public virtual ChocoSource ChocoSource { get; set; }
    }
}
#pragma warning restore 1591
