using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDomainDnsRecordsReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // ID
        [DataMember(Order = 2, IsRequired = true)]
        public int DomainID { get; set; } // DomainID
        [DataMember(Order = 3, IsRequired = true)]
        public string DnsServer { get; set; } // DnsServer (length: 128)
        [DataMember(Order = 4, IsRequired = true)]
        public int RecordType { get; set; } // RecordType
        [DataMember(Order = 5, IsRequired = true)]
        public string Value { get; set; } // Value (length: 32)
        [DataMember(Order = 6, IsRequired = false)]
        public System.DateTime? Date { get; set; } // Date
    }
}
