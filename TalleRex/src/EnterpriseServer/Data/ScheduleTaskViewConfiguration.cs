using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    /// <summary>
    /// ScheduleTaskViewConfiguration
    /// </summary>
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ScheduleTaskViewConfiguration
    {
        [DataMember(Order=1, IsRequired=true)]
        [Required]
        [MaxLength(100)]
        [StringLength(100)]
        [Key]
        [Display(Name="Task ID")]
        public string TaskId { get; set; } // TaskID (Primary key)

        [DataMember(Order=2, IsRequired=true)]
        [Required]
        [MaxLength(100)]
        [StringLength(100)]
        [Key]
        [Display(Name="Configuration ID")]
        public string ConfigurationId { get; set; } // ConfigurationID (Primary key)

        [DataMember(Order=3, IsRequired=true)]
        [Required]
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name="Environment")]
        public string Environment { get; set; } // Environment

        [DataMember(Order=4, IsRequired=true)]
        [Required]
        [MaxLength(100)]
        [StringLength(100)]
        [Display(Name="Description")]
        public string Description { get; set; } // Description
        
        [JsonIgnore]
        public virtual ScheduleTask ScheduleTask { get; set; }
    }

}
