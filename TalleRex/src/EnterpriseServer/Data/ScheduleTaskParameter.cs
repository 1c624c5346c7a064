using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    /// <summary>
    /// ScheduleTaskParameter
    /// </summary>
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ScheduleTaskParameter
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
        [Display(Name="Parameter ID")]
        public string ParameterId { get; set; } // ParameterID (Primary key)

        [DataMember(Order=3, IsRequired=true)]
        [Required]
        [MaxLength(50)]
        [StringLength(50)]
        [Display(Name="Data type ID")]
        public string DataTypeId { get; set; } // DataTypeID

        [DataMember(Order=4, IsRequired=false)]
        [MaxLength(512)]
        [StringLength(512)]
        [Display(Name="Default value")]
        public string DefaultValue { get; set; } // DefaultValue

        [DataMember(Order=5, IsRequired=true)]
        [Required]
        [Display(Name="Parameter order")]
        public int ParameterOrder { get; set; } // ParameterOrder
        
        [JsonIgnore]
        public virtual ScheduleTask ScheduleTask { get; set; }

        public ScheduleTaskParameter()
        {
            ParameterOrder = 0;
        }
    }

}
