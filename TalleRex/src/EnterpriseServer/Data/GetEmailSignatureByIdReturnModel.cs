namespace TalleRex.EnterpriseServer.Data
{
    using Microsoft.EntityFrameworkCore;
    using System.Runtime.Serialization;

    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetEmailSignatureByIdReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; } // int (not null)

        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID { get; set; } // int (not null)

        [DataMember(Order = 3, IsRequired = true)]
        public string Name { get; set; } // nvarchar (not null)

        [DataMember(Order = 4, IsRequired = true)]
        public string Text { get; set; } // nvarchar(max) (not null)

    }
}
