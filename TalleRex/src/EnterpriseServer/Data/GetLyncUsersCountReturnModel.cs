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
    public class GetLyncUsersCountReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = false)]
        public int? Column1
            { get; set; }

        #endregion
    }
}
