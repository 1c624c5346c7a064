using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class PackagesTreeReturnModel
    {
        [DataMember(Order = 1, IsRequired = false)]
        public int? PackageID { get; set; }
    }
}
