using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PeerRole
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Display(Name="Owner user ID")]
        public int OwnerUserId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [StringLength(250)]
        [MaxLength(250)]
        [Display(Name="Name")]
        public string Name { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name="Inheritable")]
        public bool? Inheritable { get; set; }

        [JsonIgnore]
        public virtual ICollection<PeerRoleModule> PeerRoleModules { get; set; }

        public PeerRole()
        {
            this.Inheritable = false;
            this.PeerRoleModules = new System.Collections.Generic.List<PeerRoleModule>();
        }
    }
}
