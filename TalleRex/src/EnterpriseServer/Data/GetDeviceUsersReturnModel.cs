using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDeviceUsersReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // ID
        [DataMember(Order = 2, IsRequired = true)]
        public Guid Guid { get; set; } // Guid (length: 128)
        [DataMember(Order = 3, IsRequired = true)]
        public string Name { get; set; } // Name (length: 128)
        [DataMember(Order = 4, IsRequired = true)]
        public int AccountID { get; set; } // AccountID
        [DataMember(Order = 5, IsRequired = true)]
        public System.DateTime LastHeartbeat { get; set; } // LastHeartbeat
        [DataMember(Order = 6, IsRequired = false)]
        public bool? Deauthorized { get; set; } // Deauthorized
        [DataMember(Order = 7, IsRequired = true)]
        public string AntivirusStatus { get; set; } // AntivirusStatus (length: 128)
        [DataMember(Order = 8, IsRequired = false)]
        public int? DeviceId { get; set; } // DeviceId
        [DataMember(Order = 9, IsRequired = true)]
        public int ItemID { get; set; } // ItemID
        [DataMember(Order = 10, IsRequired = true)]
        public string AccountDisplayName { get; set; } // AccountDisplayName (length: 256)
        [DataMember(Order = 11, IsRequired = true)]
        public string UserPrincipalName { get; set; } // UserPrincipalName (length: 382)
    }
}
