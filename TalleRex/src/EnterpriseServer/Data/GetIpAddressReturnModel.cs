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
    public class GetIpAddressReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = true)]
        public int AddressID
            { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public int? ServerID
            { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string ExternalIP
            { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public string InternalIP
            { get; set; }

        [DataMember(Order = 5, IsRequired = false)]
        public int? PoolID
            { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public string SubnetMask
            { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public string DefaultGateway
            { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public string Comments
            { get; set; }

        #endregion
    }
}
