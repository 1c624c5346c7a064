/*
 * Maps Microsoft Defender for Cloud responses onto typed objects with Newtonsoft.Json: the plan
 * list with each plan's tier and trial details, the secure score properties, and the security
 * contact list with its alert and role notification settings. The list types read ARM's "value"
 * array into item arrays.
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderForCloud
{
    /// <summary>Microsoft Defender for Cloud plan definitions for one subscription.</summary>
    public class AzureDefenderPlans
    {
        [JsonProperty("value")]
        public AzureDefenderPlanItem[] Items { get; set; }
    }

    public class AzureDefenderPlanProperties
    {
        [JsonProperty("pricingTier")]
        public string PricingTier { get; set; }

        [JsonProperty("subPlan")]
        public string SubPlan { get; set; }

        /// <summary>
        /// Time values stay strings as received; nothing here parses them, so any format checks
        /// fall to whoever reads them.
        /// </summary>
        [JsonProperty("enablementTime")]
        public string EnablementTime { get; set; }

        [JsonProperty("freeTrialRemainingTime")]
        public string FreeTrialRemainingTime { get; set; }
    }

    /// <summary>Secure score properties: display name, weight and score.</summary>
    public class AzureDefenderSecureScoreProperties
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Score and weight fields are nullable, so an omitted value reads as null instead of 0.
        /// Max and Weight are whole numbers, while Current and Percentage can carry fractions.
        /// </summary>
        [JsonProperty("weight")]
        public int? Weight { get; set; }

        [JsonProperty("score")]
        public AzureDefenderSecureScoreValue Score { get; set; }
    }

    public class AzureDefenderSecureScoreValue
    {
        [JsonProperty("max")]
        public int? Max { get; set; }

        [JsonProperty("current")]
        public double? Current { get; set; }

        [JsonProperty("percentage")]
        public double? Percentage { get; set; }
    }

    /// <summary>Microsoft Defender for Cloud email-notification contacts for one subscription.</summary>
    public class AzureDefenderSecurityContacts
    {
        [JsonProperty("value")]
        public AzureDefenderSecurityContactItem[] Items { get; set; }
    }

    public class AzureDefenderSecurityContactProperties
    {
        /// <summary>
        /// Held as one string rather than an array, unlike Roles below, and nothing here splits it
        /// into separate addresses.
        /// </summary>
        [JsonProperty("emails")]
        public string Emails { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("alertNotifications")]
        public AzureDefenderAlertNotifications AlertNotifications { get; set; }

        [JsonProperty("notificationsByRole")]
        public AzureDefenderNotificationsByRole NotificationsByRole { get; set; }
    }

    public class AzureDefenderAlertNotifications
    {
        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// State and MinimalSeverity are raw strings, and no allowed values are checked here.
        /// </summary>
        [JsonProperty("minimalSeverity")]
        public string MinimalSeverity { get; set; }
    }

    public class AzureDefenderNotificationsByRole
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("roles")]
        public string[] Roles { get; set; }
    }
}
