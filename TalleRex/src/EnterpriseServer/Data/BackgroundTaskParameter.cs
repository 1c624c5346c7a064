namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class BackgroundTaskParameter
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Parameter ID")]
        [Key]
        public int ParameterId { get; set; } // Parameter_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Task ID")]
        public int TaskId { get; set; } // Task_Id

        [DataMember(Order = 3, IsRequired = false)]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Name")]
        public string Name { get; set; } // Name (length: 255)

        [DataMember(Order = 4, IsRequired = false)]
        [MaxLength]
        [Display(Name = "Serializer value")]
        public string SerializerValue { get; set; } // Serializer_value

        [DataMember(Order = 5, IsRequired = false)]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name = "Type name")]
        public string TypeName { get; set; } // Type_name (length: 255)

        [JsonIgnore]
        public virtual BackgroundTask BackgroundTask { get; set; } // FK_Task_Parameters_BackgroundTask
    }
}
