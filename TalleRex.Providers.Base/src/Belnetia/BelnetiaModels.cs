using System;

// The endpoint security (Belnetia) provider's data, which the provider copies from the Unity API's
// answers and reads from its settings.
namespace TalleRex.Providers.Belnetia
{
    /// <summary>How the provider reaches the Unity API, from the provider settings.</summary>
    [Serializable]
    public class BelnetiaSettings
    {
        public string ApiUrl { get; set; }

        public string ClientId { get; set; }

        [TalleRex.Providers.Base.Common.SecretField]
        public string ClientSecret { get; set; }

        public string UserName { get; set; }

        [TalleRex.Providers.Base.Common.SecretField]
        public string Password { get; set; }

        public string KeyCode { get; set; }
    }

    /// <summary>An administrator of a GSM site.</summary>
    [Serializable]
    public class GsmAdmin
    {
        public string UserId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string MobileTel { get; set; }

        public string OfficeTel { get; set; }

        public string UserState { get; set; }

        public int AccessLevel { get; set; }

        public bool BRILALINUser { get; set; }

        public bool Confirmed { get; set; }
    }

    /// <summary>A group of endpoints in a site, with the policy it applies.</summary>
    [Serializable]
    public class SiteGroup
    {
        public string GroupId { get; set; }

        public string GroupName { get; set; }

        public string GroupDescription { get; set; }

        public string GroupCode { get; set; }

        public string GroupPolicyId { get; set; }

        public string GroupPolicyName { get; set; }

        public int Endpoints { get; set; }
    }

    /// <summary>The protection state of one machine.</summary>
    [Serializable]
    public class MachineStatus
    {
        public MachineStatusBasicInfo BasicInfo { get; set; }

        [Serializable]
        public class MachineStatusBasicInfo
        {
            public string DeviceType { get; set; }

            public int ActiveThreats { get; set; }

            public bool AttentionRequired { get; set; }

            public bool Infected { get; set; }

            public bool Managed { get; set; }

            public string SKU { get; set; }

            public int PartnerNumber { get; set; }

            public DateTime? StatusRefreshTime { get; set; }

            public string Version { get; set; }
        }
    }
}
