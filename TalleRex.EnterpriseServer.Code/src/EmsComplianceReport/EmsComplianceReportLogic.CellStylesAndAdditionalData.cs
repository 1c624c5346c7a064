/*
 * Builds the cells and the extra data for a compliance spreadsheet report. The cell helpers find
 * one cell by its position among a row's Cell children and set its StyleIndex to a good, neutral
 * or bad background style, chosen from a status value. GetEmsComplianceAdditionalReportData fills
 * an EmsComplianceAdditionalReportData object for one organization. It first builds location lists
 * from the Azure security settings. It then fills the Office 365 fields through the getters below,
 * each of which wraps one controller call. Failures are logged through the task manager instead of
 * being thrown, so a report can still be produced with some fields left null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Common;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        #region Cell Style Population Local Functions
        /// <summary>
        /// A null or Unknown status returns before the cell is looked up, so the cell keeps
        /// whatever style it already had.
        /// </summary>
        private void PopulateCellStyleForAppleEnrollmentMDMPushCertificateExpirationDate(SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum? emsComplianceAppleEnrollmentMDMPushCertificateStatus, Row dataRow, int cellIndex)
        {
            if (!emsComplianceAppleEnrollmentMDMPushCertificateStatus.HasValue
                || emsComplianceAppleEnrollmentMDMPushCertificateStatus.Value == SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Unknown)
            {
                return;
            }

            // ElementAt counts only Cell children of the row, so cellIndex is the position among
            // cells and not a column letter. An index past the last cell throws
            // ArgumentOutOfRangeException.
            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            // ExpiringSoon gives the neutral background, Expired gives the bad background, and any
            // other status falls to the good background.
            cell.StyleIndex = emsComplianceAppleEnrollmentMDMPushCertificateStatus switch
            {
                SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Unknown => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND,
                SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.ExpiringSoon => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_NEUTRAL_STATUS_BACKGROUND,
                SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Expired => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND,
                _ => OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND,
            };
        }

        /// <summary>
        /// reverseStyle is for questions where "Yes" is the bad answer. For example, "yes" with
        /// reverseStyle true gives the bad background, and "No" with it false also gives the bad
        /// background.
        /// </summary>
        private void PopulateCellStyleForYesNoField(string cellValue, Row dataRow, int cellIndex, bool reverseStyle = false)
        {
            // Empty or whitespace values return before the cell is looked up, so blank answers
            // keep their current style.
            if (string.IsNullOrWhiteSpace(cellValue))
            {
                return;
            }

            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            // The match ignores case. Any value other than Yes or No, such as "N/A", finds the
            // cell but leaves its style unchanged.
            if (string.Equals(cellValue, "Yes", StringComparison.InvariantCultureIgnoreCase))
            {
                cell.StyleIndex = reverseStyle
                    ? OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND
                    : OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND;
            }
            else if (string.Equals(cellValue, "No", StringComparison.InvariantCultureIgnoreCase))
            {
                cell.StyleIndex = reverseStyle
                    ? OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND
                    : OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND;
            }
        }

        /// <summary>
        /// Scope is styled so that wider coverage is better: All is good, Some is neutral, and any
        /// other value (such as None) is bad. A null scope leaves the cell untouched.
        /// </summary>
        private void PopulateCellStyleForMDMApplicationMicrosoftIntuneMdmUserScope(MdmApplicationUserScope? scope, Row dataRow, int cellIndex)
        {
            if (!scope.HasValue)
            {
                return;
            }

            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            if (scope.Value == MdmApplicationUserScope.All)
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND;
            }

            else if (scope.Value == MdmApplicationUserScope.Some)
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_NEUTRAL_STATUS_BACKGROUND;
            }

            else
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND;
            }
        }

        /// <summary>
        /// The scale is inverted compared with the MDM helper above: All is bad, Some stays
        /// neutral, and any other value is good.
        /// </summary>
        private void PopulateCellStyleForMDMApplicationMicrosoftIntuneMamUserScope(MdmApplicationUserScope? scope, Row dataRow, int cellIndex)
        {
            if (!scope.HasValue)
            {
                return;
            }

            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            if (scope.Value == MdmApplicationUserScope.All)
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND;
            }

            else if (scope.Value == MdmApplicationUserScope.Some)
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_NEUTRAL_STATUS_BACKGROUND;
            }

            else
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND;
            }
        }

        /// <summary>
        /// A style is always set here, with no early return. Any count above zero is bad, while
        /// zero (or a negative count) is good.
        /// </summary>
        private void PopulateCellStyleForNumberOfExcludedUsersFromMFAMonitoring(int numberOfExcludedUsers, Row dataRow, int cellIndex)
        {
            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            cell.StyleIndex = numberOfExcludedUsers > 0
                    ? OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND
                    : OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND;
        }

        /// <summary>
        /// Only the text "Misconfigured" (matched without regard to case) changes the style, to the
        /// bad background. Any other non-empty status finds the cell but keeps its style.
        /// </summary>
        private void PopulateCellStyleForSafeLinksStatus(string safeLinksStatus, Row dataRow, int cellIndex)
        {
            if (string.IsNullOrWhiteSpace(safeLinksStatus))
            {
                return;
            }

            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            if (string.Equals(safeLinksStatus, "Misconfigured", StringComparison.InvariantCultureIgnoreCase))
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND;
            }
        }

        /// <summary>
        /// The rows are searched once per index, so each index must be a valid Cell position in
        /// dataRow. A bad index throws before any later columns are set, but the columns already
        /// changed stay changed.
        /// </summary>
        private static void PopulateCellTypeForColumns(OpenXmlElement dataRow, IEnumerable<int> cellIndexes, CellValues cellType)
        {
            foreach (var index in cellIndexes)
            {
                var cell = dataRow.Elements<Cell>().ElementAt(index);
                cell.DataType = cellType;
            }
        }

        /// <summary>
        /// Only the exact text "2/2" is good. Any other non-empty text, for example "1/2" or "0/2",
        /// gets the bad background.
        /// </summary>
        private static void PopulateCellStyleForIdentityProtectionRiskyPolicies(string policiesStatus, OpenXmlElement dataRow, int cellIndex)
        {
            if (string.IsNullOrWhiteSpace(policiesStatus))
            {
                return;
            }

            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            cell.StyleIndex = string.Equals(policiesStatus, "2/2", StringComparison.InvariantCultureIgnoreCase)
                ? OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND
                : OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND;
        }


        /// <summary>
        /// On gives the bad background and every other state gives the good background. A null
        /// state returns without touching the cell.
        /// </summary>
        private static void PopulateCellStyleForMicrosoftManagedPolicyState(EmsComplianceConditionaAccessPolicyState? policyState, OpenXmlElement dataRow, int cellIndex)
        {
            if (!policyState.HasValue)
            {
                return;
            }

            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            cell.StyleIndex = policyState.Value == EmsComplianceConditionaAccessPolicyState.On
                ? OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND
                : OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_GOOD_STATUS_BACKGROUND;
        }

        /// <summary>
        /// Only false changes the cell, to the bad background. True leaves the existing style in
        /// place.
        /// </summary>
        private static void PopulateCellStyleForUnifiedAuditLog(bool value, Row dataRow, int cellIndex)
        {
            var cell = dataRow.Elements<Cell>().ElementAt(cellIndex);

            if (!value)
            {
                cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_BAD_STATUS_BACKGROUND;
            }
        }
        #endregion

        /// <summary>
        /// Always returns a non-null object. Fields whose lookup failed or was skipped keep their
        /// default values, so callers must allow for null fields.
        /// </summary>
        private EmsComplianceAdditionalReportData GetEmsComplianceAdditionalReportData(UserInfo packageOwner, int packageId, int orgId
            , OrganizationAzureSecuritySettings azureSecuritySettings, bool isAzureSubscriptionExists
            , EsOrganizationMicrosoft365SecuritySettingsModel microsoft365SecuritySettings, bool isExchangeOnlineExists)
        {
            // The start and end messages bracket the work for each organization. The finally block
            // writes the end message even when an error is logged.
            _taskManager.Write($"Start GetEmsComplianceAdditionalReportData for org id:{orgId}, packageId: {packageId}");
            var additionalData = new EmsComplianceAdditionalReportData();
            try
            {
                additionalData.PackageOwner = packageOwner;
                // Only the general location list passes the "none" flag. The two policy-specific
                // lists below pass false, so they can only yield "All Locations" or selected
                // locations.
                additionalData.Locations = PrepareLocationsForReportData(orgId, azureSecuritySettings.EmsSettingsAllLocations, azureSecuritySettings.EmsSettingsSelectedLocations, azureSecuritySettings.EmsSettingsLocationsNone);
                additionalData.EnforceMfaWithConditionalAccessRuleLocations = PrepareLocationsForReportData(orgId, azureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations, azureSecuritySettings.EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations, false);
                additionalData.BlockLegacyAuthenticationLocations = PrepareLocationsForReportData(orgId, azureSecuritySettings.EmsSettingsBlockLegacyAuthenticationAllLocations, azureSecuritySettings.EmsSettingsBlockLegacyAuthenticationSelectedLocations, false);
                additionalData.EnforceStrongAuthTypes = PrepareStrongAuthTypesForReportData(orgId, azureSecuritySettings);


                #region Office 365
                // An exception thrown inside this block stops the remaining assignments in it and
                // is logged as a warning. The location fields already set above are kept.
                try
                {
                    // Office 365 data is only fetched when the package has a nonzero
                    // MicrosoftOnlineServices service id and the organization's O365 settings are
                    // set up. Otherwise every field in this block keeps its default.
                    if (_packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices") != 0 && _organizationController.Value.IsO365SettingsSetUp(orgId))
                    {
                        additionalData.DeviceRegistrationServicePolicy = GetDeviceRegistrationServicePolicy(orgId);
                        additionalData.AdditionalAdminsOnAllAzureADJoinedDevices = GetAdditionalAdminsOnAllAzureADJoinedDevices(orgId);
                        additionalData.EnterpriseStateRoaming = GetEnterpriseStateRoaming(orgId);
                        additionalData.IntuneAndroidManagedStoreSettings = GetIntuneAndroidManagedStoreSettings(orgId);
                        additionalData.IntuneApplePushNotificationCertificate = GetIntuneApplePushNotificationCertificate(orgId);
                        additionalData.PasswordResetPolicies = GetPasswordResetPolicies(orgId);
                        additionalData.UserSettings = GetUserSettingsModel(orgId);
                        additionalData.AuthorizationPolicy = GetAuthorizationPolicy(orgId);
                        additionalData.LoginTenantBrandingsDefault = GetLoginTenantBrandingsDefault(orgId);
                        additionalData.MfaExpandedTenantModel = GetMfaExpandedTenantModel(orgId);
                        additionalData.SecurityDefaultsPolicy = GetSecurityDefaultsPolicy(orgId);
                        additionalData.DiagnosticSettingsData = GetDiagnosticSettingsData(orgId, azureSecuritySettings, isAzureSubscriptionExists);
                        additionalData.MdmApplicationMicrosoftIntune = GetMdmApplicationMicrosoftIntune(orgId);
                        additionalData.MicrosoftDefenderSecureScore = GetMicrosoftDefenderSecureScore(orgId);
                        additionalData.OrganizationBrandingDefault = GetOrganizationBrandingDefault(orgId);
                        additionalData.AzureADLicense = GetAzureADLicense(orgId);

                        // These Exchange Online fields are filled only when the caller reports
                        // that Exchange Online exists. When it does not, they stay at their
                        // defaults even though the other Office 365 fields are filled.
                        if (isExchangeOnlineExists)
                        {
                            additionalData.O365ModernAuthenticationEnabled = GetO365ModernAuthenticationEnabled(orgId);
                            additionalData.SafeLinksData = GetSafeLinksData(orgId, microsoft365SecuritySettings);
                            additionalData.SpamFilteringData = GetSpamFilteringData(orgId, microsoft365SecuritySettings);
                            additionalData.ExchangeOnlineAdminAuditLogConfig = GetExchangeOnlineAdminAuditLogConfig(orgId);
                            additionalData.O365DirectSendEnabled = GetO365DirectSendEnabled(orgId);
                            additionalData.StandardProtectionData = GetStandardProtectionData(orgId, microsoft365SecuritySettings);
                        }

                        // These fields are fetched whether or not Exchange Online exists, as long
                        // as the outer Office 365 condition holds.
                        additionalData.SystemPreferredMfaPolicy = GetSystemPreferredMfaPolicy(orgId);
                        additionalData.MicrosoftManagedPoliciesState = GetMicrosoftManagedPoliciesState(orgId);
                        additionalData.IntuneAppleVppTokensState = GetIntuneAppleVppTokensState(orgId);
                        additionalData.WindowsAutopilotProfilesCount = GetWindowsAutopilotProfilesCount(orgId);
                        additionalData.WindowsAutopilotProfilesDefaultTemplate = WindowsAutopilotProfilesDefaultTemplate(orgId);
                        additionalData.NumberOfDevicesConfiguredInIntune = GetNumberOfDevicesConfiguredInIntune(orgId);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning($"Warning: GetEmsComplianceAdditionalReportData - Getting O365Settings. For org id:{orgId}, packageId: {packageId}. Details: {ex}");
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only exceptions raised outside the inner Office 365 try reach here, for example
                // while building the location lists. They are logged as errors, not warnings.
                _taskManager.WriteError(ex, $"Error on GetEmsComplianceAdditionalReportData for org id:{orgId}, packageId: {packageId}");
            }
            finally
            {
                _taskManager.Write($"End GetEmsComplianceAdditionalReportData for org id:{orgId}, packageId: {packageId}");
            }

            // A partly filled object is returned on both success and failure, never an exception.
            return additionalData;
        }

        /// <summary>
        /// Returns pseudo-locations with fixed ids: 0 means "Default", -1 means "All Locations" and
        /// -2 means "None". Real locations come from the controller.
        /// </summary>
        private List<OrganizationLocation> PrepareLocationsForReportData(int orgId, bool? allLocationsSetting, List<int> selectedLocationsSetting, bool noneLocationsSetting)
        {
            var defaultOrgLocation = new OrganizationLocation() { Id = 0, LocationName = "Default" };

            var allLocations = new OrganizationLocation() { Id = -1, LocationName = "All Locations" };

            var noLocations = new OrganizationLocation() { Id = -2, LocationName = "None" };

            try
            {
                // A null all-locations setting counts as true. The "all" setting wins over "none",
                // and "none" wins over the selected list. For example, (null, [5], true) returns
                // only "All Locations".
                if (allLocationsSetting ?? true)
                {
                    // The result is a new single-element list, so callers get their own list on
                    // each call.
                    return [allLocations];
                }

                if (noneLocationsSetting)
                {
                    return [noLocations];
                }

                var orgLocations = new List<OrganizationLocation>();
                // A null selection is treated as empty, giving an empty result. For example,
                // (false, [0, 7], false) yields "Default" followed by location 7, if the lookup
                // finds it.
                foreach (var locationSetting in selectedLocationsSetting ?? [])
                {
                    try
                    {
                        // Id 0 maps to the Default entry without a controller call. Every other id
                        // is looked up one at a time.
                        var orgLocation = locationSetting == 0
                            ? defaultOrgLocation
                            : _organizationController.Value.GetOrganizationLocationFast(locationSetting);
                        // Ids that the lookup returns null for are dropped silently, so the result
                        // can be shorter than the selection.
                        if (orgLocation != null)
                        {
                            orgLocations.Add(orgLocation);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup only skips that one id. The loop continues with the
                        // remaining selections.
                        _taskManager.WriteWarning($"Warning: EmsComplianceAdditionalReportData. Get location by id:{locationSetting}. Details: {ex}");
                    }
                }

                return orgLocations;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetEmsComplianceAdditionalReportData - Getting Locations. For org id:{orgId}. Details: {ex}");
            }

            // Reached only after the outer catch, in which case an empty list is returned instead
            // of a partial one.
            return [];
        }

        /// <summary>
        /// Wraps the helper so that a failure gives an empty list of MFA method types instead of an
        /// exception.
        /// </summary>
        private List<SecurityComplianceMfaMethodType> PrepareStrongAuthTypesForReportData(int orgId, OrganizationAzureSecuritySettings azureSecuritySettings)
        {
            try
            {
                return EmsSettingsHelper.GetEmsSettingsEnforceStrongAuthTypes(azureSecuritySettings);

            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: PrepareStrongAuthTypesForReportData. For org id:{orgId}. Details: {ex}");
            }

            return [];
        }

        #region Microsoft Online Services
        /// <summary>
        /// Like the other getters in this region, this starts from null and returns null when the
        /// controller call throws. The warning names the getter and the organization, so one failed
        /// call does not stop the calls that follow.
        /// </summary>
        private AzureADLicenseEnum? GetAzureADLicense(int orgId)
        {
            AzureADLicenseEnum? azureADLicense = null;

            try
            {
                azureADLicense = _microsoftOnlineServiceController.Value.GetAzureADLicense(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetAzureADLicense for org id:{orgId}. Details: {ex}");
            }

            return azureADLicense;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private DeviceRegistrationServicePolicy GetDeviceRegistrationServicePolicy(int orgId)
        {
            DeviceRegistrationServicePolicy deviceRegistrationServicePolicy = null;

            try
            {
                deviceRegistrationServicePolicy = _microsoftOnlineServiceController.Value.GetADDDeviceRegistrationServicePolicy(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetDeviceRegistrationServicePolicy for org id:{orgId}. Details: {ex}");
            }

            return deviceRegistrationServicePolicy;
        }

        /// <summary>
        /// The list starts empty, so a failure, including a failure to parse the role GUID constant
        /// (which happens inside the same try), returns an empty list and not null.
        /// </summary>
        private List<MsolRoleMember> GetAdditionalAdminsOnAllAzureADJoinedDevices(int orgId)
        {
            var additionalAdminsDevices = new List<MsolRoleMember>();

            try
            {
                additionalAdminsDevices = _microsoftOnlineServiceController.Value.GetAADRoleMembersById(orgId, Guid.Parse(ADDRole_DeviceAdministratorsGuid));
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetAdditionalAdminsOnAllAzureADJoinedDevices for org id:{orgId}. Details: {ex}");
            }

            return additionalAdminsDevices;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private EnterpriseStateRoaming GetEnterpriseStateRoaming(int orgId)
        {
            EnterpriseStateRoaming enterpriseStateRoaming = null;

            try
            {
                enterpriseStateRoaming = _microsoftOnlineServiceController.Value.GetEnterpriseStateRoamingModel(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetEnterpriseStateRoaming for org id:{orgId}. Details: {ex}");
            }

            return enterpriseStateRoaming;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private IntuneAndroidManagedStoreSettings GetIntuneAndroidManagedStoreSettings(int orgId)
        {
            IntuneAndroidManagedStoreSettings intuneAndroidManagedStoreSettings = null;

            try
            {
                intuneAndroidManagedStoreSettings = _microsoftOnlineServiceController.Value.GetIntuneAndroidManagedStoreSettings(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetIntuneAndroidManagedStoreSettings for org id:{orgId}. Details: {ex}");
            }

            return intuneAndroidManagedStoreSettings;
        }

        /// <summary>
        /// The raw controller result is converted into the report's certificate type only when it
        /// is non-null. A null result or a failure leaves the return value null.
        /// </summary>
        private SecurityComplianceAppleEnrollmentMDMPushCertificate GetIntuneApplePushNotificationCertificate(int orgId)
        {
            SecurityComplianceAppleEnrollmentMDMPushCertificate appleEnrollmentMDMPushCertificateSetting = null;

            try
            {
                var intuneApplePushNotificationCertificateSetting = _microsoftOnlineServiceController.Value.GetIntuneApplePushNotificationCertificate(orgId);

                if (intuneApplePushNotificationCertificateSetting != null)
                {
                    appleEnrollmentMDMPushCertificateSetting = EmsSettingsHelper.ConvertAppleEnrollmentMDMPushCertificate(intuneApplePushNotificationCertificateSetting);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetIntuneApplePushNotificationCertificate for org id:{orgId}. Details: {ex}");
            }

            return appleEnrollmentMDMPushCertificateSetting;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private PasswordResetPoliciesModel GetPasswordResetPolicies(int orgId)
        {
            PasswordResetPoliciesModel passwordResetPolicies = null;

            try
            {
                passwordResetPolicies = _microsoftOnlineServiceController.Value.GetPasswordResetPoliciesModel(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetPasswordResetPolicies for org id:{orgId}. Details: {ex}");
            }

            return passwordResetPolicies;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private UserSettingsModel GetUserSettingsModel(int orgId)
        {
            UserSettingsModel userSettingsModel = null;

            try
            {
                userSettingsModel = _microsoftOnlineServiceController.Value.GetUserSettingsModel(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetUserSettingsModel for org id:{orgId}. Details: {ex}");
            }

            return userSettingsModel;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private AuthorizationPolicy GetAuthorizationPolicy(int orgId)
        {
            AuthorizationPolicy authorizationPolicySetting = null;

            try
            {
                authorizationPolicySetting = _microsoftOnlineServiceController.Value.GetAuthorizationPolicy(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetAuthorizationPolicy for org id:{orgId}. Details: {ex}");
            }

            return authorizationPolicySetting;
        }

        /// <summary>
        /// Turns the guest user role into the sentence shown in the report. Any value without its
        /// own case gives "Unknown".
        /// </summary>
        private string GetAuthorizationPolicyGuestUserRoleString(AuthorizationPolicyGuestUserRoleEnum value)
        {
            return value switch
            {
                AuthorizationPolicyGuestUserRoleEnum.Member => "Guest users have the same access as members (most inclusive)",
                AuthorizationPolicyGuestUserRoleEnum.LimitedAccess => "Guest users have limited access to properties and memberships of directory objects",
                AuthorizationPolicyGuestUserRoleEnum.Restricted => "Guest user access is restricted to properties and memberships of their own directory objects (most restrictive)",
                _ => "Unknown",
            };
        }

        /// <summary>
        /// With list entries present, the domains are joined with ", " and added straight after the
        /// colon with no space. A null or empty domain list gives an empty suffix. For example,
        /// (false, true, ["x.org", "y.org"]) returns "Allow invitations only to the specified
        /// domains:x.org, y.org".
        /// </summary>
        private string GetB2BPolicyCollaborationRestrictions(bool isAllowList, bool hasListEntries, List<string> targetedDomains)
        {
            if (hasListEntries)
            {
                var targetDoamins = targetedDomains != null && targetedDomains.Count > 0 ? string.Join(", ", targetedDomains) : string.Empty;
                if (isAllowList)
                {
                    return $"Deny invitations to the specified domains:{targetDoamins}";
                }
                else
                {
                    return $"Allow invitations only to the specified domains:{targetDoamins}";
                }
            }
            else
            {
                if (isAllowList)
                {
                    return "Allow invitations to be sent to any domain (most inclusive)";
                }
                else
                {
                    return "Unknown";
                }
            }
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private LoginTenantBrandings GetLoginTenantBrandingsDefault(int orgId)
        {
            LoginTenantBrandings loginTenantBrandingsDefault = null;

            try
            {
                loginTenantBrandingsDefault = _microsoftOnlineServiceController.Value.GetLoginTenantBrandingsDefault(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetLoginTenantBrandingsDefault for org id:{orgId}. Details: {ex}");
            }

            return loginTenantBrandingsDefault;
        }

        /// <summary>
        /// Returns null if the controller call fails.
        /// </summary>
        private MfaExpandedTenantModel GetMfaExpandedTenantModel(int orgId)
        {
            MfaExpandedTenantModel mfaExpandedTenantModel = null;

            try
            {
                mfaExpandedTenantModel = _microsoftOnlineServiceController.Value.GetMfaExpandedTenantModel(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetMfaExpandedTenantModel for org id:{orgId}. Details: {ex}");
            }

            return mfaExpandedTenantModel;
        }

        /// <summary>
        /// Returns null if the controller call fails. Like the other getters, the failure is logged
        /// as a warning, not an error.
        /// </summary>
        private SecurityDefaultsPolicy GetSecurityDefaultsPolicy(int orgId)
        {
            SecurityDefaultsPolicy securityDefaultsPolicy = null;

            try
            {
                securityDefaultsPolicy = _microsoftOnlineServiceController.Value.GetSecurityDefaultsPolicy(orgId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Warning: GetSecurityDefaultsPolicy for org id:{orgId}. Details: {ex}");
            }

            return securityDefaultsPolicy;
        }
        #endregion
    }
}
