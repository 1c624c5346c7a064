using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetCrmUsersCountReturnModel
    {
        [DataMember(Order = 1, IsRequired = false)]
        public int? Column1 { get; set; } // Column1
    }
}
