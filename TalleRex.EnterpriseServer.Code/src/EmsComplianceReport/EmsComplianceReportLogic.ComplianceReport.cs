/*
 * Builds the "Security Compliance Data" spreadsheet as a byte array from a list of compliance
 * records, with one worksheet row per prepared record. GenerateEmsComplianceReport prepares and
 * sorts the records and measures a header row. For every record it then builds a data row from
 * GetEmsComplianceReportDataValues, adjusts widths, styles and numeric cell types by column index,
 * and hands everything to GenerateExcelReportGeneral. The header list and the value list are built
 * in the same order, and both insert five admin-only ConnectWise columns at the same point, so
 * every later column index is five higher in the admin report. Every hard-coded column index in
 * this file depends on that order, so adding, removing or moving a column means updating the
 * header list, the value list and every index list together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Shared;
using Microsoft.Graph;
using Newtonsoft.Json;
using Twilio;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using CellValues = DocumentFormat.OpenXml.Spreadsheet.CellValues;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// Returns the bytes produced by GenerateExcelReportGeneral. isAdminReport selects the
        /// extra header columns, the extra value columns and the matching index set, so the same
        /// flag drives all three.
        /// </summary>
        public byte[] GenerateEmsComplianceReport(List<EmsComplianceReportData> emsComplianceReportData, bool isAdminReport)
        {
            // Rows are sorted by customer username, then organization name. OrderBy and ThenBy are
            // stable, so records equal on both keys keep the order
            // PrepareEmsComplianceReportExcelData returned them in.
            var reportDataForExcel = PrepareEmsComplianceReportExcelData(emsComplianceReportData)
                .OrderBy(c => c.CustomerUsername).ThenBy(c => c.OrganizationName).ToList();
                
            // The same pixel-unit Graphics and the same font are passed to the header row builder
            // and to every data row builder, so the double lists they return are comparable with
            // each other.
            Graphics graphics = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
            Font fontForFormat = _exchangeServerController.Value.GetSimpleFont();
            // Row numbers start at 1 and are taken with a postfix increment: the header gets row
            // 1, the first sorted record row 2 and the tenth record row 11.
            uint rowIncrement = 1;
            var headerData = GetEmsComplianceReportHeaders(isAdminReport);

            // measures receives one value per header column. It is the running width list that
            // every data row is merged into and that is finally passed to
            // GenerateExcelReportGeneral.
            Row headerRow = _exchangeServerController.Value.SingleRow(graphics, fontForFormat, out List<double> measures,
                rowIncrement++, headerData.ToArray());

            List<Row> dataRows = new List<Row>();
            // Each record yields exactly one row; with no records, the report holds only the
            // header row.
            foreach (var r in reportDataForExcel)
            {
                // rowData has the same length and column order as headerData for the same
                // isAdminReport flag, which the index lists below rely on.
                List<string> rowData = GetEmsComplianceReportDataValues(r, isAdminReport);
                Row dataRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphics, fontForFormat,
                    out List<double> rowColInfo, rowIncrement++, rowData.ToArray());

                // Zero-based columns whose data-row width is replaced by the header's width before
                // merging. These are the long free-text and list columns, such as 6 (Monitored
                // Locations), 14 and 20 (location lists), 24 (method types), and 71 and 72
                // (username hint and sign-in page text). The lists depend only on isAdminReport,
                // so they come out the same for every record.
                var setRowColumnWidthBasedOnHeaderIndexes = new List<int> { 6, 11, 12, 14, 20, 24, 39, 43, 44, 57, 61 , 62, 68, 71, 72 };
                // This is a positional list, not a set. PopulateEMSComplianceReportExcelStyles
                // reads entry 0 for the MFA conditional access flag, entry 1 for block legacy
                // authentication, and so on through entry 25, so the Add calls below must keep
                // this exact order. Column 49 is the Apple MDM certificate status, 38 the
                // excluded-user count and 85 the first ConnectWise auto-ticket flag.
                var populateAdditionalStylesIndexes = new List<int> { 13, 19, 25, 27, 28, 41, 49, 38, 58, 60, 80, 85 };
                // Columns switched to the numeric cell type: 7 to 10 are the scores and unresolved
                // counts, 29 to 36 the device and user counts and percentages, 38 the
                // excluded-user count and 53 the Apple VPP token count.
                var populateCellTypeIndexes = new List<int> { 7, 8, 9, 10, 29, 30, 31, 32, 33, 34, 35, 36, 38, 53 };

                // From Safe Links onward, every column sits five places later in the admin report
                // because of the five admin-only columns at 96 to 100. For example, Safe Links -
                // Domains is column 97 in the customer report and 102 in the admin report.
                if (!isAdminReport)
                {
                    // Columns 97 and 98 are the two comma-joined Safe Links lists, Domains and Do
                    // Not Rewrite URLs.
                    setRowColumnWidthBasedOnHeaderIndexes.Add(97);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(98);
                    // Columns 96 and 99 are Safe Links - Enabled and Safe Links - Status, which
                    // become style entries 12 and 13.
                    populateAdditionalStylesIndexes.Add(96);
                    populateAdditionalStylesIndexes.Add(99);
                }
                else
                {
                    setRowColumnWidthBasedOnHeaderIndexes.Add(102);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(103);
                    populateAdditionalStylesIndexes.Add(101);
                    populateAdditionalStylesIndexes.Add(104);
                }

                // Style entries 14, 15 and 16 are the risky user and risky sign-in policy columns
                // and the Microsoft managed MFA conditional policy column. They sit before the
                // admin-only block, so they need no offset.
                populateAdditionalStylesIndexes.Add(21);
                populateAdditionalStylesIndexes.Add(22);
                populateAdditionalStylesIndexes.Add(18);

                // Style entries 17 to 22: in the customer report, 105 to 108 are the four
                // Microsoft managed policy states, and 109 and 110 are the unified audit log and
                // the retention limit. The admin branch uses the same columns shifted by five.
                if (!isAdminReport)
                {
                    populateAdditionalStylesIndexes.Add(105);
                    populateAdditionalStylesIndexes.Add(106);
                    populateAdditionalStylesIndexes.Add(107);
                    populateAdditionalStylesIndexes.Add(108);
                    populateAdditionalStylesIndexes.Add(109);
                    populateAdditionalStylesIndexes.Add(110);
                    // Column 111 is Windows Autopilot Profiles – Count, made numeric; in the admin
                    // report it is column 116.
                    populateCellTypeIndexes.Add(111);
                    // Columns 116 to 119 are the four comma-joined Standard Protection lists:
                    // targeted users, targeted domains, excluded senders and excluded domains.
                    setRowColumnWidthBasedOnHeaderIndexes.Add(116);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(117);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(118);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(119);
                }
                else
                {
                    populateAdditionalStylesIndexes.Add(110);
                    populateAdditionalStylesIndexes.Add(111);
                    populateAdditionalStylesIndexes.Add(112);
                    populateAdditionalStylesIndexes.Add(113);
                    populateAdditionalStylesIndexes.Add(114);
                    populateAdditionalStylesIndexes.Add(115);
                    populateCellTypeIndexes.Add(116);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(121);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(122);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(123);
                    setRowColumnWidthBasedOnHeaderIndexes.Add(124);
                }

                // Style entries 23, 24 and 25 are Apple VPP Tokens – All Active (54) and the two
                // Entra ID free-user MFA columns (15 and 16). They must stay last because entry 25
                // is the final one read.
                populateAdditionalStylesIndexes.Add(54);
                populateAdditionalStylesIndexes.Add(15);
                populateAdditionalStylesIndexes.Add(16);

                // measures is passed as the header width list, so width merging builds up in the
                // one list shared by all rows.
                PopulateEMSComplianceReportExcelStyles(r, dataRow, measures, rowColInfo,
                    setRowColumnWidthBasedOnHeaderIndexes, populateAdditionalStylesIndexes);

                // Sets the Number cell type on the listed columns after styling, so those columns
                // are typed as numbers rather than text.
                PopulateCellTypeForColumns(dataRow, populateCellTypeIndexes, CellValues.Number);

                dataRows.Add(dataRow);
            }

            // The file is built only after all rows exist, because by then measures has been
            // merged with every row's widths.
            return _exchangeServerController.Value.GenerateExcelReportGeneral("Security Compliance Data", headerRow,
                dataRows.ToArray(), measures);
        }

        /// <summary>
        /// Returns the header texts in output column order. There are 96 base columns (0 to 95),
        /// then the five admin-only columns when isAdminReport is true, then 25 trailing columns.
        /// That gives 121 columns for the customer report and 126 for the admin report.
        /// </summary>
        private static List<string> GetEmsComplianceReportHeaders(bool isAdminReport)
        {
            // Landmarks for the hard-coded index lists: 13 is the MFA conditional access flag, 38
            // the excluded-user count, 49 the Apple MDM certificate status, 85 the first
            // ConnectWise auto-ticket flag and 95 the last base column.
            var headerData = new List<string>
            {
                "Customer",
                "Customer Name",
                "Organization Name",
                "Organization Service Level",
                "ConnectWise - Company Id",
                "Azure AD License",
                "Monitored Locations",
                "Secure Score",
                "Identity Secure Score",
                "Unresolved Incidents",
                "Unresolved Security Recommendations",
                "Send to Customer Emails",
                "Send to Compliance Officer Emails",
                "Enforce MFA with Conditional Access Rule - Enabled",
                "Enforce MFA with Conditional Access Rule - Locations",
                "Enforce MFA for Entra ID Free Users",
                "Include Entra ID Free Users in MFA Conditional Access",
                "Enforce MFA for Entra ID Guest Users",
                "Microsoft Managed MFA Conditional Policy",
                "Block Legacy Authentication - Enabled",
                "Block Legacy Authentication - Locations",
                "Risky User Policies - Configured",
                "Risky Sign in Policies - Configured",
                "Enforce Strong Auth Type - Enabled",
                "Enforce Strong Auth Type - Method Types",
                "Office 365 - Modern Authentication Enabled",
                "Office 365 - Direct Send Enabled",
                "Microsoft Intune - MDM user scope",
                "Microsoft Intune - MAM user scope",
                "Total Number of Devices Monitored",
                "Percentage of Devices Joined to Azure AD",
                "Percentage of Devices Joined to Intune",
                "Percentage of Devices Compliant in Intune",
                "Number of Devices Configured in Intune",
                "Number of Excluded Devices",
                "Number of Users at Monitored Locations",
                "Percentage of Users with MFA Enabled",
                "Security Defaults Enabled",
                "Number of Excluded Users from MFA Monitoring",
                "Users May Join Devices to Azure AD",
                "Users May Register Their Devices with Azure AD",
                "Require Multi-Factor Auth to Join Devices",
                "Maximum Number of Devices per User",
                "Additional local administrators on all Azure AD joined devices",
                "Users May Sync Settings and App Data Across Devices",
                "Android Enrollment Managed Google Play - Status",
                "Android Enrollment Managed Google Play - Google Account",
                "Android Enrollment Managed Google Play - Organization",
                "Android Enrollment Managed Google Play - Registration date",
                "Apple Enrollment MDM Push Certificate - Status",
                "Apple Enrollment MDM Push Certificate - Apple ID",
                "Apple Enrollment MDM Push Certificate - Expiration",
                "Apple Enrollment MDM Push Certificate - Last updated",
                "Apple VPP Tokens - Count",
                "Apple VPP Tokens – All Active",
                "Apple VPP Tokens – Earliest Expiration",
                "Apple VPP Tokens – Last Updated",
                "Self Service Password Reset Enabled",
                "Users Can Register Applications",
                "User Consent Settings",
                "Restrict Access to Azure AD Administration Portal",
                "Allow Users to Connect Their Account with LinkedIn",
                "Guest User Access Restrictions",
                "Guest Invite - Admins and Users in the Guest Inviter Role Can Invite",
                "Guest Invite - Members Can Invite",
                "Guest Invite - Guests Can Invite",
                "Guest Invite - Enable Email One-Time Passcode for Guests",
                "Guest Invite - Enable Guest Self-Service Sign up Via User Flows",
                "Collaboration Restrictions",
                "Company Branding - Sign-in Page Background Image Exist",
                "Company Branding - Banner Logo Exist",
                "Company Branding - Username Hint",
                "Company Branding - Sign-in Page Text",
                "Company Branding - Sign-in page Background Color",
                "Company Branding - Square Logo Image Exist",
                "Company Branding - Square Logo Image, Dark Theme Exist",
                "Company Branding - Show Option to Remain Signed In",
                "MFA Phone Call Settings - Called Id Number",
                "MFA Phone Call Settings - Operator Required to Transfer Extensions",
                "MFA Phone Call Settings - Number of PIN Attempts Allowed per Call",
                "Entra ID Diagnostic Settings - Monitoring Enabled",
                "Entra ID Diagnostic Settings - Workspace",
                "Entra ID Diagnostic Settings - Name",
                "Entra ID Diagnostic Settings - Status",
                "Entra ID Diagnostic Settings - Status Info",
                "ConnectWise - Auto-Ticket Creation for Incidents Disabled",
                "ConnectWise - Auto-Ticket Creation for High Security Recommendations Disabled",
                "ConnectWise - Auto-Ticket Creation for Medium Security Recommendations Disabled",
                "ConnectWise - Auto-Ticket Creation for Low Security Recommendations Disabled",
                "ConnectWise - Auto-Ticket Creation for Risky Users Disabled",
                "ConnectWise - Auto-Ticket Creation for Risky Sign-Ins Disabled",
                "ConnectWise - Auto-Ticket Creation for Expiring Apple MDM Push Certificates Disabled",
                "ConnectWise - Auto-Ticket Creation for Expiring Apple VPP Tokens Disabled",
                "ConnectWise - Ticket Contact Email Address",
                "ConnectWise - Sync of Contacts Disabled",
                "ConnectWise - Auto-Ticket Creation for Global Admins Without MFA Disabled"
            };

            // The admin-only columns occupy 96 to 100 and push every following header five places
            // to the right. GetEmsComplianceReportDataValues inserts its five matching values at
            // the same point.
            if (isAdminReport)
            {
                headerData.Add("ConnectWise - Auto-Ticket Creation for Security Compliance Baseline Policy Disabled");
                headerData.Add("ConnectWise - Incidents from Admin Report Disabled");
                headerData.Add("ConnectWise - High Security Recommendations from Admin Report Disabled");
                headerData.Add("ConnectWise - Medium Security Recommendations from Admin Report Disabled");
                headerData.Add("ConnectWise - Low Security Recommendations from Admin Report Disabled");
            }
            
            // The trailing columns start at 96 in the customer report and at 101 in the admin
            // report.
            headerData.Add("Safe Links - Enabled");
            headerData.Add("Safe Links - Domains");
            headerData.Add("Safe Links - Do Not Rewrite URLs in Email");
            headerData.Add("Safe Links - Status");
            headerData.Add("Spam Filtering - Enabled");
            headerData.Add("Spam Filtering - Status");
            headerData.Add("System-Preferred Mfa Policy - State");
            headerData.Add("System-Preferred Mfa Policy - Include Target");
            headerData.Add("System-Preferred Mfa Policy - Exclude Target");
            headerData.Add("Microsoft Managed - Block Legacy Auth Policy");
            headerData.Add("Microsoft Managed - Block Device Code Flow Policy");
            headerData.Add("Microsoft Managed - MFA Admin Portals Policy");
            headerData.Add("Microsoft Managed - MFA Risky Sign-Ins Policy");
            headerData.Add("Unified Audit Log Enabled");
            headerData.Add("Admin Audit Log Retention Limit");
            headerData.Add("Windows Autopilot Profiles – Count");
            headerData.Add("Windows Autopilot Profiles – Default Template");
            headerData.Add("Intune Autopilot Deployment Status");
            headerData.Add("Intune Autopilot Userless Key Expiration");
            headerData.Add("Standard Protection - Enabled");
            headerData.Add("Standard Protection - Targeted Users to Protect");
            headerData.Add("Standard Protection - Targeted Domains to Protect");
            headerData.Add("Standard Protection - Excluded Senders");
            headerData.Add("Standard Protection - Excluded Domains");
            headerData.Add("Standard Protection - Status");
            return headerData;
        }
        
        /// <summary>
        /// Returns one cell text per header, in exactly the header order. A column added here
        /// without the matching header and index updates would misalign the header, width and style
        /// of every later column.
        /// </summary>
        private static List<string> GetEmsComplianceReportDataValues(EmsComplianceAdditionalReportExcelData r, bool isAdminReport)
        {
            // Collection properties are comma-joined into one cell, so an empty collection gives
            // an empty cell, while a null one makes string.Join throw. Percentages use two
            // decimals with the current culture's separator, so 66.666 becomes 66.67, and counts
            // use plain ToString. All other entries are already text.
            var rowData = new List<string>
            {
                r.CustomerUsername,
                r.CustomerName,
                r.OrganizationName,
                r.OrganizationServiceLevelName,
                r.ConnectWiseCompanyId,
                r.AzureADLicense,
                string.Join(", ", r.MonitoredLocations),
                r.MicrosoftDefenderSecureScoreAverage,
                r.MicrosoftDefenderIdentitySecureScoreAverage,
                r.MicrosoftDefenderUnresolvedIncidentsCount,
                r.UnresolvedSecurityRecommendationsCount,
                r.SendReportToCustomerEmails,
                r.SendReportToOfficerEmails,
                r.EnforceMfaWithConditionalAccessRuleEnabled,
                string.Join(", ", r.EnforceMfaWithConditionalAccessRuleLocations),
                r.EnforceMfaForEntraIdFreeUsersEnabled,
                r.IncludeEntraIdFreeUsersInMfaConditionalAccessEnabled,
                r.EnforceMfaForEntraIdGuestUsersEnabled,
                r.MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyState,
                r.BlockLegacyAuthenticationEnabled,
                string.Join(", ", r.BlockLegacyAuthenticationLocations),
                r.RiskyUserPoliciesConfigured,
                r.RiskySignInPoliciesConfigured,
                r.EnforceStrongAuthTypeEnabled,
                string.Join(", ", r.EnforceStrongAuthTypes),
                r.O365ModernAuthenticationEnabled,
                r.O365DirectSendEnabled,
                r.MDMApplicationMicrosoftIntuneMdmUserScope,
                r.MDMApplicationMicrosoftIntuneMamUserScope,
                r.TotalNumberOfDevicesMonitored.ToString(),
                r.PercentageOfDevicesJoinedToAzureAD.ToString("F2"),
                r.PercentageOfDevicesJoinedToIntune.ToString("F2"),
                r.PercentageOfDevicesCompliantInIntune.ToString("F2"),
                r.NumberOfDevicesConfiguredInIntune.ToString(),
                r.NumberOfExcludedDevices.ToString(),
                r.NumberOfUsersAtMonitoredLocations.ToString(),
                r.PercentageOfUsersWithMFAEnabled.ToString("F2"),
                r.SecurityDefaultsEnabled,
                r.NumberOfExcludedUsersFromMFAMonitoring.ToString(),
                r.DRSPUsersMayJoinDevicesToAzureAd,
                r.DRSPUsersMayRegisterTheirDevicesWithAzureAD,
                r.DRSPRequireMultiFactorAuthToJoinDevices,
                r.DRSPMaximumNumberOfDevicesPerUser,
                r.DRSPAdditionalAdminsOnAllAzureADJoinedDevices,
                r.ESRUsersMaySyncSettingsAndAppDataAcrossDevices,
                r.AndroidEnrollmentManagedGooglePlayStatus,
                r.AndroidEnrollmentManagedGooglePlayGoogleAccount,
                r.AndroidEnrollmentManagedGooglePlayOrganization,
                r.AndroidEnrollmentManagedGooglePlayRegistrationDate,
                r.AppleEnrollmentMDMPushCertificateStatus,
                r.AppleEnrollmentMDMPushCertificateAppleID,
                r.AppleEnrollmentMDMPushCertificateExpirationDate,
                r.AppleEnrollmentMDMPushCertificateLastUpdatedDate,
                r.IntuneAppleVppTokensStateTotalTokens,
                r.IntuneAppleVppTokensStateAllActive,
                r.IntuneAppleVppTokensStateEarliestExpiration,
                r.IntuneAppleVppTokensStateLastUpdated,
                r.SelfServicePasswordResetEnabled,
                r.UsersCanRegisterApplications,
                r.UserConsentSettings,
                r.RestrictAccessToAzureADAdministrationPortal,
                r.LinkedInAccountConnections,
                r.GuestUserAccessRestrictions,
                r.GuestInviteAdminsAndUsersInTheGuestInviterRoleCanInvite,
                r.GuestInviteMembersCanInvite,
                r.GuestInviteGuestsCanInvite,
                r.GuestInviteEnableEmailOneTimePasscodeForGuests,
                r.GuestInviteEnableGuestSelfServiceSignUp,
                r.CollaborationRestrictions,
                r.SignInPageBackgroundImageExist,
                r.BannerLogoExist,
                r.UsernameHint,
                r.SignInPageText,
                r.SignInPageBackgroundColor,
                r.SquareLogoImageExist,
                r.SquareLogoImageDarkThemeExist,
                r.ShowOptionToRemainSignedIn,
                r.PhoneCallSettingsMfaCallerIdNumber,
                r.PhoneCallSettingsOperatorRequiredToTransferExtensions,
                r.PhoneCallSettingsNumberOfPinAttemptsAllowedPerCall,
                r.DiagnosticSettingsMonitoringEnabled,
                r.DiagnosticSettingsWorkspaceName,
                r.DiagnosticSettingsMonitorSettingWithName,
                r.DiagnosticSettingsStatus,
                r.DiagnosticSettingsStatusInfo,
                r.ConnectWiseAutoTicketCreationForIncidentsDisabled,
                r.ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled,
                r.ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled,
                r.ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled,
                r.ConnectWiseAutoTicketCreationForRiskyUsersDisabled,
                r.ConnectWiseAutoTicketCreationForRiskySignInsDisabled,
                r.ConnectWiseAutoTicketCreationForExpiringAppleCertificatesDisabled,
                r.ConnectWiseAutoTicketCreationForExpiringAppleVppTokensDisabled,
                r.ConnectWiseTicketContactEmailAddress,
                r.ConnectWiseSyncContactsDisabled,
                r.ConnectWiseAutoTicketCreationForGlobalAdminsWithoutMfaDisabled
            };

            // These are the same five admin-only values, in the same order, as the headers added
            // for isAdminReport.
            if (isAdminReport)
            {
                rowData.Add(r.ConnectWiseAutoTicketCreationForSecurityComplianceBaselinePolicyDisabled);
                rowData.Add(r.HideIncidentsFromAdminReportDisabled);
                rowData.Add(r.HideHighSecurityRecommendationsFromAdminReportDisabled);
                rowData.Add(r.HideMediumSecurityRecommendationsFromAdminReportDisabled);
                rowData.Add(r.HideLowSecurityRecommendationsFromAdminReportDisabled);
            }
            
            // The trailing values mirror the 25 trailing headers; Safe Links - Enabled lands at 96
            // in the customer report or 101 in the admin report.
            rowData.Add(r.SafeLinksEnabled);
            rowData.Add(string.Join(", ", r.SafeLinksDomains));
            rowData.Add(string.Join(", ", r.SafeLinksDoNotRewriteUrls));
            rowData.Add(r.SafeLinksStatus);
            rowData.Add(r.SpamFilteringEnabled);
            rowData.Add(r.SpamFilteringStatus);
            rowData.Add(r.SystemPreferredMfaPolicyState);
            rowData.Add(r.SystemPreferredMfaPolicyIncludeTarget);
            rowData.Add(r.SystemPreferredMfaPolicyExcludeTarget);
            rowData.Add(r.MicrosoftManagedBlockLegacyAuthenticationPolicyState);
            rowData.Add(r.MicrosoftManagedBlockDeviceCodeFlowPolicyState);
            rowData.Add(r.MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyState);
            rowData.Add(r.MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyState);
            rowData.Add(r.UnifiedAuditLogEnabled);
            rowData.Add(r.AdminAuditLogRetentionLimit);
            rowData.Add(r.WindowsAutopilotProfilesCount);
            rowData.Add(r.WindowsAutopilotProfilesDefaultTemplate);
            rowData.Add(r.IntuneAutopilotDeploymentStatus);
            rowData.Add(r.IntuneAutopilotUserlessKeyExpiration);

            // The four Standard Protection lists are joined like the other collections. They are
            // the columns whose widths are pinned to the header: 116 to 119, or 121 to 124 in the
            // admin report.
            rowData.Add(r.StandardProtectionEnabled);
            rowData.Add(string.Join(", ", r.StandardProtectionTargetedUsersToProtect));
            rowData.Add(string.Join(", ", r.StandardProtectionTargetedDomainsToProtect));
            rowData.Add(string.Join(", ", r.StandardProtectionExcludedSenders));
            rowData.Add(string.Join(", ", r.StandardProtectionExcludedDomains));
            rowData.Add(r.StandardProtectionStatus);

            // The list holds 121 or 126 entries, matching the header count for the same flag.
            return rowData;
        }

        /// <summary>
        /// Pins selected column widths to the header widths, merges this row's widths into the
        /// shared list, then styles individual cells. columnInfo is the shared header list and
        /// rowColInfo is this row's list, so the override loop must run before MergeColumnInfo to
        /// have any effect.
        /// </summary>
        private void PopulateEMSComplianceReportExcelStyles(EmsComplianceAdditionalReportExcelData r, Row dataRow, List<double> columnInfo,
            List<double> rowColInfo,
            List<int> setRowColumnWidthBasedOnHeaderIndexes, List<int> populateAdditionalStylesIndexes)
        {
            // Overwrites this row's width with the header's for each listed column, so in the
            // merge those columns carry the header's width rather than one taken from this row's
            // text. An index beyond the row's column count throws ArgumentOutOfRangeException.
            foreach (var i in setRowColumnWidthBasedOnHeaderIndexes)
            {
                rowColInfo[i] = columnInfo[i];
            }

            // columnInfo is the same list as measures in GenerateEmsComplianceReport, so whatever
            // the merge does to it carries over to later rows and to the final file.
            _exchangeServerController.Value.MergeColumnInfo(columnInfo, rowColInfo);

            // From here on, each style call reads a fixed position of
            // populateAdditionalStylesIndexes, 0 through 25. The list must therefore hold at least
            // 26 entries in the caller's order, and the record property and column index in each
            // call must describe the same field.
            PopulateCellStyleForYesNoField(r.EnforceMfaWithConditionalAccessRuleEnabled, dataRow,
                populateAdditionalStylesIndexes[0]);

            PopulateCellStyleForYesNoField(r.BlockLegacyAuthenticationEnabled, dataRow,
                populateAdditionalStylesIndexes[1]);

            PopulateCellStyleForYesNoField(r.O365ModernAuthenticationEnabled, dataRow,
                populateAdditionalStylesIndexes[2]);

            // The Intune scope and Microsoft managed policy styles read the NotFormatted
            // properties, while the visible cell text comes from the formatted properties that
            // GetEmsComplianceReportDataValues placed.
            PopulateCellStyleForMDMApplicationMicrosoftIntuneMdmUserScope(
                r.MDMApplicationMicrosoftIntuneMdmUserScopeNotFormatted, dataRow,
                populateAdditionalStylesIndexes[3]);

            PopulateCellStyleForMDMApplicationMicrosoftIntuneMamUserScope(
                r.MDMApplicationMicrosoftIntuneMamUserScopeNotFormatted, dataRow,
                populateAdditionalStylesIndexes[4]);

            PopulateCellStyleForYesNoField(r.DRSPRequireMultiFactorAuthToJoinDevices, dataRow,
                populateAdditionalStylesIndexes[5]);

            // Styles column 49, the Apple MDM push certificate status, from the separate
            // compliance status property rather than from the displayed status text.
            PopulateCellStyleForAppleEnrollmentMDMPushCertificateExpirationDate(
                r.AppleEnrollmentMDMPushCertificateEmsComplianceStatus, dataRow,
                populateAdditionalStylesIndexes[6]);

            // Uses the numeric excluded-user count rather than its text; the caller also makes
            // this column 38 numeric.
            PopulateCellStyleForNumberOfExcludedUsersFromMFAMonitoring(
                r.NumberOfExcludedUsersFromMFAMonitoring, dataRow,
                populateAdditionalStylesIndexes[7]);

            // This call, the incidents-disabled call and the last call pass true as the extra
            // argument; the other yes/no calls omit it.
            PopulateCellStyleForYesNoField(r.UsersCanRegisterApplications, dataRow,
                populateAdditionalStylesIndexes[8], true);

            PopulateCellStyleForYesNoField(r.RestrictAccessToAzureADAdministrationPortal, dataRow,
                populateAdditionalStylesIndexes[9]);
            
            PopulateCellStyleForYesNoField(r.DiagnosticSettingsMonitoringEnabled, dataRow,
                populateAdditionalStylesIndexes[10]);

            PopulateCellStyleForYesNoField(r.ConnectWiseAutoTicketCreationForIncidentsDisabled, dataRow,
                populateAdditionalStylesIndexes[11], true);
            
            // Entry 12 is column 96 in the customer report and 101 in the admin report; entry 13
            // is the Safe Links status column, three places later.
            PopulateCellStyleForYesNoField(r.SafeLinksEnabled, dataRow, populateAdditionalStylesIndexes[12]);

            PopulateCellStyleForSafeLinksStatus(r.SafeLinksStatus, dataRow, populateAdditionalStylesIndexes[13]);

            // The two risky policy columns, 21 and 22, share one styling method.
            PopulateCellStyleForIdentityProtectionRiskyPolicies(r.RiskyUserPoliciesConfigured, dataRow,
                populateAdditionalStylesIndexes[14]);
            
            PopulateCellStyleForIdentityProtectionRiskyPolicies(r.RiskySignInPoliciesConfigured, dataRow,
                populateAdditionalStylesIndexes[15]);

            // Entries 16 to 20 all style Microsoft managed policy states: column 18, then the four
            // policy columns at 105 to 108 (customer) or 110 to 113 (admin).
            PopulateCellStyleForMicrosoftManagedPolicyState(
                r.MicrosoftManagedMfaForPerUserMultifactorAuthenticationUsersPolicyStateNotFormatted, dataRow,
                populateAdditionalStylesIndexes[16]);
            
            PopulateCellStyleForMicrosoftManagedPolicyState(r.MicrosoftManagedBlockLegacyAuthenticationPolicyStateNotFormatted, dataRow,
                populateAdditionalStylesIndexes[17]);
            
            PopulateCellStyleForMicrosoftManagedPolicyState(r.MicrosoftManagedBlockDeviceCodeFlowPolicyStateNotFormatted, dataRow,
                populateAdditionalStylesIndexes[18]);
            
            PopulateCellStyleForMicrosoftManagedPolicyState(r.MicrosoftManagedMfaForAdminsAccessingMicrosoftAdminPortalsPolicyStateNotFormatted, dataRow,
                populateAdditionalStylesIndexes[19]);
            
            PopulateCellStyleForMicrosoftManagedPolicyState(r.MicrosoftManagedMfaAndReauthenticationForRiskySignInsPolicyStateNotFormatted, dataRow,
                populateAdditionalStylesIndexes[20]);
            
            // The unified audit log and retention-limit cells are styled from their baseline-match
            // properties, not from the displayed values.
            PopulateCellStyleForUnifiedAuditLog(r.UnifiedAuditLogEnabledMatchBaselinePolicy, dataRow,
                populateAdditionalStylesIndexes[21]);

            PopulateCellStyleForUnifiedAuditLog(r.AdminAuditLogRetentionLimitMatchBaselinePolicy, dataRow,
                populateAdditionalStylesIndexes[22]);

            // Entry 23 is column 54, Apple VPP Tokens – All Active.
            PopulateCellStyleForYesNoField(r.IntuneAppleVppTokensStateAllActive, dataRow,
                populateAdditionalStylesIndexes[23]);

            PopulateCellStyleForYesNoField(r.EnforceMfaForEntraIdFreeUsersEnabled, dataRow,
                populateAdditionalStylesIndexes[24]);

            // Entry 25 (column 16) is the last position read; the caller's list has exactly 26
            // entries.
            PopulateCellStyleForYesNoField(r.IncludeEntraIdFreeUsersInMfaConditionalAccessEnabled, dataRow,
                populateAdditionalStylesIndexes[25], true);
        }
    }
}
