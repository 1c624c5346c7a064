/*
 * Turns each per-organization compliance record into one flat Excel row of strings, string lists
 * and a few raw values. The single method walks the input in order and fills each row from several
 * sources: security settings, device and user counts, and many optional sub-objects of the
 * additional report data. Formatting helpers of the same class and the ConnectWise and EMS
 * settings helpers do this work. The body for each item runs in its own try/catch. An item that
 * throws is logged through the task manager and left out, and the rest of the export goes on. The
 * organization controller and task manager fields are the only shared state it touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.ConnectWise;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Returns a new list that holds at most one row per input item, in input order. Rows for
        /// items that threw are missing. An empty input gives an empty list. The try sits inside
        /// the loop, so an exception from the input list itself, such as a null list, is not caught
        /// here and reaches the caller.
        /// </summary>
        private List<EmsComplianceAdditionalReportExcelData> PrepareEmsComplianceReportExcelData(List<EmsComplianceReportData> emsComplianceReportData)
        {
            var emsComplianceAdditionalReportExcelData = new List<EmsComplianceAdditionalReportExcelData>();

            foreach (var reportItem in emsComplianceReportData)
            {
                // Every assignment below is inside this try. A null sub-object that is
                // dereferenced without a check, or a helper that throws, costs only this row. The
                // row is added to the result as the last step, so a half-built row never reaches
                // the output.
                try
                {
                    var excelDataItem = new EmsComplianceAdditionalReportExcelData();

                    // With no package owner, the customer and ConnectWise company fields keep
                    // their defaults. That also turns off the ConnectWise block further down,
                    // because that block tests ConnectWiseCompanyId.
                    if (reportItem.EmsComplianceReportAdditionalData.PackageOwner != null)
                    {
                        excelDataItem.CustomerUsername = reportItem.EmsComplianceReportAdditionalData.PackageOwner.UserName;
                        // A missing part of the name becomes empty, but the joining space always
                        // stays. A first name "Ann" with a null last name gives "Ann ", and both
                        // null give " ".
                        excelDataItem.CustomerName = string.Concat(reportItem.EmsComplianceReportAdditionalData.PackageOwner.FirstName ?? string.Empty, " ", reportItem.EmsComplianceReportAdditionalData.PackageOwner.LastName ?? string.Empty);
                        excelDataItem.ConnectWiseCompanyId = reportItem.EmsComplianceReportAdditionalData.PackageOwner.ConnectWiseCompanyId ?? string.Empty;
                    }

                    // Organization is used here without a null check. If it is null, the item
                    // throws and is logged. The catch uses a null-conditional, so its message can
                    // still be built.
                    excelDataItem.OrganizationId = reportItem.Organization.Id;
                    // The display name is taken through the organization controller's Value rather
                    // than read from the record. The export therefore shows the same name the
                    // other reports use.
                    excelDataItem.OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(reportItem.Organization.Id);
                    excelDataItem.OrganizationServiceLevelName = reportItem.OrganizationServiceLevel?.Name ?? string.Empty;

                    // Each monitored location becomes its name, and a null name becomes an empty
                    // string, so the list keeps one entry per location. The Locations collection
                    // itself is not null-checked.
                    excelDataItem.MonitoredLocations = reportItem.EmsComplianceReportAdditionalData.Locations.Select(x =>
                    {
                        return x.LocationName ?? string.Empty;
                    }).ToList();

                    excelDataItem.SendReportToCustomerEmails = reportItem.AzureSecuritySettings.EmsSettingsSendReportToCustomerEnabled ? (reportItem.AzureSecuritySettings.EmsSettingsSendReportToCustomer ?? string.Empty).Replace(";", ",") : string.Empty;
                    excelDataItem.SendReportToOfficerEmails = reportItem.AzureSecuritySettings.EmsSettingsSendReportToOfficerEnabled ? (reportItem.AzureSecuritySettings.EmsSettingsSendReportToOfficer ?? string.Empty).Replace(";", ",") : string.Empty;

                    // The state column gets both the stored setting and the result of the
                    // Enabled() method. The locations list on the next line is filled only when
                    // Enabled() is true. Otherwise it is a new empty list, so locations left over
                    // from a disabled rule do not appear.
                    excelDataItem.EnforceMfaWithConditionalAccessRuleEnabled = FormatEnforcementState(reportItem.AzureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRule, reportItem.AzureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled());
                    excelDataItem.EnforceMfaWithConditionalAccessRuleLocations = reportItem.AzureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRuleEnabled() ? reportItem.EmsComplianceReportAdditionalData.EnforceMfaWithConditionalAccessRuleLocations.Select(x =>
                    {
                        return x.LocationName ?? string.Empty;

                    }).ToList() : new List<string>();

                    // Same pattern as the MFA rule: legacy-authentication locations are listed
                    // only while the Enabled() check passes.
                    excelDataItem.BlockLegacyAuthenticationEnabled = FormatEnforcementState(reportItem.AzureSecuritySettings.EmsSettingsBlockLegacyAuthentication, reportItem.AzureSecuritySettings.EmsSettingsBlockLegacyAuthenticationEnabled());
                    excelDataItem.BlockLegacyAuthenticationLocations = reportItem.AzureSecuritySettings.EmsSettingsBlockLegacyAuthenticationEnabled() ? reportItem.EmsComplianceReportAdditionalData.BlockLegacyAuthenticationLocations.Select(x =>
                    {
                        return x.LocationName ?? string.Empty;
                    }).ToList() : new List<string>();

                    // Unlike the two rules above, this one reads a plain boolean property. The
                    // strong auth type names are listed only when it is true, and a null name
                    // becomes an empty string.
                    excelDataItem.EnforceStrongAuthTypeEnabled = reportItem.AzureSecuritySettings.EmsSettingsEnforceStrongAuthTypeEnabled ? "Yes" : "No";
                    excelDataItem.EnforceStrongAuthTypes = reportItem.AzureSecuritySettings.EmsSettingsEnforceStrongAuthTypeEnabled ? reportItem.EmsComplianceReportAdditionalData.EnforceStrongAuthTypes.Select(x =>
                    {
                        return x.Name ?? string.Empty;
                    }).ToList() : new List<string>();

                    excelDataItem.TotalNumberOfDevicesMonitored = reportItem.DevicesReportData.TotalNumberOfDevicesMonitored;
                    // The cast to decimal comes before the division, so 7 of 9 devices gives
                    // 7/9*100 = 77.777..., which rounds to 77.78 instead of being cut off by
                    // integer division. A total of zero short-circuits to 0.00 and avoids a
                    // division by zero. Math.Round on a decimal uses banker's rounding at a
                    // midpoint.
                    excelDataItem.PercentageOfDevicesJoinedToAzureAD = reportItem.DevicesReportData.TotalNumberOfDevicesMonitored > 0 ? Math.Round((decimal)reportItem.DevicesReportData.DevicesJoinedToAzureAD.Count / reportItem.DevicesReportData.TotalNumberOfDevicesMonitored * 100, 2) : 0.00M;
                    excelDataItem.PercentageOfDevicesJoinedToIntune = reportItem.DevicesReportData.TotalNumberOfDevicesMonitored > 0 ? Math.Round((decimal)reportItem.DevicesReportData.DevicesJoinedToIntune.Count / reportItem.DevicesReportData.TotalNumberOfDevicesMonitored * 100, 2) : 0.00M;
                    excelDataItem.PercentageOfDevicesCompliantInIntune = reportItem.DevicesReportData.TotalNumberOfDevicesMonitored > 0 ? Math.Round((decimal)reportItem.DevicesReportData.DevicesCompliantInIntune.Count / reportItem.DevicesReportData.TotalNumberOfDevicesMonitored * 100, 2) : 0.00M;
                    // Excluded and Intune-configured device counts are copied as they are. They
                    // are not percentages and need no zero guard.
                    excelDataItem.NumberOfExcludedDevices = reportItem.DevicesReportData.NumberOfExcludedDevices;
                    excelDataItem.NumberOfDevicesConfiguredInIntune = reportItem.EmsComplianceReportAdditionalData.NumberOfDevicesConfiguredInIntune;
                    excelDataItem.NumberOfUsersAtMonitoredLocations = reportItem.UsersMFAReportData.NumberOfUsersAtMonitoredLocations;
                    // Same guarded percentage for MFA: 3 of 8 users gives 37.50, and no users at
                    // monitored locations gives 0.00.
                    excelDataItem.PercentageOfUsersWithMFAEnabled = reportItem.UsersMFAReportData.NumberOfUsersAtMonitoredLocations > 0 ? Math.Round((decimal)reportItem.UsersMFAReportData.NumberOfUsersWithMFAEnabled / reportItem.UsersMFAReportData.NumberOfUsersAtMonitoredLocations * 100, 2) : 0.00M;
                    excelDataItem.NumberOfExcludedUsersFromMFAMonitoring = reportItem.UsersMFAReportData.NumberOfExcludedUsersFromMFAMonitoring;

                    var drsData = reportItem.EmsComplianceReportAdditionalData?.DeviceRegistrationServicePolicy;
                    if (drsData != null)
                    {
                        // When joining is limited to selected principals, user and group names are
                        // merged into one list, sorted with the default string comparer and joined
                        // with ", ". Users ["bob"] and groups ["Admins"] give "Admins, bob". If
                        // both lists are empty the result is an empty string. Any other scope
                        // shows its enum member name.
                        if (drsData.AllowedToAzureAdJoin == DeviceRegistrationServicePolicyScopeEnum.Selected)
                        {
                            var users = new List<string>();
                            if (drsData.Users != null && drsData.Users.Count > 0)
                            {
                                users.AddRange(drsData.Users);
                            }
                            if (drsData.Groups != null && drsData.Groups.Count > 0)
                            {
                                users.AddRange(drsData.Groups);
                            }
                            excelDataItem.DRSPUsersMayJoinDevicesToAzureAd = string.Join(", ", users.OrderBy(x => x).ToArray());
                        }
                        else
                        {
                            excelDataItem.DRSPUsersMayJoinDevicesToAzureAd = drsData.AllowedToAzureAdJoin.ToString();
                        }
                        excelDataItem.DRSPUsersMayRegisterTheirDevicesWithAzureAD = drsData.AllowedToWorkplaceJoin.ToString();
                        excelDataItem.DRSPRequireMultiFactorAuthToJoinDevices = drsData.RequireMultiFactorAuth ? "Yes" : "No";
                        // int.MaxValue is printed as "Unlimited". Any other value is printed as
                        // its number, so 20 shows as "20".
                        excelDataItem.DRSPMaximumNumberOfDevicesPerUser = drsData.MaximumDevicesPerUser != int.MaxValue ? drsData.MaximumDevicesPerUser.ToString() : "Unlimited";
                    }

                    // Each extra admin is shown as "DisplayName(email)" with no space before the
                    // parenthesis, and the entries are sorted and joined with ", ". With no admins
                    // the field keeps its default, not an empty string.
                    if (reportItem.EmsComplianceReportAdditionalData.AdditionalAdminsOnAllAzureADJoinedDevices != null && reportItem.EmsComplianceReportAdditionalData.AdditionalAdminsOnAllAzureADJoinedDevices.Count > 0)
                    {
                        var additionalAdminsOnAllAzureAdDevices = reportItem.EmsComplianceReportAdditionalData.AdditionalAdminsOnAllAzureADJoinedDevices.Select(x =>
                        {
                            return string.Concat(x.DisplayName ?? string.Empty, "(", x.EmailAddress ?? string.Empty, ")");
                        }).OrderBy(x => x).ToList();

                        excelDataItem.DRSPAdditionalAdminsOnAllAzureADJoinedDevices = string.Join(", ", additionalAdminsOnAllAzureAdDevices);
                    }

                    var esrData = reportItem.EmsComplianceReportAdditionalData?.EnterpriseStateRoaming;
                    if (esrData != null)
                    {
                        // Selective sync lists each selected user as "DisplayName(UPN)", sorted
                        // and comma-joined, and an empty selection gives an empty string. Any
                        // other setting shows its enum name. The else branch reads the same object
                        // through the full property path instead of esrData.
                        if (esrData.SyncSetting == EnterpriseStateRoamingSyncSettingEnum.Selective)
                        {
                            var selectedUsers = new List<string>();
                            if (esrData.SyncSelectedUsers != null && esrData.SyncSelectedUsers.Count > 0)
                            {
                                selectedUsers.AddRange(esrData.SyncSelectedUsers.Select(x =>
                                {
                                    return string.Concat(x.DisplayName ?? string.Empty, "(", x.UserPrincipalName ?? string.Empty, ")");
                                }));
                            }
                            excelDataItem.ESRUsersMaySyncSettingsAndAppDataAcrossDevices = string.Join(", ", selectedUsers.OrderBy(x => x).ToArray());
                        }
                        else
                        {
                            excelDataItem.ESRUsersMaySyncSettingsAndAppDataAcrossDevices = reportItem.EmsComplianceReportAdditionalData.EnterpriseStateRoaming.SyncSetting.ToString();
                        }
                    }

                    var iamsData = reportItem.EmsComplianceReportAdditionalData?.IntuneAndroidManagedStoreSettings;
                    if (iamsData != null)
                    {
                        // The status text is kept in both branches. When the Play store is not set
                        // up, the account, organization and date columns show "Not Available"
                        // instead of blanks.
                        if (iamsData.Status == IntuneAndroidManagedStoreSettingsStatusEnum.NotSetUp)
                        {
                            excelDataItem.AndroidEnrollmentManagedGooglePlayStatus = iamsData.StatusTextAzure;
                            excelDataItem.AndroidEnrollmentManagedGooglePlayGoogleAccount = "Not Available";
                            excelDataItem.AndroidEnrollmentManagedGooglePlayOrganization = "Not Available";
                            excelDataItem.AndroidEnrollmentManagedGooglePlayRegistrationDate = "Not Available";
                        }
                        else
                        {
                            excelDataItem.AndroidEnrollmentManagedGooglePlayStatus = iamsData.StatusTextAzure;
                            excelDataItem.AndroidEnrollmentManagedGooglePlayGoogleAccount = iamsData.GoogleAccount;
                            excelDataItem.AndroidEnrollmentManagedGooglePlayOrganization = iamsData.Organization;
                            // Dates use the "G" format of the current culture, so the text depends
                            // on the server's culture. A missing date gives an empty string.
                            excelDataItem.AndroidEnrollmentManagedGooglePlayRegistrationDate = iamsData.RegistrationDate != null ? iamsData.RegistrationDate.Value.ToString("G") : string.Empty;
                        }
                    }

                    var iampcData = reportItem.EmsComplianceReportAdditionalData?.IntuneApplePushNotificationCertificate;
                    if (iampcData != null)
                    {
                        // When no certificate is set up, fixed placeholder text is used and the
                        // compliance status is forced to NotSetup. Otherwise the status enum name,
                        // the Apple ID, the dates and the compliance status computed upstream are
                        // copied.
                        if (iampcData.Status == IntuneApplePushNotificationCertificateStatusEnum.NotSetUp)
                        {
                            excelDataItem.AppleEnrollmentMDMPushCertificateStatus = "Not set up";
                            excelDataItem.AppleEnrollmentMDMPushCertificateAppleID = "Not set up";
                            excelDataItem.AppleEnrollmentMDMPushCertificateExpirationDate = "Not Available";
                            excelDataItem.AppleEnrollmentMDMPushCertificateLastUpdatedDate = "Not Available";
                            excelDataItem.AppleEnrollmentMDMPushCertificateEmsComplianceStatus = SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.NotSetup;
                        }
                        else
                        {
                            excelDataItem.AppleEnrollmentMDMPushCertificateStatus = iampcData.Status.ToString();
                            excelDataItem.AppleEnrollmentMDMPushCertificateAppleID = iampcData.AppleId;
                            // Expiration and last-updated dates follow the same rule as the other
                            // dates: "G" format when present, empty otherwise.
                            excelDataItem.AppleEnrollmentMDMPushCertificateExpirationDate = iampcData.ExpirationDate != null ? iampcData.ExpirationDate.Value.ToString("G") : string.Empty;
                            excelDataItem.AppleEnrollmentMDMPushCertificateLastUpdatedDate = iampcData.LastUpdated != null ? iampcData.LastUpdated.Value.ToString("G") : string.Empty;
                            excelDataItem.AppleEnrollmentMDMPushCertificateEmsComplianceStatus = iampcData.SecurityComplianceStatus;
                        }
                    }

                    var sprpData = reportItem.EmsComplianceReportAdditionalData?.PasswordResetPolicies;
                    if (sprpData != null)
                    {
                        // Self-service password reset scoped to selected groups lists each group
                        // as "DisplayName(UPN)", sorted and comma-joined. Other states show the
                        // enum member name.
                        if (sprpData.EnabledStatus == PasswordResetPoliciesEnabledStatus.Selected)
                        {
                            var selectedGroup = new List<string>();
                            if (sprpData.EnabledGroups != null && sprpData.EnabledGroups.Count > 0)
                            {
                                selectedGroup.AddRange(sprpData.EnabledGroups.Select(x =>
                                {
                                    return string.Concat(x.DisplayName ?? string.Empty, "(", x.UserPrincipalName ?? string.Empty, ")");
                                }));
                            }
                            excelDataItem.SelfServicePasswordResetEnabled = string.Join(", ", selectedGroup.OrderBy(x => x).ToArray());
                        }
                        else
                        {
                            excelDataItem.SelfServicePasswordResetEnabled = sprpData.EnabledStatus.ToString();
                        }
                    }

                    var usData = reportItem.EmsComplianceReportAdditionalData?.UserSettings;
                    if (usData != null)
                    {
                        excelDataItem.UsersCanRegisterApplications = usData.UsersCanRegisterApps ? "Yes" : "No";
                        excelDataItem.RestrictAccessToAzureADAdministrationPortal = usData.RestrictNonAdminUsers ? "Yes" : "No";

                        // In the Selected case with no group, the LinkedIn column is left unset
                        // rather than given the enum name.
                        if (usData.EnableLinkedInAppFamily == UserSettingsEnableLinkedInAppFamilyEnum.Selected)
                        {
                            if (usData.LinkedInSelectedGroup != null)
                            {
                                excelDataItem.LinkedInAccountConnections = string.Concat(usData.LinkedInSelectedGroup.DisplayName ?? string.Empty, "(", usData.LinkedInSelectedGroup.UserPrincipalName ?? string.Empty, ")");
                            }
                        }
                        else
                        {
                            excelDataItem.LinkedInAccountConnections = usData.EnableLinkedInAppFamily.ToString();
                        }

                        // The guest invite flags and the one-time passcode flag are plain Yes/No
                        // copies.
                        excelDataItem.GuestInviteAdminsAndUsersInTheGuestInviterRoleCanInvite = usData.B2BPropertiesAdminsAndUsersCanInvite ? "Yes" : "No";
                        excelDataItem.GuestInviteMembersCanInvite = usData.B2BPropertiesMembersCanInvite ? "Yes" : "No";
                        excelDataItem.GuestInviteGuestsCanInvite = usData.B2BPropertiesGuestsCanInvite ? "Yes" : "No";
                        excelDataItem.GuestInviteEnableEmailOneTimePasscodeForGuests = usData.B2BPolicyOtpEnabled ? "Yes" : "No";
                        // The text for collaboration restrictions comes from one helper that
                        // combines the allow-list flag, whether the list has entries, and the
                        // targeted domains.
                        excelDataItem.CollaborationRestrictions = GetB2BPolicyCollaborationRestrictions(usData.B2BPolicyIsAllowList, usData.B2BPolicyHasListEntries, usData.B2BPolicyTargetedDomains);
                    }

                    var apData = reportItem.EmsComplianceReportAdditionalData?.AuthorizationPolicy;
                    if (apData != null)
                    {
                        // The guest role goes through its own formatting helper. User consent uses
                        // the descriptive text returned by GetDescription.
                        excelDataItem.GuestUserAccessRestrictions = GetAuthorizationPolicyGuestUserRoleString(apData.GuestUserRole);
                        excelDataItem.GuestInviteEnableGuestSelfServiceSignUp = apData.EnableGuestSelfServiceSignUp ? "Yes" : "No";
                        excelDataItem.UserConsentSettings = apData.UserConsent.GetDescription();
                    }

                    var ltbdData = reportItem.EmsComplianceReportAdditionalData?.LoginTenantBrandingsDefault;
                    if (ltbdData != null)
                    {
                        // There are three outcomes. If the branding object is missing, the columns
                        // stay unset. If it exists without settings, they show "Not Available".
                        // Otherwise they show Yes/No. The dark-theme logo counts as present when
                        // its value is non-empty.
                        if (ltbdData.IsSettingsExist)
                        {
                            excelDataItem.SquareLogoImageDarkThemeExist = !string.IsNullOrEmpty(ltbdData.SquareLogoImageDarkTheme) ? "Yes" : "No";
                            excelDataItem.ShowOptionToRemainSignedIn = ltbdData.ShowOptionToRemainSignedIn ? "Yes" : "No";
                        }
                        else
                        {
                            excelDataItem.SquareLogoImageDarkThemeExist = "Not Available";
                            excelDataItem.ShowOptionToRemainSignedIn = "Not Available";
                        }
                    }

                    var mtmData = reportItem.EmsComplianceReportAdditionalData?.MfaExpandedTenantModel;
                    if (mtmData != null)
                    {
                        // The MFA phone settings follow the same three-way rule. PIN attempts are
                        // printed with ToString, and a null caller ID becomes an empty string.
                        if (mtmData.IsSettingsExist)
                        {
                            excelDataItem.PhoneCallSettingsMfaCallerIdNumber = mtmData.CallerId ?? string.Empty;
                            excelDataItem.PhoneCallSettingsOperatorRequiredToTransferExtensions = mtmData.SayExtensionDigits ? "Yes" : "No";
                            excelDataItem.PhoneCallSettingsNumberOfPinAttemptsAllowedPerCall = mtmData.PinAttempts.ToString();
                        }
                        else
                        {
                            excelDataItem.PhoneCallSettingsMfaCallerIdNumber = "Not Available";
                            excelDataItem.PhoneCallSettingsOperatorRequiredToTransferExtensions = "Not Available";
                            excelDataItem.PhoneCallSettingsNumberOfPinAttemptsAllowedPerCall = "Not Available";
                        }
                    }

                    var sdData = reportItem.EmsComplianceReportAdditionalData?.SecurityDefaultsPolicy;
                    if (sdData != null)
                    {
                        // If loading the security defaults policy reported errors, the column
                        // shows "Not Available" instead of a possibly wrong Yes/No.
                        if (!sdData.HasErrors)
                        {
                            excelDataItem.SecurityDefaultsEnabled = sdData.IsEnabled ? "Yes" : "No";
                        }
                        else
                        {
                            excelDataItem.SecurityDefaultsEnabled = "Not Available";
                        }
                    }

                    // The value is a nullable bool. Null leaves the column unset, so "unknown"
                    // stays different from "No".
                    if (reportItem.EmsComplianceReportAdditionalData?.O365ModernAuthenticationEnabled != null)
                    {
                        excelDataItem.O365ModernAuthenticationEnabled = reportItem.EmsComplianceReportAdditionalData.O365ModernAuthenticationEnabled.Value ? "Yes" : "No";
                    }

                    excelDataItem.DiagnosticSettingsMonitoringEnabled = reportItem.AzureSecuritySettings.DiagnosticSettingsMonitoringEnabled ? "Yes" : "No";
                    // While monitoring is on, the workspace name starts as the stored workspace
                    // ID. It is replaced by the resolved WorkspaceName when diagnostic data
                    // exists, so the ID only shows as a fallback. Status and status info are
                    // filled only from that data. When monitoring is off, only the Yes/No column
                    // is set.
                    if (reportItem.AzureSecuritySettings.DiagnosticSettingsMonitoringEnabled)
                    {
                        excelDataItem.DiagnosticSettingsWorkspaceName = reportItem.AzureSecuritySettings.DiagnosticSettingsWorkspaceId ?? string.Empty;
                        excelDataItem.DiagnosticSettingsMonitorSettingWithName = reportItem.AzureSecuritySettings.DiagnosticSettingsMonitorSettingWithName ?? string.Empty;

                        var dsData = reportItem.EmsComplianceReportAdditionalData?.DiagnosticSettingsData;
                        if (dsData != null)
                        {
                            excelDataItem.DiagnosticSettingsWorkspaceName = dsData.WorkspaceName ?? string.Empty;
                            excelDataItem.DiagnosticSettingsStatus = dsData.MeetRequirements ? "Configured" : "Misconfigured";
                            excelDataItem.DiagnosticSettingsStatusInfo = dsData.StatusInfoMessage ?? string.Empty;
                        }
                    }

                    var mdiData = reportItem.EmsComplianceReportAdditionalData?.MdmApplicationMicrosoftIntune;
                    if (mdiData != null)
                    {
                        // Both the raw scope values and the text built from the scope plus its
                        // groups are kept for MDM and for MAM.
                        excelDataItem.MDMApplicationMicrosoftIntuneMdmUserScopeNotFormatted = mdiData.MdmUserScope;
                        excelDataItem.MDMApplicationMicrosoftIntuneMdmUserScope = FormatMDMApplicationUserScope(mdiData.MdmUserScope, mdiData.MdmGroups);
                        excelDataItem.MDMApplicationMicrosoftIntuneMamUserScopeNotFormatted = mdiData.MamUserScope;
                        excelDataItem.MDMApplicationMicrosoftIntuneMamUserScope = FormatMDMApplicationUserScope(mdiData.MamUserScope, mdiData.MamGroups);
                    }

                    var mdssData = reportItem.EmsComplianceReportAdditionalData?.MicrosoftDefenderSecureScore;
                    if (mdssData != null)
                    {
                        // "F2" with the invariant culture always gives two decimals with a period,
                        // so 45.678 becomes "45.68" whatever the server culture. The "G" dates
                        // above do follow the server culture.
                        excelDataItem.MicrosoftDefenderSecureScoreAverage = mdssData.ScoreAverage.ToString("F2", global::System.Globalization.CultureInfo.InvariantCulture);
                        excelDataItem.MicrosoftDefenderIdentitySecureScoreAverage = mdssData.IdentityScoreAverage.ToString("F2", global::System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // The incident count is the number of items in the unresolved incidents
                    // collection. If that collection is missing, the column is left unset.
                    var mduiData = reportItem.IncidentsReportData?.UnresolvedIncidentsData;
                    if (mduiData != null)
                    {
                        excelDataItem.MicrosoftDefenderUnresolvedIncidentsCount = mduiData.Count.ToString();
                    }

                    // Both the report data and its Recommendations list must be present, but the
                    // value printed is the separate UnresolvedRecommendationsCount property.
                    if (reportItem.SecurityRecommendationsReportData != null && reportItem.SecurityRecommendationsReportData.Recommendations != null)
                    {
                        excelDataItem.UnresolvedSecurityRecommendationsCount = reportItem.SecurityRecommendationsReportData.UnresolvedRecommendationsCount.ToString();
                    }


                    var otbdData = reportItem.EmsComplianceReportAdditionalData?.OrganizationBrandingDefault;
                    if (otbdData != null)
                    {
                        // Each image counts as present when its relative URL is non-empty. Text
                        // settings that are null become empty strings. When the branding exists
                        // without settings, all six columns show "Not Available".
                        if (otbdData.IsSettingsExist)
                        {
                            excelDataItem.SignInPageBackgroundImageExist = !string.IsNullOrEmpty(otbdData.BackgroundImageRelativeUrl) ? "Yes" : "No";
                            excelDataItem.BannerLogoExist = !string.IsNullOrEmpty(otbdData.BannerLogoRelativeUrl) ? "Yes" : "No";
                            excelDataItem.UsernameHint = otbdData.UsernameHintText ?? string.Empty;
                            excelDataItem.SignInPageText = otbdData.SignInPageText ?? string.Empty;
                            excelDataItem.SignInPageBackgroundColor = otbdData.BackgroundColor ?? string.Empty;
                            excelDataItem.SquareLogoImageExist = !string.IsNullOrEmpty(otbdData.SquareLogoRelativeUrl) ? "Yes" : "No";
                        }
                        else
                        {
                            excelDataItem.SignInPageBackgroundImageExist = "Not Available";
                            excelDataItem.BannerLogoExist = "Not Available";
                            excelDataItem.UsernameHint = "Not Available";
                            excelDataItem.SignInPageText = "Not Available";
                            excelDataItem.SignInPageBackgroundColor = "Not Available";
                            excelDataItem.SquareLogoImageExist = "Not Available";
                        }
                    }

                    // These columns depend on ConnectWiseCompanyId, which is set only from the
                    // package owner near the top. This block must therefore stay after that
                    // assignment. Each helper gets the organization's security settings and its
                    // service level, and the service level may be null.
                    if (!string.IsNullOrWhiteSpace(excelDataItem.ConnectWiseCompanyId))
                    {
                        excelDataItem.ConnectWiseAutoTicketCreationForIncidentsDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForIncidentsDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForRiskyUsersDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForRiskyUsersDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForRiskySignInsDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForRiskySignInsDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseTicketContactEmailAddress = reportItem.AzureSecuritySettings.ConnectWiseTicketContactEmailAddress ?? string.Empty;
                        excelDataItem.ConnectWiseSyncContactsDisabled = ConnectWiseSettingsHelper.IsConnectWiseSyncContactsDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                        excelDataItem.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled = ConnectWiseSettingsHelper.IsConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled(reportItem.AzureSecuritySettings, reportItem.OrganizationServiceLevel) ? "Yes" : "No";
                    }

                    // The four hide flags are copied as Yes/No regardless of the ConnectWise
                    // state.
                    excelDataItem.HideIncidentsFromAdminReportDisabled = reportItem.AzureSecuritySettings.EmsSettingsHideIncidentsFromAdminReportDisabled ? "Yes" : "No";
                    excelDataItem.HideHighSecurityRecommendationsFromAdminReportDisabled = reportItem.AzureSecuritySettings.EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled ? "Yes" : "No";
                    excelDataItem.HideMediumSecurityRecommendationsFromAdminReportDisabled = reportItem.AzureSecuritySettings.EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled ? "Yes" : "No";
                    excelDataItem.HideLowSecurityRecommendationsFromAdminReportDisabled = reportItem.AzureSecuritySettings.EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled ? "Yes" : "No";

                    if (reportItem.EmsComplianceReportAdditionalData?.AzureADLicense != null)
                    {
                        // The license enum is shown through its description text, and only when a
                        // value is present.
                        excelDataItem.AzureADLicense = reportItem.EmsComplianceReportAdditionalData.AzureADLicense.Value.GetDescription();
                    }

                    // The Safe Links lists are filled only while Safe Links is on. The domains
                    // list is assigned as it is, unsorted. The do-not-rewrite entries are reduced
                    // to their Url and sorted. A null collection becomes an empty list, so these
                    // columns are never null.
                    excelDataItem.SafeLinksEnabled = reportItem.Microsoft365SecuritySettings.SafeLinksEnabled ? "Yes" : "No";
                    if (reportItem.Microsoft365SecuritySettings.SafeLinksEnabled)
                    {
                        excelDataItem.SafeLinksDomains = reportItem.Microsoft365SecuritySettings.SafeLinksDomains ?? new List<string>();
                        excelDataItem.SafeLinksDoNotRewriteUrls = reportItem.Microsoft365SecuritySettings.SafeLinksDoNotRewriteUrls?.Select(x => x.Url).OrderBy(x => x).ToList() ?? new List<string>();
                    }
                    else
                    {
                        excelDataItem.SafeLinksDomains = new List<string>();
                        excelDataItem.SafeLinksDoNotRewriteUrls = new List<string>();
                    }

                    var slData = reportItem.EmsComplianceReportAdditionalData?.SafeLinksData;
                    if (slData != null)
                    {
                        // The Safe Links status depends only on whether its data exists, not on
                        // the enabled flag. Spam filtering below needs both.
                        excelDataItem.SafeLinksStatus = slData.IsConfigured ? "Configured" : "Misconfigured";
                    }

                    // The spam filtering status is written only when filtering is enabled and its
                    // data is present. Otherwise the column is left unset.
                    excelDataItem.SpamFilteringEnabled = reportItem.Microsoft365SecuritySettings.SpamFilteringEnabled ? "Yes" : "No";
                    if (reportItem.Microsoft365SecuritySettings.SpamFilteringEnabled)
                    {
                        var sfData = reportItem.EmsComplianceReportAdditionalData?.SpamFilteringData;
                        if (sfData != null)
                        {
                            excelDataItem.SpamFilteringStatus = sfData.IsConfigured ? "Configured" : "Misconfigured";
                        }
                    }

                    if (reportItem.EmsComplianceReportAdditionalData?.SystemPreferredMfaPolicy != null)
                    {
                        excelDataItem.SystemPreferredMfaPolicyState = reportItem.EmsComplianceReportAdditionalData.SystemPreferredMfaPolicy.State.GetDescription();
                        // An include-all-users policy is shown as the
                        // SystemPreferredMfaPolicyAllUsersGroupName constant instead of a
                        // formatted list of targets. Exclusions are always formatted from their
                        // target list.
                        excelDataItem.SystemPreferredMfaPolicyIncludeTarget = reportItem.EmsComplianceReportAdditionalData.SystemPreferredMfaPolicy.IncludeAllUsers ? SystemPreferredMfaPolicyAllUsersGroupName : FormatSystemPreferredMfaPolicyTargets(reportItem.EmsComplianceReportAdditionalData.SystemPreferredMfaPolicy.IncludeTargets);
                        excelDataItem.SystemPreferredMfaPolicyExcludeTarget = FormatSystemPreferredMfaPolicyTargets(reportItem.EmsComplianceReportAdditionalData.SystemPreferredMfaPolicy.ExcludeTargets);
                    }

                    // Each identity protection column is computed from two flags: the low-risk
                    // remediation and the medium/high-risk block. The sign-in column below follows
                    // the same pattern with MFA and block.
                    excelDataItem.RiskyUserPoliciesConfigured = CalculateIdentityProtectionPoliciesConfigured(new bool[]
                    {
                        EmsSettingsHelper.IdentityProtectionLowRiskyUserRequirePwChangeEnabled(reportItem.AzureSecuritySettings),
                        EmsSettingsHelper.IdentityProtectionMedHighRiskyUserBlockEnabled(reportItem.AzureSecuritySettings)
                    });

                    excelDataItem.RiskySignInPoliciesConfigured = CalculateIdentityProtectionPoliciesConfigured(new bool[]
                    {
                        EmsSettingsHelper.IdentityProtectionLowRiskySignInRequireMfaEnabled(reportItem.AzureSecuritySettings),
                        EmsSettingsHelper.IdentityProtectionMedHighRiskySignInBlockEnabled(reportItem.AzureSecuritySettings)
                    });

                    var mmpData = reportItem.EmsComplianceReportAdditionalData?.MicrosoftManagedPoliciesState;
                    if (mmpData != null)
                    {
                        // Each Microsoft-managed policy is handled on its own. A null state leaves
                        // both its raw and described columns unset, and the others are still
                        // filled.
                        if (mmpData.BlockLegacyAuthenticationPolicyState != null)
                        {
                            excelDataItem.MicrosoftManagedBlockLegacyAuthenticationPolicyStateNotFormatted = mmpData.BlockLegacyAuthenticationPolicyState;
                            excelDataItem.MicrosoftManagedBlockLegacyAuthenticationPolicyState = mmpData.BlockLegacyAuthenticationPolicyState.GetDescription();
                        }

                        if (mmpData.BlockDeviceCodeFlowPolicyState != null)
                        {
                            excelDataItem.MicrosoftManagedBlockDeviceCodeFlowPolicyStateNotFormatted = mmpData.BlockDeviceCodeFlowPolicyState;
                            excelDataItem.MicrosoftManagedBlockDeviceCodeFlowPolicyState = mmpData.BlockDeviceCodeFlowPolicyState.GetDescription();
                        }

                        if (mmpData.MfaForAdminsAccessingMicrosoftAdminPortalsPolicyState != null)
                        {
                            excelDataItem.MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyStateNotFormatted = mmpData.MfaForAdminsAccessingMicrosoftAdminPortalsPolicyState;
                            excelDataItem.MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyState = mmpData.MfaForAdminsAccessingMicrosoftAdminPortalsPolicyState.GetDescription();
                        }

                        if (mmpData.MfaForPerUserMultifactorAuthenticationUsersPolicyState != null)
                        {
                            excelDataItem.MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyStateNotFormatted = mmpData.MfaForPerUserMultifactorAuthenticationUsersPolicyState;
                            excelDataItem.MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyState = mmpData.MfaForPerUserMultifactorAuthenticationUsersPolicyState.GetDescription();
                        }

                        if (mmpData.MfaAndReauthenticationForRiskySignInsPolicyState != null)
                        {
                            excelDataItem.MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyStateNotFormatted = mmpData.MfaAndReauthenticationForRiskySignInsPolicyState;
                            excelDataItem.MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyState = mmpData.MfaAndReauthenticationForRiskySignInsPolicyState.GetDescription();
                        }
                    }

                    // These three flags come from extension methods that take the organization
                    // settings together with the global compliance policy settings, not from a
                    // single stored value.
                    excelDataItem.EnforceMfaForEntraIdFreeUsersEnabled = reportItem.AzureSecuritySettings.IsEnforceMfaForEntraIdFreeUsersEnabled(reportItem.SecurityCompliancePolicySettings) ? "Yes" : "No";
                    excelDataItem.IncludeEntraIdFreeUsersInMfaConditionalAccessEnabled = reportItem.AzureSecuritySettings.IsIncludeEntraIdFreeUsersInMfaConditionalAccessEnabled(reportItem.SecurityCompliancePolicySettings) ? "Yes" : "No";
                    excelDataItem.EnforceMfaForEntraIdGuestUsersEnabled = reportItem.AzureSecuritySettings.IsEnforceMfaForEntraIdGuestUsersEnabled(reportItem.SecurityCompliancePolicySettings) ? "Yes" : "No";

                    var ealcData = reportItem.EmsComplianceReportAdditionalData?.ExchangeOnlineAdminAuditLogConfig;
                    if (ealcData != null)
                    {
                        excelDataItem.UnifiedAuditLogEnabled = ealcData.UnifiedAuditLogIngestionEnabled ? "Yes" : "No";
                        // The retention text comes from a formatting helper. The two match flags
                        // below compare the live values against the effective baseline.
                        excelDataItem.AdminAuditLogRetentionLimit = FormatAdminAuditLogRetentionLimit(ealcData.AdminAuditLogAgeLimit);
                        // With the override on, a baseline model is built in which each
                        // organization value falls back to the global one through ??. An
                        // organization minimum of null with a global minimum of 90 gives 90.
                        // Without the override, the global settings object is used directly.
                        var baselinePolicySettings = reportItem.AzureSecuritySettings.BaseLineOverrideGlobalPolicy ? new SecurityCompliancePolicySettingsModel {
                            BaselineUnifiedAuditLogEnabled = reportItem.AzureSecuritySettings.BaselineUnifiedAuditLogEnabled ?? reportItem.SecurityCompliancePolicySettings.BaselineUnifiedAuditLogEnabled,
                            BaselineUnifiedAuditLogMinimumDays = reportItem.AzureSecuritySettings.BaselineUnifiedAuditLogMinimumDays ?? reportItem.SecurityCompliancePolicySettings.BaselineUnifiedAuditLogMinimumDays
                        } : reportItem.SecurityCompliancePolicySettings;
                        // A missing age limit counts as 0 days, so it only matches a minimum of 0
                        // or below. A limit of 180 days against a minimum of 90 matches, because
                        // the test is >=.
                        var currentLimit = ealcData.AdminAuditLogAgeLimit != null ? ealcData.AdminAuditLogAgeLimit.Value.Days : 0;
                        excelDataItem.UnifiedAuditLogEnabledMatchBaselinePolicy = ealcData.UnifiedAuditLogIngestionEnabled == baselinePolicySettings.BaselineUnifiedAuditLogEnabled;
                        excelDataItem.AdminAuditLogRetentionLimitMatchBaselinePolicy = currentLimit >= baselinePolicySettings.BaselineUnifiedAuditLogMinimumDays;
                    }

                    var iavtsData = reportItem.EmsComplianceReportAdditionalData?.IntuneAppleVppTokensState;
                    if (iavtsData != null)
                    {
                        // Token count and the all-active flag are copied. Expiration and
                        // last-updated dates use "G" format when present and are empty otherwise.
                        excelDataItem.IntuneAppleVppTokensStateTotalTokens = iavtsData.TotalTokens.ToString();
                        excelDataItem.IntuneAppleVppTokensStateAllActive = iavtsData.AllActive ? "Yes" : "No";
                        excelDataItem.IntuneAppleVppTokensStateEarliestExpiration = iavtsData.EarliestExpiration != null ? iavtsData.EarliestExpiration.Value.ToString("G") : string.Empty;
                        excelDataItem.IntuneAppleVppTokensStateLastUpdated = iavtsData.LastUpdated != null ? iavtsData.LastUpdated.Value.ToString("G") : string.Empty;
                    }

                    // The Autopilot profile count is nullable. Null leaves the column unset
                    // instead of showing 0.
                    var iapcData = reportItem.EmsComplianceReportAdditionalData?.WindowsAutopilotProfilesCount;
                    if (iapcData != null)
                    {
                        excelDataItem.WindowsAutopilotProfilesCount = iapcData.Value.ToString();
                    }

                    var iawapdtData = reportItem.EmsComplianceReportAdditionalData?.WindowsAutopilotProfilesDefaultTemplate;
                    // A missing default template is shown as "Not Configured". Most other optional
                    // sections leave their columns unset instead.
                    if (iawapdtData != null)
                    {
                        excelDataItem.WindowsAutopilotProfilesDefaultTemplate = iawapdtData.Name;
                    }
                    else
                    {
                        excelDataItem.WindowsAutopilotProfilesDefaultTemplate = "Not Configured";
                    }

                    excelDataItem.IntuneAutopilotDeploymentStatus = reportItem.IntuneAutopilotDeploymentStatus;
                    // The UTC expiration is converted to server local time and printed with the
                    // default ToString. A missing setting or date gives null, not an empty string.
                    excelDataItem.IntuneAutopilotUserlessKeyExpiration = reportItem.UserlessLongExpKeySetting?.UserlessExpirationUtc?.ToLocalTime().ToString();

                    if (reportItem.EmsComplianceReportAdditionalData?.O365DirectSendEnabled != null)
                    {
                        // Direct Send follows the nullable Yes/No pattern: null leaves the column
                        // unset.
                        excelDataItem.O365DirectSendEnabled = reportItem.EmsComplianceReportAdditionalData.O365DirectSendEnabled.Value ? "Yes" : "No";
                    }

                    excelDataItem.StandardProtectionEnabled = reportItem.Microsoft365SecuritySettings.StandardProtectionEnabled ? "Yes" : "No";
                    // While standard protection is on, each list is sorted with the default string
                    // comparer, and a null list becomes an empty array. When it is off, all four
                    // are empty arrays, so none of these columns is null.
                    if (reportItem.Microsoft365SecuritySettings.StandardProtectionEnabled)
                    {
                        excelDataItem.StandardProtectionTargetedUsersToProtect = reportItem.Microsoft365SecuritySettings.StandardProtectionTargetedUsersToProtect?.OrderBy(x => x).ToArray() ?? Array.Empty<string>();
                        excelDataItem.StandardProtectionTargetedDomainsToProtect = reportItem.Microsoft365SecuritySettings.StandardProtectionTargetedDomainsToProtect?.OrderBy(x => x).ToArray() ?? Array.Empty<string>();
                        excelDataItem.StandardProtectionExcludedSenders = reportItem.Microsoft365SecuritySettings.StandardProtectionExcludedSenders?.OrderBy(x => x).ToArray() ?? Array.Empty<string>();
                        excelDataItem.StandardProtectionExcludedDomains = reportItem.Microsoft365SecuritySettings.StandardProtectionExcludedDomains?.OrderBy(x => x).ToArray() ?? Array.Empty<string>();
                    }
                    else
                    {
                        excelDataItem.StandardProtectionTargetedUsersToProtect = Array.Empty<string>();
                        excelDataItem.StandardProtectionTargetedDomainsToProtect = Array.Empty<string>();
                        excelDataItem.StandardProtectionExcludedSenders = Array.Empty<string>();
                        excelDataItem.StandardProtectionExcludedDomains = Array.Empty<string>();
                    }

                    var spcsdmData = reportItem.EmsComplianceReportAdditionalData?.StandardProtectionData;
                    if (spcsdmData != null)
                    {
                        // As with Safe Links, this status depends only on the data being present,
                        // not on the enabled flag.
                        excelDataItem.StandardProtectionStatus = spcsdmData.IsConfigured ? "Configured" : "Misconfigured";
                    }

                    // The row is added only after every field is set. An item that threw earlier
                    // never reaches this line.
                    emsComplianceAdditionalReportExcelData.Add(excelDataItem);
                }
                catch (Exception ex)
                {
                    // The message includes the organization ID when it is available. It is empty
                    // when Organization is null.
                    _taskManager.WriteError(ex, $"Error on PrepareEmsComplianceReportExcelData for org id:{reportItem.Organization?.Id}");
                }
            }

            // The result holds only the rows that finished, in input order. The caller sees no
            // sign of skipped items other than the logged errors.
            return emsComplianceAdditionalReportExcelData;
        }
    }
}
