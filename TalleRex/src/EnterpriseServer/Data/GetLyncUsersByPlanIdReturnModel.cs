#region Using Directives

using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

#endregion

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class GetLyncUsersByPlanIdReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = true)]
        public int AccountID
            { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID
            { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string AccountName
            { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string DisplayName
            { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public string UserPrincipalName
            { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public string SamAccountName
            { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public int LyncUserPlanID
            { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public string LyncUserPlanName
            { get; set; }

        #endregion
    }
}
