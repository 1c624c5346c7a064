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
    public class Device
    {
        public Device()
        {
            this.Deleted = false;
            this.DeviceCommands = new List<DeviceCommand>();
            this.DeviceUsers = new List<DeviceUser>();
            this.RemoteAdUsers = new List<RemoteAdUser>();
        }
    
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Guid")]
        public System.Guid Guid { get; set; }
        
        [DataMember(Order = 3, IsRequired = false)]
        [StringLength(500)]
        [MaxLength(500)]
        [Display(Name = "Name")]
        public System.String Name { get; set; }
        
        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Last heartbeat")]
        public System.DateTime LastHeartbeat { get; set; }
        
        [DataMember(Order = 5, IsRequired = false)]
        [Display(Name = "Info")]
        public System.String Info { get; set; }
        
        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name = "Deleted")]
        public Boolean Deleted { get; set; }
        
        [DataMember(Order = 7, IsRequired = false)]
        [Display(Name = "Api key")]
        public System.String ApiKey { get; set; }
        
        [DataMember(Order = 8, IsRequired = false)]
        [Display(Name = "Is remote ad")]
        public Boolean? IsRemoteAd { get; set; }
    
        // Devices Device_commands
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<DeviceCommand> DeviceCommands { get; set; }
    
        // Devices Device_users
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<DeviceUser> DeviceUsers { get; set; }
    
        // Devices Remote_ad_users
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<RemoteAdUser> RemoteAdUsers { get; set; }
    }
}
#pragma warning restore 1591
