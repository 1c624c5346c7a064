using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Data
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class GetCrmUserReturnModel
    {
        [DataMember(Order = 1, IsRequired = false)]
        public Guid? CRMUserID { get; set; } // CRMUserID
        [DataMember(Order = 2, IsRequired = false)]
        public Guid? BusinessUnitID { get; set; } // BusinessUnitID
    }
}
