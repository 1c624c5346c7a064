using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDnsRecordsByGroupReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int RecordID { get; set; } // RecordID
        [DataMember(Order = 2, IsRequired = true)]
        public int RecordOrder { get; set; } // RecordOrder
        [DataMember(Order = 3, IsRequired = true)]
        public int GroupID { get; set; } // GroupID
        [DataMember(Order = 4, IsRequired = true)]
        public string RecordType { get; set; } // RecordType (length: 10)
        [DataMember(Order = 5, IsRequired = true)]
        public string RecordName { get; set; } // RecordName (length: 512)
        [DataMember(Order = 6, IsRequired = true)]
        public string RecordData { get; set; } // RecordData (length: 512)
        [DataMember(Order = 7, IsRequired = false)]
        public int? MXPriority { get; set; } // MXPriority
    }
}
