using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class OrganizationLocation
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Id")]
        public int Id { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Display(Name="Item ID")]
        public int ItemId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [StringLength(300)]
        [MaxLength(300)]
        [Display(Name="Location name")]
        public string LocationName { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        [Required()]
        [StringLength(300)]
        [MaxLength(300)]
        [Display(Name="Location ID")]
        public string LocationId { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        [Display(Name="Manager account ID")]
        public int? ManagerAccountId { get; set; }

        [JsonIgnore]
        public virtual ICollection<User> Users { get; set; }

        public OrganizationLocation()
        {
            this.Users = new System.Collections.Generic.List<User>();
        }
    }
}
