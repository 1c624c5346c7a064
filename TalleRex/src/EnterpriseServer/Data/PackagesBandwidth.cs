using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PackagesBandwidth
    {
        [DataMember(Order = 1, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Package ID")]
        public int PackageId { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Group ID")]
        public int GroupId { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        [Required()]
        [Key()]
        [Display(Name="Log date")]
        public System.DateTime LogDate { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        [Required()]
        [Display(Name="Bytes sent")]
        public long BytesSent { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        [Required()]
        [Display(Name="Bytes received")]
        public long BytesReceived { get; set; }

        [JsonIgnore]
        public virtual Package Package { get; set; }

        [JsonIgnore]
        public virtual ResourceGroup ResourceGroup { get; set; }
    }
}
