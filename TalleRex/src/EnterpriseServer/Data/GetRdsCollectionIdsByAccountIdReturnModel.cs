using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRdsCollectionIdsByAccountId
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRdsCollectionIdsByAccountIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int RdsCollectionID { get; set; }
    }
}
