namespace TalleRex.EnterpriseServer.Data
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class BackgroundTaskStack
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name = "Task stack ID")]
        [Key]
        public int TaskStackId { get; set; } // Task_stack_id (Primary key)

        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Task ID")]
        public int TaskId { get; set; } // Task_Id

        [JsonIgnore]
        public virtual BackgroundTask BackgroundTask { get; set; } // FK_Task_Stack_BackgroundTask
    }
}
