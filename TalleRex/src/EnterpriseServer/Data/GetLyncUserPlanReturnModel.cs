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
    public class GetLyncUserPlanReturnModel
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

        [DataMember(Order = 13, IsRequired = true)]
        public bool RemoteUserAccess
            { get; set; }

        [DataMember(Order = 14, IsRequired = true)]
        public bool PublicIMConnectivity
            { get; set; }

        [DataMember(Order = 15, IsRequired = true)]
        public bool AllowOrganizeMeetingsWithExternalAnonymous
            { get; set; }

        [DataMember(Order = 16, IsRequired = false)]
        public int? Telephony
            { get; set; }

        [DataMember(Order = 17, IsRequired = true)]
        public string ServerURI
            { get; set; }

        [DataMember(Order = 18, IsRequired = true)]
        public string ArchivePolicy
            { get; set; }

        [DataMember(Order = 19, IsRequired = true)]
        public string TelephonyDialPlanPolicy
            { get; set; }

        [DataMember(Order = 20, IsRequired = true)]
        public string TelephonyVoicePolicy
            { get; set; }

        #endregion
    }
}
