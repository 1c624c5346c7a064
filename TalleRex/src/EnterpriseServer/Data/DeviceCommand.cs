#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class DeviceCommand
    {
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Device ID")]
        public Int32 DeviceId { get; set; }
        
        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Create date")]
        public System.DateTime CreateDate { get; set; }
        
        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name = "Command type")]
        public System.String CommandType { get; set; }
        
        [DataMember(Order = 5, IsRequired = false)]
        [Display(Name = "Serialized content")]
        public System.String SerializedContent { get; set; }
        
        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name = "Device user ID")]
        public Int32 DeviceUserId { get; set; }
    
        // DeviceCommands Devices
        [Newtonsoft.Json.JsonIgnore]
        public virtual Device Device { get; set; }
    
        
        public DeviceCommand()
        {
        }
    }

}
#pragma warning restore 1591
