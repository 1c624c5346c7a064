using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDnsRecordReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int RecordID { get; set; } // RecordID
        [DataMember(Order = 2, IsRequired = false)]
        public int? ServiceID { get; set; } // ServiceID
        [DataMember(Order = 3, IsRequired = false)]
        public int? ServerID { get; set; } // ServerID
        [DataMember(Order = 4, IsRequired = false)]
        public int? PackageID { get; set; } // PackageID
        [DataMember(Order = 5, IsRequired = true)]
        public string RecordType { get; set; } // RecordType (length: 10)
        [DataMember(Order = 6, IsRequired = true)]
        public string RecordName { get; set; } // RecordName (length: 512)
        [DataMember(Order = 7, IsRequired = true)]
        public string RecordData { get; set; } // RecordData (length: 512)
        [DataMember(Order = 8, IsRequired = true)]
        public int MXPriority { get; set; } // MXPriority
        [DataMember(Order = 9, IsRequired = false)]
        public int? SrvPriority { get; set; } // SrvPriority
        [DataMember(Order = 10, IsRequired = false)]
        public int? SrvWeight { get; set; } // SrvWeight
        [DataMember(Order = 11, IsRequired = false)]
        public int? SrvPort { get; set; } // SrvPort
        [DataMember(Order = 12, IsRequired = false)]
        public int? IPAddressID { get; set; } // IPAddressID
    }
}
