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
    public class Cluster
    {
        public Cluster()
        {
            this.Services = new List<Service>();
        }
    
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Cluster ID")]
        public Int32 ClusterId { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [StringLength(100)]
        [Required]
        [MaxLength(100)]
        [Display(Name = "Cluster name")]
        public System.String ClusterName { get; set; }
    
        // Clusters Services
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<Service> Services { get; set; }
    }
}
#pragma warning restore 1591
