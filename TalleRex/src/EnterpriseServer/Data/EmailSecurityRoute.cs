using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    // EmailSecurityRoute
    public partial class EmailSecurityRoute
    {
        public EmailSecurityRoute()
        {
            this.SenderBasedRoutingDomains = new List<SenderBasedRoutingDomain>();
            PostInitialize();
        }

        [Key]
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Display(Name="Id")]
        public int Id { get; set; } // id (Primary key)

        [DataMember(Order = 2, IsRequired = false)]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name="Name")]
        public string Name { get; set; } // name

        [DataMember(Order = 3, IsRequired = false)]
        [Display(Name="Route")]
        public string Route { get; set; } // route

        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name="User ID")]
        public int? UserId { get; set; } // user_id

        [DataMember(Order = 5, IsRequired = false)]
        [Display(Name="Route type")]
        public int? RouteType { get; set; } // route_type

        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name="Smart host auth mechanism")]
        public int? SmartHostAuthMechanism { get; set; } // smart_host_auth_mechanism

        [DataMember(Order = 7, IsRequired = false)]
        [Display(Name="Require tls")]
        public bool? RequireTls { get; set; } // require_tls

        [DataMember(Order = 8, IsRequired = false)]
        [MaxLength(255)]
        [StringLength(255)]
        [Display(Name="Auth username")]
        public string AuthUsername { get; set; } // auth_username

        [DataMember(Order = 9, IsRequired = false)]
        [MaxLength(1000)]
        [StringLength(1000)]
        [DataType(DataType.Password)]
        [Display(Name="Auth password")]
        public string AuthPassword { get; set; } // auth_password

        [DataMember(Order = 10, IsRequired = false)]
        [Display(Name="Port")]
        public int? Port { get; set; } // port

        [DataMember(Order = 11, IsRequired = false)]
        [Display(Name="Max message size")]
        public int? MaxMessageSize { get; set; } // max_message_size

        [JsonIgnore]
        public virtual ICollection<SenderBasedRoutingDomain> SenderBasedRoutingDomains { get; set; } // sender_based_routing_domain.FK_sender_based_routing_domain_email_security_route_email_security_route_id

        partial void PostInitialize();
    }
}
