using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetRdsCollectionsByItemId
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetRdsCollectionsByItemIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string Name { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string Description { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public string DisplayName { get; set; }
    }
}
