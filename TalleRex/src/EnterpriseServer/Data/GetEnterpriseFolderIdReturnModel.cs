namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetEnterpriseFolderIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int EnterpriseFolderID { get; set; } // int (not null)

    }
}
