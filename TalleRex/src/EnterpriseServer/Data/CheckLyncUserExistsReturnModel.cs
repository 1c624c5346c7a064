#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class CheckLyncUserExistsReturnModel
    {
    
        
        [DataMember(Order = 1, IsRequired = false)]
        public Int32? Column1 { get; set; }
    
        
        public CheckLyncUserExistsReturnModel()
        {
        }
    }

}
#pragma warning restore 1591
