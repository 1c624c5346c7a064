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
    public class GetLyncUserPlanByAccountIdReturnModel
    {
        #region Primitive Properties

        [DataMember(Order = 1, IsRequired = true)]
        public int LyncUserPlanID
            { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public int ItemID
            { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public string LyncUserPlanName
            { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public int? LyncUserPlanType
            { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public bool IM
            { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public bool Mobility
            { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public bool MobilityEnableOutsideVoice
            { get; set; }

        [DataMember(Order = 8, IsRequired = true)]
        public bool Federation
            { get; set; }

        [DataMember(Order = 9, IsRequired = true)]
        public bool Conferencing
            { get; set; }

        [DataMember(Order = 10, IsRequired = true)]
        public bool EnterpriseVoice
            { get; set; }

        [DataMember(Order = 11, IsRequired = true)]
        public int VoicePolicy
            { get; set; }

        [DataMember(Order = 12, IsRequired = true)]
        public bool IsDefault
            { get; set; }

        #endregion
    }
}
