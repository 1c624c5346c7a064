using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PackageParentsReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int PackageOrder { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int? PackageID { get; set; }

    }
}
