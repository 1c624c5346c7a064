/*
 * Azure AD license tiers from -1 to 5, each shown through a Description attribute; the short names
 * at the end share those values.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum AzureADLicenseEnum
    {
        /// <summary>
        /// Unauthorized is -1, below every tier, so the default 0 is AzureADFree, not this.
        /// </summary>
        [Description("Guest users do not have access to this data")]
        Unauthorized = -1,
        [Description("Azure AD Free")]
        AzureADFree = 0,
        [Description("Azure AD for Office 365")]
        AzureADForOffice365 = 1,
        [Description("Azure AD Basic")]
        AzureADBasic = 2,
        [Description("Azure AD Premium P1")]
        AzureADPremiumP1 = 3,
        [Description("Azure AD Premium P2")]
        AzureADPremiumP2 = 4,
        [Description("Azure AD Basic for EDU")]
        AzureADBasicEdu = 5,
        // Names that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController uses.
        Free = AzureADFree,
        /// <summary>
        /// The short names carry no Description of their own.
        /// </summary>
        Basic = AzureADBasic,
        P1 = AzureADPremiumP1,
        P2 = AzureADPremiumP2,
        AadBasicEdu = AzureADBasicEdu
    }
}
