/*
 * Decides whether a tenant's Azure security settings put an item in scope, and builds and checks
 * the conditional access policies those settings call for. Each feature has its own location
 * check: it reads a nullable all-locations flag first and then a list of selected location ids,
 * and it treats an item without a location as id 0. Each managed policy has a builder and a
 * validator that expects the values the builder writes, so a policy read back from the tenant can
 * be compared with what this code would create. Other helpers turn Azure MFA method strings, a
 * comma-separated id setting and an Intune Apple push certificate into the service's own types.
 * The Entra ID free and guest user switches are settled by preferring stored settings over a
 * policy model, and no member keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Location-scope checks, plus builders and validators for the conditional access policies this
    /// service manages. A validator returns false for the first mismatch it finds and never says
    /// which check failed.
    /// </summary>
    public static class EmsSettingsHelper
    {
        /// <summary>
        /// Decides whether an item at the given location falls inside the general EMS scope. The
        /// checks run in a fixed order: null settings, then the all-locations flag, then the none
        /// flag, then the selected ids. The first one that decides returns.
        /// </summary>
        public static bool CheckIfItemFitsEmsSettingsLocations(OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            // Null settings mean no scope at all, so nothing matches. A null all-locations flag
            // inside real settings has the opposite effect.
            if (settings == null)
            {
                return false;
            }

            // A null all-locations flag counts as all locations, so settings that never chose a
            // scope match every item. This check runs before the none flag, so when both are set,
            // all locations wins.
            if (settings.EmsSettingsAllLocations ?? true)
            {
                return true;
            }

            // When the none flag is set, no item matches, whatever the selected list holds.
            if (settings.EmsSettingsLocationsNone)
            {
                return false;
            }

            var selectedLocationIds = settings.EmsSettingsSelectedLocations ?? new List<int>();
            // An empty or null selection matches nothing, even though all-locations is false and
            // the none flag is not set.
            if (selectedLocationIds.Count == 0)
            {
                return false;
            }

            // An item without a location is looked up as id 0, so it matches only if 0 is in the
            // selection. With a selection of { 3, 7 }, an item at location 7 matches and an item
            // with no location does not.
            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Because this is an extension method, it can be called on a null settings reference
        /// without throwing, and the property pattern then simply fails to match.
        /// </summary>
        public static bool EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled(
            this OrganizationAzureSecuritySettings settings)
        {
            // Null settings or a null flag both read as disabled. Only an explicit true enables
            // it.
            return settings is { EmsSettingsEnforceMfaWithConditionalAccessRule: true };
        }

        #region Block Legacy Authentication

        /// <summary>
        /// Reports only the on/off switch. Whether a given item is in scope is decided separately
        /// by CheckIfItemFitsBlockLegacyAuthenticationLocationSettings.
        /// </summary>
        public static bool EmsSettingsBlockLegacyAuthenticationEnabled(this OrganizationAzureSecuritySettings settings)
        {
            return settings is { EmsSettingsBlockLegacyAuthentication: true };
        }

        /// <summary>
        /// Location scope for the block-legacy-authentication feature, read from its own
        /// all-locations flag and selection rather than the general EMS ones. Apart from having no
        /// none flag, it follows the same order as the general check.
        /// </summary>
        public static bool CheckIfItemFitsBlockLegacyAuthenticationLocationSettings(
            OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            // Null settings match nothing here, just as in the general location check.
            if (settings == null)
            {
                return false;
            }

            // Unlike the general location check, this one has no none flag. A false all-locations
            // flag with an empty selection is the only way to match nothing.
            if (settings.EmsSettingsBlockLegacyAuthenticationAllLocations ?? true)
            {
                return true;
            }

            // Falling back to an empty list makes a null selection behave exactly like an empty
            // one in the count check below.
            var selectedLocationIds = settings.EmsSettingsBlockLegacyAuthenticationSelectedLocations ??
                                      new List<int>();
            if (selectedLocationIds.Count == 0)
            {
                return false;
            }

            // Location ids compare by value. With a selection of { 0, 5 }, an item with no
            // location and an item at location 5 both match, and an item at location 6 does not.
            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Produces the policy that ValidateBlockLegacyAuthenticationConditionalAccessPolicy
        /// accepts. Every field the validator inspects is set here to a value that passes, so a
        /// change to one side must be made on the other too. The grant control is Block, combined
        /// with OR, for all applications, applied only to the exchangeActiveSync and Other client
        /// types. Service-provider guests from any external tenant are excluded.
        /// </summary>
        public static AadConditionalAccessPolicy BuildBlockLegacyAuthenticationConditionalAccessPolicy(
            List<string> includeGroups, List<string> excludeUsers)
        {
            // The display name is the first thing the validator compares, so renaming it here
            // alone would make every policy built by this method fail validation.
            return new AadConditionalAccessPolicy
            {
                DisplayName = "CYNEDEX Block Legacy Authentication",
                State = AadConditionalAccessPolicyState.Enabled,
                BuiltInControls = new List<AadConditionalAccessGrantControl>
                    { AadConditionalAccessGrantControl.Block },
                GrantControlsOperator = "OR",
                IncludeApplications = new List<string> { "All" },
                IncludeGroups = includeGroups,
                ClientAppTypes = new List<string> { "exchangeActiveSync", "Other" },
                ExcludeUsers = excludeUsers,
                ExcludeGuestsOrExternalUsers = new AadConditionalAccessPolicyGuestsOrExternalUsers
                {
                    GuestOrExternalUserTypes = new List<AadConditionalAccessGuestOrExternalUserTypes>
                        { AadConditionalAccessGuestOrExternalUserTypes.ServiceProvider },
                    ExternalTenants = new AadConditionalAccessPolicyExternalTenants
                    {
                        MembershipKind = AadConditionalAccessExternalTenantsMembershipKind.All
                    }
                }
            };
        }

        /// <summary>
        /// Checks that a policy read back from the tenant still has the shape
        /// BuildBlockLegacyAuthenticationConditionalAccessPolicy gives it, for the given group.
        /// Each list check uses Any, so extra entries never fail. For example, a policy whose
        /// IncludeGroups holds the wanted group plus another, or whose controls hold Block and Mfa,
        /// still passes. ExcludeUsers is not examined at all.
        /// </summary>
        public static bool ValidateBlockLegacyAuthenticationConditionalAccessPolicy(AadConditionalAccessPolicy policy,
            string groupId)
        {
            // The name must match exactly apart from case. A null DisplayName never equals the
            // constant, so it fails here.
            if (!string.Equals(policy.DisplayName, "CYNEDEX Block Legacy Authentication",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // The given group only has to appear somewhere in IncludeGroups, compared without
            // regard to case. Other included groups are allowed.
            if (policy.IncludeGroups == null || !policy.IncludeGroups.Any(x =>
                    string.Equals(x, groupId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // The state must be exactly Enabled, and any other state fails.
            if (policy.State != AadConditionalAccessPolicyState.Enabled)
            {
                return false;
            }

            // Block must be among the grant controls. A missing list fails, the same as a list
            // without Block.
            if (policy.BuiltInControls == null || !policy.BuiltInControls.Any(x =>
                    x == AadConditionalAccessGrantControl.Block))
            {
                return false;
            }

            // The operator is compared as text ignoring case, so "or" passes and a null operator
            // fails.
            if (!string.Equals(policy.GrantControlsOperator, "OR",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // The policy must target all applications through the "All" entry. Listing specific
            // applications alone does not pass.
            if (policy.IncludeApplications == null || !policy.IncludeApplications.Any(x =>
                    string.Equals(x, "All",
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // Both legacy client types must be present. Having only one of them fails.
            if (policy.ClientAppTypes == null || !policy.ClientAppTypes.Any(x =>
                    string.Equals(x, "exchangeActiveSync",
                        StringComparison.InvariantCultureIgnoreCase))
                || !policy.ClientAppTypes.Any(x =>
                    string.Equals(x, "Other",
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // The guest exclusion must name the service-provider type and cover all external
            // tenants, which mirrors what the builder above sets.
            if (policy.ExcludeGuestsOrExternalUsers == null ||
                policy.ExcludeGuestsOrExternalUsers.GuestOrExternalUserTypes == null ||
                !policy.ExcludeGuestsOrExternalUsers.GuestOrExternalUserTypes.Any(
                    x => x == AadConditionalAccessGuestOrExternalUserTypes.ServiceProvider)
                || policy.ExcludeGuestsOrExternalUsers.ExternalTenants == null
                || policy.ExcludeGuestsOrExternalUsers.ExternalTenants.MembershipKind !=
                AadConditionalAccessExternalTenantsMembershipKind.All)
            {
                return false;
            }

            // Every inspected field matched. IncludeUsers and ExcludeUsers played no part in this
            // result.
            return true;
        }

        #endregion

        #region Enforce MFA

        /// <summary>
        /// Builds the MFA enforcement policy that ValidateMfaEnforceConditionalAccessPolicy checks.
        /// It differs from the block-legacy builder in three places: the display name, the Mfa
        /// grant control in place of Block, and a single "All" client app type in place of the two
        /// legacy ones. The guest exclusion and the application targeting are the same.
        /// </summary>
        public static AadConditionalAccessPolicy BuildMFAEnforceConditionalAccessPolicy(List<string> includeGroups,
            List<string> excludeUsers)
        {
            return new AadConditionalAccessPolicy
            {
                DisplayName = "CYNEDEX MFA Enforce",
                State = AadConditionalAccessPolicyState.Enabled,
                BuiltInControls = new List<AadConditionalAccessGrantControl>
                    { AadConditionalAccessGrantControl.Mfa },
                GrantControlsOperator = "OR",
                IncludeApplications = new List<string> { "All" },
                IncludeGroups = includeGroups,
                ClientAppTypes = new List<string>
                {
                    "All"
                },
                ExcludeUsers = excludeUsers,
                ExcludeGuestsOrExternalUsers = new AadConditionalAccessPolicyGuestsOrExternalUsers
                {
                    GuestOrExternalUserTypes = new List<AadConditionalAccessGuestOrExternalUserTypes>
                        { AadConditionalAccessGuestOrExternalUserTypes.ServiceProvider },
                    ExternalTenants = new AadConditionalAccessPolicyExternalTenants
                    {
                        MembershipKind = AadConditionalAccessExternalTenantsMembershipKind.All
                    }
                }
            };
        }

        /// <summary>
        /// Checks a policy against the shape built by BuildMFAEnforceConditionalAccessPolicy, for
        /// the given group. It also compares the policy's excluded users with excludeUsers, which
        /// the block-legacy validator does not do. As there, the list checks use Any, so extra
        /// groups, controls or applications do not fail.
        /// </summary>
        public static bool ValidateMfaEnforceConditionalAccessPolicy(AadConditionalAccessPolicy policy, string groupId,
            string[] excludeUsers)
        {
            // The name comparison ignores case, so a policy renamed only in letter case still
            // passes.
            if (!string.Equals(policy.DisplayName, "CYNEDEX MFA Enforce",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeGroups == null || !policy.IncludeGroups.Any(x =>
                    string.Equals(x, groupId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.State != AadConditionalAccessPolicyState.Enabled)
            {
                return false;
            }

            // Mfa must appear among the grant controls. A policy that also lists Block passes this
            // check.
            if (policy.BuiltInControls == null || !policy.BuiltInControls.Any(x =>
                    x == AadConditionalAccessGrantControl.Mfa))
            {
                return false;
            }

            // Compared as text ignoring case, like the block-legacy validator, so a null operator
            // fails.
            if (!string.Equals(policy.GrantControlsOperator, "OR",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeApplications == null || !policy.IncludeApplications.Any(x =>
                    string.Equals(x, "All",
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // Only the "All" client type is required, so extra client types still pass.
            if (policy.ClientAppTypes == null || !policy.ClientAppTypes.Any(x =>
                    string.Equals(x, "All",
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // Same guest-exclusion rule as the block-legacy validator. Both the service-provider
            // type and the all-tenants membership kind must be present.
            if (policy.ExcludeGuestsOrExternalUsers == null ||
                policy.ExcludeGuestsOrExternalUsers.GuestOrExternalUserTypes == null ||
                !policy.ExcludeGuestsOrExternalUsers.GuestOrExternalUserTypes.Any(
                    x => x == AadConditionalAccessGuestOrExternalUserTypes.ServiceProvider)
                || policy.ExcludeGuestsOrExternalUsers.ExternalTenants == null
                || policy.ExcludeGuestsOrExternalUsers.ExternalTenants.MembershipKind !=
                AadConditionalAccessExternalTenantsMembershipKind.All)
            {
                return false;
            }

            // This writes an empty list back into the caller's policy object, so validating it has
            // a side effect. A null exclusion list then counts as valid.
            if (policy.ExcludeUsers == null)
            {
                policy.ExcludeUsers = new List<string>();
            }

            // Fails when the policy excludes any user who is not in excludeUsers, compared
            // ordinally and ignoring case. Users in excludeUsers that the policy leaves out do not
            // fail it: the policy's exclusions need only be a subset. For example, policy { a, b }
            // with source { A, B, C } passes, but policy { a, d } fails.
            if (policy.ExcludeUsers.Exists(user => !excludeUsers.Any(sourceUser =>
                    string.Equals(user, sourceUser, StringComparison.OrdinalIgnoreCase))))
            {
                return false;
            }

            // Reached only when every check passed, including the user-exclusion subset check.
            return true;
        }

        /// <summary>
        /// Reduces a user's strong-authentication record to two states. A missing record gives
        /// NotCapable, the same as an explicit false, so callers cannot tell the two apart from the
        /// result.
        /// </summary>
        public static SecurityComplianceUserMfaCapable ParseUserMfaCapable(
            UserStrongAuthentication userStrongAuthentication)
        {
            if (userStrongAuthentication == null)
            {
                return SecurityComplianceUserMfaCapable.NotCapable;
            }

            if (!userStrongAuthentication.IsMfaCapable)
            {
                return SecurityComplianceUserMfaCapable.NotCapable;
            }

            return SecurityComplianceUserMfaCapable.Capable;
        }

        /// <summary>
        /// Location scope for the MFA conditional-access rule, read from its own all-locations flag
        /// and selection. Like the block-legacy check, it has no none flag, so a false flag with an
        /// empty selection is the only way to match nothing.
        /// </summary>
        public static bool CheckIfItemFitsEnforceMfaWithConditionalAccessRuleLocationSettings(
            OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            if (settings == null)
            {
                return false;
            }

            // A null flag counts as all locations, so settings that never chose a scope for this
            // rule match every item.
            if (settings.EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations ?? true)
            {
                return true;
            }

            var selectedLocationIds = settings.EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations ??
                                      new List<int>();
            if (selectedLocationIds.Count == 0)
            {
                return false;
            }

            // With a selection of { 2 }, an item at location 2 matches, and an item with a null
            // location is looked up as 0 and does not.
            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Maps an Azure MFA method string onto an entry of
        /// AzureConstants.SecurityComplianceMfaMethodTypes. If several entries share the same
        /// trimmed value, FirstOrDefault returns the one that comes first in that list.
        /// </summary>
        public static SecurityComplianceMfaMethodType ParseUserMfaMethodType(string mfaMethodType)
        {
            // Null or whitespace input returns null, not the placeholder type, so callers must
            // handle a null result.
            if (string.IsNullOrWhiteSpace(mfaMethodType))
            {
                return null;
            }

            // Matching trims both sides and ignores case, so " Sms " matches a stored "sms".
            var securityComplianceMfaMethodType = AzureConstants.SecurityComplianceMfaMethodTypes.FirstOrDefault(x =>
                x.AzureValue.Trim().Equals(mfaMethodType.Trim(), StringComparison.InvariantCultureIgnoreCase));
            // An unknown value is not dropped. It comes back as id 0, with the raw input as both
            // its name and its Azure value.
            if (securityComplianceMfaMethodType == null)
            {
                // A new object is built on each call, so two unknown results for the same text are
                // separate instances with equal fields. The untrimmed input is stored, spaces
                // included.
                return new SecurityComplianceMfaMethodType
                {
                    Id = 0,
                    Name = mfaMethodType,
                    AzureValue = mfaMethodType
                };
            }

            // A known value returns the entry from the constants list itself, not a new object.
            return securityComplianceMfaMethodType;
        }

        /// <summary>
        /// Turns the comma-separated id setting into method types by looking each id up in
        /// AzureConstants.SecurityComplianceMfaMethodTypes. The result keeps the order of the
        /// setting string.
        /// </summary>
        public static List<SecurityComplianceMfaMethodType> GetEmsSettingsEnforceStrongAuthTypes(
            OrganizationAzureSecuritySettings generalSettings)
        {
            // The result is never null. Null settings or a blank setting both give an empty list.
            var retValue = new List<SecurityComplianceMfaMethodType>();
            if (generalSettings == null || string.IsNullOrWhiteSpace(generalSettings.EmsSettingsEnforceStrongAuthType))
            {
                return retValue;
            }

            // The setting is a comma-separated list of numeric ids. Entries that are not numbers
            // or not known ids are skipped, and duplicates are kept. For example, "1, x, 1, 99"
            // gives the type with id 1 twice, if 99 is not a known id.
            var enforceMfaMethods = generalSettings.EmsSettingsEnforceStrongAuthType.Split(',').Select(x => x.Trim())
                                                   .ToArray();
            // Each trimmed piece is handled on its own, so an empty piece from a trailing or
            // doubled comma is simply skipped.
            foreach (var method in enforceMfaMethods)
            {
                // Pieces that fail int.TryParse, such as "sms" or an empty string, add nothing.
                // Negative numbers parse but are kept only if some entry has that id.
                if (int.TryParse(method, out var strongAuthTypeId))
                {
                    var securityComplianceMfaMethodType =
                        AzureConstants.SecurityComplianceMfaMethodTypes.FirstOrDefault(x => x.Id == strongAuthTypeId);
                    if (securityComplianceMfaMethodType != null)
                    {
                        retValue.Add(securityComplianceMfaMethodType);
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// Works like ParseUserMfaMethodType, but looks up
        /// AzureConstants.SecurityComplianceUserPreferredMfaMethods instead. It has the same rules:
        /// null for blank input, matching that trims and ignores case, and a fallback with id 0
        /// that carries the raw input.
        /// </summary>
        public static SecurityComplianceMfaMethodType ParseUserPreferredMfaMethod(string mfaMethodType)
        {
            if (string.IsNullOrWhiteSpace(mfaMethodType))
            {
                return null;
            }

            var securityComplianceMfaMethodType = AzureConstants.SecurityComplianceUserPreferredMfaMethods.FirstOrDefault(x =>
                x.AzureValue.Trim().Equals(mfaMethodType.Trim(), StringComparison.InvariantCultureIgnoreCase));
            // As in ParseUserMfaMethodType, an unmatched string is not dropped but returned as an
            // id-0 type whose name and Azure value are the input.
            if (securityComplianceMfaMethodType == null)
            {
                return new SecurityComplianceMfaMethodType
                {
                    Id = 0,
                    Name = mfaMethodType,
                    AzureValue = mfaMethodType
                };
            }

            return securityComplianceMfaMethodType;
        }

        #endregion

        #region Apple Enrollment MDM Push Certificate

        /// <summary>
        /// Copies the Intune certificate fields one for one into the service's compliance type and
        /// adds a derived compliance status.
        /// </summary>
        public static SecurityComplianceAppleEnrollmentMDMPushCertificate ConvertAppleEnrollmentMDMPushCertificate(
            IntuneApplePushNotificationCertificate intuneApplePushNotificationCertificate)
        {
            // A missing certificate gives null here, not an object with the not-set-up status.
            if (intuneApplePushNotificationCertificate == null)
            {
                return null;
            }

            // The raw Intune Status is kept next to the derived SecurityComplianceStatus. This
            // lets a caller see, for example, an Active certificate that is reported as
            // ExpiringSoon.
            return new SecurityComplianceAppleEnrollmentMDMPushCertificate()
            {
                DaysUntilExpiration = intuneApplePushNotificationCertificate.DaysUntilExpiration,
                SerialNumber = intuneApplePushNotificationCertificate.SerialNumber,
                SubjectId = intuneApplePushNotificationCertificate.SubjectId,
                AppleId = intuneApplePushNotificationCertificate.AppleId,
                ExpirationDate = intuneApplePushNotificationCertificate.ExpirationDate,
                LastUpdated = intuneApplePushNotificationCertificate.LastUpdated,
                Status = intuneApplePushNotificationCertificate.Status,
                SecurityComplianceStatus = CalculateSecurityComplianceAppleEnrollmentMDMPushCertificateStatus(intuneApplePushNotificationCertificate)
            };
        }

        /// <summary>
        /// Derives the compliance status from the raw Intune status and the days left. The days
        /// count only matters when the raw status is Active.
        /// </summary>
        private static SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum
            CalculateSecurityComplianceAppleEnrollmentMDMPushCertificateStatus(
                IntuneApplePushNotificationCertificate intuneApplePushNotificationCertificate)
        {
            // ConvertAppleEnrollmentMDMPushCertificate already returns null for a null
            // certificate, so this branch is reached only by other callers.
            if (intuneApplePushNotificationCertificate == null)
            {
                return SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.NotSetup;
            }

            // The raw status decides the branch first. An Expired status is never turned into
            // ExpiringSoon, whatever the days count says.
            switch (intuneApplePushNotificationCertificate.Status)
            {
                case IntuneApplePushNotificationCertificateStatusEnum.Active:
                    // An active certificate with 30 or fewer days left counts as expiring soon. At
                    // 31 days it is active, and at 30 or at a negative count it is expiring soon.
                    if (intuneApplePushNotificationCertificate.DaysUntilExpiration <= 30)
                    {
                        return SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.ExpiringSoon;
                    }

                    return SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Active;
                case IntuneApplePushNotificationCertificateStatusEnum.Expired:
                    // An expired raw status is reported as Expired whatever DaysUntilExpiration
                    // holds.
                    return SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Expired;
                // Any status other than active or expired, including ones added later, is reported
                // as not set up.
                default:
                    return SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.NotSetup;
            }
        }

        #endregion

        #region Identity Protection

        // Identity Protection Low Risky Sign-In MFA Required.
        public static bool IdentityProtectionLowRiskySignInRequireMfaEnabled(OrganizationAzureSecuritySettings settings)
        {
            // Only an explicit true counts. Null settings or a false value both read as disabled.
            return settings is { IdentityProtectionLowRiskySignInRequireMfaEnabled: true };
        }

        // Identity Protection Low Risky Users Requires Password Change.
        public static bool IdentityProtectionLowRiskyUserRequirePwChangeEnabled(
            OrganizationAzureSecuritySettings settings)
        {
            // Same rule as the other switches: only an explicit true enables the password-change
            // requirement.
            return settings is { IdentityProtectionLowRiskyUserRequirePwChangeEnabled: true };
        }

        // Identity Protection Med and High Risky Sign-In Block.
        public static bool IdentityProtectionMedHighRiskySignInBlockEnabled(OrganizationAzureSecuritySettings settings)
        {
            // Returns true only when settings exist and the switch is explicitly true.
            return settings is { IdentityProtectionMedHighRiskySignInBlockEnabled: true };
        }

        // Identity Protection Med and High Risky Users Block.
        public static bool IdentityProtectionMedHighRiskyUserBlockEnabled(OrganizationAzureSecuritySettings settings)
        {
            // Returns true only when settings exist and the switch is explicitly true.
            return settings is { IdentityProtectionMedHighRiskyUserBlockEnabled: true };
        }

        /// <summary>
        /// Scope check for the low-risk sign-in MFA policy. Its order is the same as the other
        /// location checks: null settings, then the nullable all flag, then the selected ids, with
        /// no none flag.
        /// </summary>
        public static bool CheckIfItemFitsIdentityProtectionLowRiskySignInRequireMfaLocationSettings(
            OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            // Null settings match nothing, while a null all flag inside real settings matches
            // everything.
            if (settings == null)
            {
                return false;
            }

            // These properties are named AllUsers, but they play the same role as the
            // all-locations flag: null or true matches every item.
            if (settings.IdentityProtectionLowRiskySignInRequireMfaAllUsers ?? true)
            {
                return true;
            }

            // These selections are arrays, so the emptiness check uses Length instead of Count.
            var selectedLocationIds = settings.IdentityProtectionLowRiskySignInRequireMfaSelectedLocations ??
                                      Array.Empty<int>();
            if (selectedLocationIds.Length == 0)
            {
                return false;
            }

            // For example, with the selection { 4, 9 }, an item at location 9 matches, and an item
            // with no location is looked up as 0 and does not.
            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Scope check for the low-risk user password-change policy. It reads its own all flag and
        /// selected ids in the same order as the sign-in check above.
        /// </summary>
        public static bool CheckIfItemFitsIdentityProtectionLowRiskyUserRequirePwChangeLocationSettings(
            OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            if (settings == null)
            {
                return false;
            }

            // A null or true flag returns true before the selection is read, so a stored selection
            // has no effect while this flag is unset.
            if (settings.IdentityProtectionLowRiskyUserRequirePwChangeAllUsers ?? true)
            {
                return true;
            }

            var selectedLocationIds = settings.IdentityProtectionLowRiskyUserRequirePwChangeSelectedLocations ??
                                      Array.Empty<int>();
            if (selectedLocationIds.Length == 0)
            {
                return false;
            }

            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Scope check for the medium and high risk sign-in block policy. It follows the same
        /// all-flag then selection order as the other identity-protection checks.
        /// </summary>
        public static bool CheckIfItemFitsIdentityProtectionMedHighRiskySignInBlockLocationSettings(
            OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            if (settings == null)
            {
                return false;
            }

            if (settings.IdentityProtectionMedHighRiskySignInBlockAllUsers ?? true)
            {
                return true;
            }

            // A null array becomes an empty one, so it fails the length check below, the same as
            // an empty selection.
            var selectedLocationIds = settings.IdentityProtectionMedHighRiskySignInBlockSelectedLocations ??
                                      Array.Empty<int>();
            if (selectedLocationIds.Length == 0)
            {
                return false;
            }

            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Scope check for the medium and high risk user block policy. A false all flag with an
        /// empty or null selection matches nothing.
        /// </summary>
        public static bool CheckIfItemFitsIdentityProtectionMedHighRiskyUserBlockLocationSettings(
            OrganizationAzureSecuritySettings settings,
            int? itemLocationId)
        {
            if (settings == null)
            {
                return false;
            }

            if (settings.IdentityProtectionMedHighRiskyUserBlockAllUsers ?? true)
            {
                return true;
            }

            var selectedLocationIds = settings.IdentityProtectionMedHighRiskyUserBlockSelectedLocations ??
                                      Array.Empty<int>();
            if (selectedLocationIds.Length == 0)
            {
                return false;
            }

            // An item without a location matches only if 0 is among the selected ids.
            return selectedLocationIds.Contains(itemLocationId ?? 0);
        }

        /// <summary>
        /// Builds the low-risk sign-in policy. It requires MFA under an OR operator when the
        /// sign-in risk is Low, and it leaves the user-risk levels empty. ToList copies the
        /// caller's arrays into new lists. IncludeUsers is empty and no guest exclusion is set,
        /// which the matching validator requires.
        /// </summary>
        public static AadConditionalAccessPolicy BuildIdentityProtectionLowRiskySignInRequireMfaPolicy(
            string[] includeGroups, string[] excludeUsers)
        {
            return new AadConditionalAccessPolicy()
            {
                DisplayName = AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskySignInRequireMfa
                    .PolicyName,
                State = AadConditionalAccessPolicyState.Enabled,
                BuiltInControls = new List<AadConditionalAccessGrantControl>
                    { AadConditionalAccessGrantControl.Mfa },
                GrantControlsOperator = AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.Or,
                IncludeApplications = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup },
                IncludeUsers = Array.Empty<string>(),
                IncludeGroups = includeGroups.ToList(),
                ClientAppTypes = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeUsersAllGroup },
                ExcludeUsers = excludeUsers.ToList(),
                ExcludeGuestsOrExternalUsers = null,
                ConditionSignInRiskLevels = new[] { AadConditionalAccessPolicyRiskLevel.Low },
                ConditionUserRiskLevels = Array.Empty<AadConditionalAccessPolicyRiskLevel>()
            };
        }

        /// <summary>
        /// Builds the low-risk user policy. It requires both a password change and MFA under an AND
        /// operator when the user risk is Low, and it leaves the sign-in risk levels empty. These
        /// are the only identity-protection settings that use two controls and AND.
        /// </summary>
        public static AadConditionalAccessPolicy BuildIdentityProtectionLowRiskyUserRequirePwChangePolicy(
            string[] includeGroups, string[] excludeUsers)
        {
            return new AadConditionalAccessPolicy()
            {
                DisplayName = AzureConstants.IdentityProtectionConditionalAccessPolicy.LowRiskyUserRequirePwChange
                    .PolicyName,
                State = AadConditionalAccessPolicyState.Enabled,
                BuiltInControls = new List<AadConditionalAccessGrantControl>
                {
                    AadConditionalAccessGrantControl.PasswordChange,
                    AadConditionalAccessGrantControl.Mfa
                },
                GrantControlsOperator = AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.And,
                IncludeApplications = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup },
                IncludeUsers = Array.Empty<string>(),
                IncludeGroups = includeGroups.ToList(),
                ClientAppTypes = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeUsersAllGroup },
                ExcludeUsers = excludeUsers.ToList(),
                ExcludeGuestsOrExternalUsers = null,
                ConditionSignInRiskLevels = Array.Empty<AadConditionalAccessPolicyRiskLevel>(),
                ConditionUserRiskLevels = new[] { AadConditionalAccessPolicyRiskLevel.Low }
            };
        }

        /// <summary>
        /// Builds the sign-in block policy for medium and high risk. Block under OR is applied when
        /// the sign-in risk is Medium or High, the user-risk levels are empty, and no guest
        /// exclusion is set.
        /// </summary>
        public static AadConditionalAccessPolicy BuildIdentityProtectionMedHighRiskySignInBlockPolicy(
            string[] includeGroups, string[] excludeUsers)
        {
            return new AadConditionalAccessPolicy()
            {
                DisplayName = AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskySignInBlock
                    .PolicyName,
                State = AadConditionalAccessPolicyState.Enabled,
                BuiltInControls = new List<AadConditionalAccessGrantControl>
                    { AadConditionalAccessGrantControl.Block },
                GrantControlsOperator = AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.Or,
                IncludeApplications = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup },
                IncludeUsers = Array.Empty<string>(),
                IncludeGroups = includeGroups.ToList(),
                ClientAppTypes = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeUsersAllGroup },
                ExcludeUsers = excludeUsers.ToList(),
                ExcludeGuestsOrExternalUsers = null,
                ConditionSignInRiskLevels = new[]
                    { AadConditionalAccessPolicyRiskLevel.Medium, AadConditionalAccessPolicyRiskLevel.High },
                ConditionUserRiskLevels = Array.Empty<AadConditionalAccessPolicyRiskLevel>()
            };
        }

        /// <summary>
        /// Builds the user block policy for medium and high risk. It mirrors the sign-in block
        /// builder but puts Medium and High into the user-risk condition and leaves the sign-in
        /// levels empty.
        /// </summary>
        public static AadConditionalAccessPolicy BuildIdentityProtectionMedHighRiskyUserBlockPolicy(
            string[] includeGroups, string[] excludeUsers)
        {
            return new AadConditionalAccessPolicy()
            {
                DisplayName = AzureConstants.IdentityProtectionConditionalAccessPolicy.MedHighRiskyUserBlock.PolicyName,
                State = AadConditionalAccessPolicyState.Enabled,
                BuiltInControls = new List<AadConditionalAccessGrantControl>
                    { AadConditionalAccessGrantControl.Block },
                GrantControlsOperator = AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.Or,
                IncludeApplications = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup },
                IncludeUsers = Array.Empty<string>(),
                IncludeGroups = includeGroups.ToList(),
                ClientAppTypes = new List<string>
                    { AzureConstants.ConditionalAccessPolicy.IncludeUsersAllGroup },
                ExcludeUsers = excludeUsers.ToList(),
                ExcludeGuestsOrExternalUsers = null,
                ConditionSignInRiskLevels = Array.Empty<AadConditionalAccessPolicyRiskLevel>(),
                ConditionUserRiskLevels = new[]
                    { AadConditionalAccessPolicyRiskLevel.Medium, AadConditionalAccessPolicyRiskLevel.High }
            };
        }

        /// <summary>
        /// Checks a policy against the shape built by
        /// BuildIdentityProtectionLowRiskySignInRequireMfaPolicy. Unlike the two validators above,
        /// it returns false for a null policy instead of reading its fields. It uses List.Exists
        /// for the list checks, so extra entries still pass. IncludeUsers and ExcludeUsers are not
        /// examined.
        /// </summary>
        public static bool ValidateIdentityProtectionLowRiskySignInRequireMfaPolicy(AadConditionalAccessPolicy policy,
            string groupId)
        {
            if (policy == null)
            {
                return false;
            }

            if (!string.Equals(policy.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy
                    .LowRiskySignInRequireMfa.PolicyName,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // The given group must appear in IncludeGroups, ignoring case, and other groups may
            // sit beside it.
            if (policy.IncludeGroups == null ||
                !policy.IncludeGroups.Exists(x => string.Equals(x, groupId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.State != AadConditionalAccessPolicyState.Enabled)
            {
                return false;
            }

            // Mfa must be present. Extra controls such as Block do not fail this check.
            if (policy.BuiltInControls == null || !policy.BuiltInControls.Exists(x =>
                    x == AadConditionalAccessGrantControl.Mfa))
            {
                return false;
            }

            // The operator is compared, ignoring case, with the shared Or constant that the
            // builder also uses.
            if (!string.Equals(policy.GrantControlsOperator, AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.Or,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeApplications == null || !policy.IncludeApplications.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // This compares ClientAppTypes with IncludeApplicationsAllGroup, while the builder
            // fills it from IncludeUsersAllGroup. The check passes only as long as the two
            // constants are equal, ignoring case.
            if (policy.ClientAppTypes == null || !policy.ClientAppTypes.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // The builders set no guest exclusion for identity-protection policies. Any guest
            // exclusion, even an empty one, fails validation.
            if (policy.ExcludeGuestsOrExternalUsers != null)
            {
                return false;
            }

            // Low must appear among the sign-in risk levels. Extra levels such as Medium still
            // pass.
            if (policy.ConditionSignInRiskLevels == null || !policy.ConditionSignInRiskLevels.Any(x =>
                    x == AadConditionalAccessPolicyRiskLevel.Low))
            {
                return false;
            }

            // The user-risk condition must be null or empty. A policy that mixes sign-in risk with
            // user risk is rejected, so it gets rebuilt.
            if (policy.ConditionUserRiskLevels != null && policy.ConditionUserRiskLevels.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a policy against the shape built by
        /// BuildIdentityProtectionLowRiskyUserRequirePwChangePolicy. Its checks run in the same
        /// order as the sign-in validator, but the risk conditions are swapped: the sign-in levels
        /// must be empty and the user levels must hold Low.
        /// </summary>
        public static bool ValidateIdentityProtectionLowRiskyUserRequirePwChangePolicy(
            AadConditionalAccessPolicy policy, string groupId)
        {
            if (policy == null)
            {
                return false;
            }

            if (!string.Equals(policy.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy
                    .LowRiskyUserRequirePwChange.PolicyName,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeGroups == null ||
                !policy.IncludeGroups.Exists(x => string.Equals(x, groupId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.State != AadConditionalAccessPolicyState.Enabled)
            {
                return false;
            }

            // Password change and MFA must both be present, and the operator must be AND, so a
            // user has to satisfy both controls.
            if (policy.BuiltInControls == null ||
                !policy.BuiltInControls.Exists(x => x == AadConditionalAccessGrantControl.PasswordChange)
                || !policy.BuiltInControls.Exists(x => x == AadConditionalAccessGrantControl.Mfa))
            {
                return false;
            }

            // This is the only identity-protection validator that expects the And operator. A
            // policy with both controls under OR fails here.
            if (!string.Equals(policy.GrantControlsOperator, AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.And,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeApplications == null || !policy.IncludeApplications.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // Same constant comparison as in the low-risk sign-in validator. It depends on
            // IncludeApplicationsAllGroup and IncludeUsersAllGroup being equal, ignoring case.
            if (policy.ClientAppTypes == null || !policy.ClientAppTypes.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.ExcludeGuestsOrExternalUsers != null)
            {
                return false;
            }

            // A null or empty sign-in risk list passes, and any sign-in level at all fails, so
            // this policy stays limited to user risk.
            if (policy.ConditionSignInRiskLevels != null && policy.ConditionSignInRiskLevels.Any())
            {
                return false;
            }

            // Low must be among the user-risk levels. Extra levels still pass.
            if (policy.ConditionUserRiskLevels == null ||
                !policy.ConditionUserRiskLevels.Any(x => x == AadConditionalAccessPolicyRiskLevel.Low))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a policy against the shape built by
        /// BuildIdentityProtectionMedHighRiskySignInBlockPolicy. Block under Or is required, the
        /// sign-in risk levels must hold Medium and High, and the user risk levels must be empty. A
        /// null policy returns false.
        /// </summary>
        public static bool ValidateIdentityProtectionMedHighRiskySignInBlockPolicy(AadConditionalAccessPolicy policy,
            string groupId)
        {
            if (policy == null)
            {
                return false;
            }

            if (!string.Equals(policy.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy
                    .MedHighRiskySignInBlock.PolicyName,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeGroups == null ||
                !policy.IncludeGroups.Exists(x => string.Equals(x, groupId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.State != AadConditionalAccessPolicyState.Enabled)
            {
                return false;
            }

            // Block must be present, and other controls beside it are allowed.
            if (policy.BuiltInControls == null ||
                !policy.BuiltInControls.Exists(x => x == AadConditionalAccessGrantControl.Block))
            {
                return false;
            }

            if (!string.Equals(policy.GrantControlsOperator, AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.Or,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeApplications == null || !policy.IncludeApplications.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.ClientAppTypes == null || !policy.ClientAppTypes.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.ExcludeGuestsOrExternalUsers != null)
            {
                return false;
            }

            // Medium and high must both be listed. Extra levels, such as low, still pass.
            if (policy.ConditionSignInRiskLevels == null
                || !policy.ConditionSignInRiskLevels.Any(x => x == AadConditionalAccessPolicyRiskLevel.Medium)
                || !policy.ConditionSignInRiskLevels.Any(x => x == AadConditionalAccessPolicyRiskLevel.High))
            {
                return false;
            }

            // Any user-risk level fails, so a policy that also reacts to user risk is rejected.
            if (policy.ConditionUserRiskLevels != null && policy.ConditionUserRiskLevels.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks a policy against the shape built by
        /// BuildIdentityProtectionMedHighRiskyUserBlockPolicy. It mirrors the sign-in block
        /// validator with the risk lists swapped: the sign-in levels must be empty, and the user
        /// levels must hold Medium and High.
        /// </summary>
        public static bool ValidateIdentityProtectionMedHighRiskyUserBlockPolicy(AadConditionalAccessPolicy policy,
            string groupId)
        {
            if (policy == null)
            {
                return false;
            }

            if (!string.Equals(policy.DisplayName, AzureConstants.IdentityProtectionConditionalAccessPolicy
                    .MedHighRiskyUserBlock.PolicyName,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeGroups == null ||
                !policy.IncludeGroups.Exists(x => string.Equals(x, groupId, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.State != AadConditionalAccessPolicyState.Enabled)
            {
                return false;
            }

            if (policy.BuiltInControls == null ||
                !policy.BuiltInControls.Exists(x => x == AadConditionalAccessGrantControl.Block))
            {
                return false;
            }

            if (!string.Equals(policy.GrantControlsOperator, AzureConstants.ConditionalAccessPolicy.GrantControlsOperator.Or,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (policy.IncludeApplications == null || !policy.IncludeApplications.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.ClientAppTypes == null || !policy.ClientAppTypes.Exists(x =>
                    string.Equals(x, AzureConstants.ConditionalAccessPolicy.IncludeApplicationsAllGroup,
                        StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            if (policy.ExcludeGuestsOrExternalUsers != null)
            {
                return false;
            }

            // Any sign-in risk level fails this policy, which must react to user risk alone.
            if (policy.ConditionSignInRiskLevels != null && policy.ConditionSignInRiskLevels.Any())
            {
                return false;
            }

            // Medium and High must both appear. A list with only High fails, and extra levels such
            // as Low still pass.
            if (policy.ConditionUserRiskLevels == null
                || !policy.ConditionUserRiskLevels.Any(x => x == AadConditionalAccessPolicyRiskLevel.Medium)
                || !policy.ConditionUserRiskLevels.Any(x => x == AadConditionalAccessPolicyRiskLevel.High))
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Entra ID Free Users

        /// <summary>
        /// An extension method, so it can be called on a null settings reference, which falls
        /// through to the policy model.
        /// </summary>
        public static bool IsEnforceMfaForEntraIdFreeUsersEnabled(this OrganizationAzureSecuritySettings settings,
            SecurityCompliancePolicySettingsModel policy)
        {
            // A stored setting value takes priority. The policy model is used only when settings
            // is null or the value was never set, and with neither available the result is false.
            if (settings == null || !settings.EmsSettingsEnforceMfaForEntraIdFreeUsers.HasValue)
            {
                if (policy == null)
                {
                    return false;
                }

                // Reached only when there is no stored value. The policy model's flag is returned
                // as it is.
                return policy.EnforceMfaForEntraIdFreeUsers;
            }

            // A stored value wins even when it is false and the policy model says true.
            return settings.EmsSettingsEnforceMfaForEntraIdFreeUsers.Value;
        }

        /// <summary>
        /// Decides whether Entra ID free users are included in the MFA conditional access policy. A
        /// stored setting value takes priority over the policy model.
        /// </summary>
        public static bool IsIncludeEntraIdFreeUsersInMfaConditionalAccessEnabled(
            this OrganizationAzureSecuritySettings settings, SecurityCompliancePolicySettingsModel policy)
        {
            if (settings == null || !settings.EmsSettingsIncludeEntraIdFreeUsersInMfaConditionalAccess.HasValue)
            {
                // The fallback here defaults to true, unlike the enforce-MFA checks, which default
                // to false when there is neither a setting nor a policy.
                return policy?.IncludeEntraIdFreeUsersInMfaConditionalAccess ?? true;
            }

            // A stored value, including an explicit false, overrides whatever the policy model
            // holds.
            return settings.EmsSettingsIncludeEntraIdFreeUsersInMfaConditionalAccess.Value;
        }

        #endregion

        #region Entra ID Guest Users

        public static bool IsEnforceMfaForEntraIdGuestUsersEnabled(this OrganizationAzureSecuritySettings settings,
            SecurityCompliancePolicySettingsModel policy)
        {
            // Same priority as the free-user check: the stored value first, then the policy model,
            // and false when both are missing.
            if (settings == null || !settings.EmsSettingsEnforceMfaForEntraIdGuestUsers.HasValue)
            {
                if (policy == null)
                {
                    return false;
                }

                return policy.EnforceMfaForEntraIdGuestUsers;
            }

            // An explicit stored value wins over the policy model, whether it is true or false.
            return settings.EmsSettingsEnforceMfaForEntraIdGuestUsers.Value;
        }

        #endregion
    }
}
