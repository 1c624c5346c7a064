using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDefaultLocationByUserIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public string Address { get; set; } // Address (length: 128)
        [DataMember(Order = 2, IsRequired = true)]
        public string City { get; set; } // City (length: 128)
        [DataMember(Order = 3, IsRequired = true)]
        public string State { get; set; } // State (length: 128)
        [DataMember(Order = 4, IsRequired = true)]
        public string Country { get; set; } // Country (length: 128)
        [DataMember(Order = 5, IsRequired = true)]
        public string Zip { get; set; } // Zip (length: 128)
        [DataMember(Order = 6, IsRequired = true)]
        public string PrimaryPhone { get; set; } // PrimaryPhone (length: 128)
    }
}
