using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetProvider
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetProviderReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ProviderID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int GroupID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string ProviderName { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string EditorControl { get; set; }
        [DataMember(Order = 5, IsRequired = true)]
        public string DisplayName { get; set; }
        [DataMember(Order = 6, IsRequired = true)]
        public string ProviderType { get; set; }
    }
}
