using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PeerRoleModule
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Display(Name="Peer role ID")]
        public int PeerRoleId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [StringLength(250)]
        [MaxLength(250)]
        [Display(Name="Page")]
        public string Page { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        [Required()]
        [StringLength(250)]
        [MaxLength(250)]
        [Display(Name="Control")]
        public string Control { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        [Required()]
        [Display(Name="Access type")]
        public int AccessType { get; set; }

        [JsonIgnore]
        public virtual PeerRole PeerRole { get; set; }

    }
}
