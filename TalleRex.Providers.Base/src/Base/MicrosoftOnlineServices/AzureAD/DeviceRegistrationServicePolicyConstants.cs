/*
 * Holds the Microsoft Graph @odata.type strings for the three device-registration membership
 * kinds: none, all, or an enumerated selection.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public static class DeviceRegistrationServicePolicyConstants
    {
        public static class DeviceRegistrationMembershipOdataType
        {
            /// <summary>
            /// These are static readonly rather than const, so they cannot be used in switch case
            /// labels or attribute arguments.
            /// </summary>
            public static readonly string None = "#microsoft.graph.noDeviceRegistrationMembership";
            public static readonly string All = "#microsoft.graph.allDeviceRegistrationMembership";
            public static readonly string Selected = "#microsoft.graph.enumeratedDeviceRegistrationMembership";
        }
    }
}
