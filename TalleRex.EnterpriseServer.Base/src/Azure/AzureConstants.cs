using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public static class AzureConstants
    {
        /// <summary>
        /// Textual form of an all-zero GUID, used to compare against subscription IDs.
        /// </summary>
        public const string EmptySubscriptionId = "00000000-0000-0000-0000-000000000000";

        // TalleRex.EnterpriseServer.Base's EmsSettingsHelper builds and checks the conditional access policies with the members
        // below, and TalleRex.EnterpriseServer.Code's MaintenanceMFATaskLogic creates the hidden groups.

        /// <summary>
        /// Values of Microsoft Graph conditional access policies.
        /// </summary>
        public static class ConditionalAccessPolicy
        {
            public static class GrantControlsOperator
            {
                public const string And = "AND";
                public const string Or = "OR";
            }

            public const string IncludeApplicationsAllGroup = "All";

            /// <summary>
            /// Equal to IncludeApplicationsAllGroup, ignoring case: the builders put it in
            /// ClientAppTypes and the validators compare that list with IncludeApplicationsAllGroup.
            /// </summary>
            public const string IncludeUsersAllGroup = "all";
        }

        /// <summary>
        /// A conditional access policy and the hidden security group that it targets.
        /// </summary>
        public class ConditionalAccessPolicyNames
        {
            public ConditionalAccessPolicyNames(string policyName, string azureHiddenGroupName, string azureHiddenGroupMailNickName)
            {
                PolicyName = policyName;
                AzureHiddenGroupName = azureHiddenGroupName;
                AzureHiddenGroupMailNickName = azureHiddenGroupMailNickName;
            }

            public string PolicyName { get; }

            public string AzureHiddenGroupName { get; }

            public string AzureHiddenGroupMailNickName { get; }
        }

        public static class IdentityProtectionConditionalAccessPolicy
        {
            public static readonly ConditionalAccessPolicyNames LowRiskySignInRequireMfa = new ConditionalAccessPolicyNames(
                "CYNEDEX Identity Protection Low Risky Sign-In Require MFA",
                "CYNEDEX Identity Protection Low Risky Sign-In Require MFA Group",
                "CYNEDEXLowRiskySignInRequireMfa");

            public static readonly ConditionalAccessPolicyNames LowRiskyUserRequirePwChange = new ConditionalAccessPolicyNames(
                "CYNEDEX Identity Protection Low Risky User Require Password Change",
                "CYNEDEX Identity Protection Low Risky User Require Password Change Group",
                "CYNEDEXLowRiskyUserRequirePwChange");

            public static readonly ConditionalAccessPolicyNames MedHighRiskySignInBlock = new ConditionalAccessPolicyNames(
                "CYNEDEX Identity Protection Medium and High Risky Sign-In Block",
                "CYNEDEX Identity Protection Medium and High Risky Sign-In Block Group",
                "CYNEDEXMedHighRiskySignInBlock");

            public static readonly ConditionalAccessPolicyNames MedHighRiskyUserBlock = new ConditionalAccessPolicyNames(
                "CYNEDEX Identity Protection Medium and High Risky User Block",
                "CYNEDEX Identity Protection Medium and High Risky User Block Group",
                "CYNEDEXMedHighRiskyUserBlock");
        }

        /// <summary>
        /// The strong authentication method types of a user (AzureValue as the directory reports
        /// them); an organization's EmsSettingsEnforceStrongAuthType lists the allowed Ids. Ids 5, 7
        /// and 8 are the ones TalleRex.EnterpriseServer.DataBase's Migration3286 writes for PhoneAppNotification, TwoWayVoiceMobile
        /// and TwoWayVoiceOffice.
        /// </summary>
        public static readonly List<SecurityComplianceMfaMethodType> SecurityComplianceMfaMethodTypes = new List<SecurityComplianceMfaMethodType>
        {
            new SecurityComplianceMfaMethodType { Id = 1, Name = "Text message", AzureValue = "OneWaySMS" },
            new SecurityComplianceMfaMethodType { Id = 2, Name = "Mobile app verification code", AzureValue = "PhoneAppOTP" },
            new SecurityComplianceMfaMethodType { Id = 3, Name = "Alternate mobile phone call", AzureValue = "TwoWayVoiceAlternateMobile" },
            new SecurityComplianceMfaMethodType { Id = 5, Name = "Mobile app notification", AzureValue = "PhoneAppNotification" },
            new SecurityComplianceMfaMethodType { Id = 7, Name = "Mobile phone call", AzureValue = "TwoWayVoiceMobile" },
            new SecurityComplianceMfaMethodType { Id = 8, Name = "Office phone call", AzureValue = "TwoWayVoiceOffice" }
        };

        /// <summary>
        /// The values of a user's preferred method for secondary authentication, with the Id of the
        /// matching method type above.
        /// </summary>
        public static readonly List<SecurityComplianceMfaMethodType> SecurityComplianceUserPreferredMfaMethods = new List<SecurityComplianceMfaMethodType>
        {
            new SecurityComplianceMfaMethodType { Id = 1, Name = "Text message", AzureValue = "sms" },
            new SecurityComplianceMfaMethodType { Id = 2, Name = "Mobile app verification code", AzureValue = "oath" },
            new SecurityComplianceMfaMethodType { Id = 3, Name = "Alternate mobile phone call", AzureValue = "voiceAlternateMobile" },
            new SecurityComplianceMfaMethodType { Id = 5, Name = "Mobile app notification", AzureValue = "push" },
            new SecurityComplianceMfaMethodType { Id = 7, Name = "Mobile phone call", AzureValue = "voiceMobile" },
            new SecurityComplianceMfaMethodType { Id = 8, Name = "Office phone call", AzureValue = "voiceOffice" }
        };
    }

}
