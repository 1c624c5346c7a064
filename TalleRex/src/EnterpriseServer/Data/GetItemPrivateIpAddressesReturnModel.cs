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
    public class GetItemPrivateIpAddressesReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = true)]
        public int AddressID
            { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string IPAddress
            { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool IsPrimary
            { get; set; }

        #endregion
    }
}
