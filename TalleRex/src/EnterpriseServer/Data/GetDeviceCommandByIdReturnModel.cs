using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetDeviceCommandByIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // ID
        [DataMember(Order = 2, IsRequired = true)]
        public int DeviceId { get; set; } // DeviceId
        [DataMember(Order = 3, IsRequired = true)]
        public System.DateTime CreateDate { get; set; } // CreateDate
        [DataMember(Order = 4, IsRequired = true)]
        public string CommandType { get; set; } // CommandType (length: 128)
        [DataMember(Order = 5, IsRequired = true)]
        public string SerializedContent { get; set; } // SerializedContent
        [DataMember(Order = 6, IsRequired = true)]
        public int DeviceUserId { get; set; } // DeviceUserId
    }
}
