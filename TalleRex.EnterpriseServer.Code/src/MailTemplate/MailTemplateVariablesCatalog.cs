/*
 * Builds the list of #Name# placeholder tokens offered for a mail template, keyed by the
 * template's settings name. GetVariables resolves the name to a model type through
 * GetEmailTemplateType, turns each public property of that type into a token, puts #GlobalFooter#
 * at the front and then passes the list to ApplySpecialCases. That step may append prefixed tokens
 * for row or nested models, which GetModelProperties builds by reflection. It may also append
 * fixed tokens, or clear the list and refill it from one of the hand-written Get...Variables
 * helper lists. No state is kept between calls; each call builds a fresh list, so callers may
 * change the result freely.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalleRex.EnterpriseServer.Base.CheckIn;
using static TalleRex.EnterpriseServer.Base.MailTemplate.Models.ActiveUserRolesComplianceReportLetter;
using CheckedInModel = TalleRex.EnterpriseServer.Base.CheckIn.CheckedInModel;

namespace TalleRex.EnterpriseServer.Code.MailTemplate
{
    /// <summary>
    /// All members are static and none reads or writes a field, so the result depends only on the
    /// settings name passed in.
    /// </summary>
    public static class MailTemplateVariablesCatalog
    {
        /// <summary>
        /// Returns tokens in this order: #GlobalFooter#, then the reflected property tokens, then
        /// whatever ApplySpecialCases adds, unless that step clears the list. A name with no mapped
        /// type and no special case still yields a one-item list holding #GlobalFooter#. A null
        /// settingsName ends the same way, because a switch on a null string matches none of these
        /// cases.
        /// </summary>
        public static List<string> GetVariables(string settingsName)
        {
            var list = new List<string>();

            // Null means the name is not mapped. The reflection loop is then skipped, but the
            // footer and special cases still apply, and that is how WinAgentLogs gets its whole
            // list.
            Type type = GetEmailTemplateType(settingsName);

            if (type != null)
            {
                // GetProperties with no arguments returns the type's public properties, inherited
                // ones included. .NET promises no order for them, so the order of these tokens
                // follows whatever order the runtime reports.
                foreach (var property in type.GetProperties())
                {
                    string variable = $"#{property.Name}#";
                    // Keeps one token per property name, so if reflection reports two properties
                    // with the same name, for instance one hidden by a derived type, only a single
                    // entry appears.
                    if (!list.Contains(variable))
                    {
                        list.Add(variable);
                    }
                }
            }

            // Inserted after the loop, so the footer sits at index 0 ahead of every reflected
            // token. The AzureAppConsent cases rely on this slot when they insert at index 1.
            list.Insert(0, "#GlobalFooter#");

            // Runs after the reflected tokens exist so that special cases can extend, edit or
            // discard them; for example, Remove("#User#") only has an effect when the reflected
            // model put a #User# token there.
            ApplySpecialCases(settingsName, list);

            return list;
        }

        /// <summary>
        /// Makes one #prefix.Property# token per public property of a row or nested model. For
        /// example, prefix "Row" and a property named Status give "#Row.Status#". Unlike
        /// GetVariables it does no duplicate check, and the prefix is used exactly as passed,
        /// casing included.
        /// </summary>
        private static List<string> GetModelProperties(string prefix, Type type)
        {
            return type.GetProperties()
                .Select(prop => $"#{prefix}.{prop.Name}#")
                .ToList();
        }

        /// <summary>
        /// Edits the list in place in two passes. The first switch handles two kinds of name: those
        /// that only append tokens and then return at once, and those whose list must be emptied,
        /// which it clears and then leaves with break. The second switch appends the replacement
        /// tokens for the cleared names and also handles names the first switch does not mention. A
        /// name found in neither switch leaves the list unchanged.
        /// </summary>
        private static void ApplySpecialCases(string settingsName, List<string> list)
        {
            switch (settingsName)
            {
                // The alert rules letter keeps its reflected tokens and footer, then gains one
                // #Change.X# token per AzureAlertRuleChangeRow property.
                case "AzureAlertRulesSyncTaskLetter":

                    // The settings name here differs from the type GetEmailTemplateType maps it to
                    // (AzureAlertRulesSyncLetter), so the base tokens come from that type.
                    list.AddRange(GetModelProperties("Change", typeof(AzureAlertRuleChangeRow)));

                    return;

                // Adds one #Row.X# token per RepairOneDriveShortcutsReportRow property after the
                // reflected RepairOneDriveShortcutsReportLetter tokens.
                case "RepairOneDriveShortcutsLetter":

                    list.AddRange(GetModelProperties("Row", typeof(RepairOneDriveShortcutsReportRow)));

                    return;

                // The lower-case "peer" prefix gives tokens such as #peer.X#, which are different
                // strings from any capitalised form.
                case "SkillsetSelfAssessmentOverdueReportLetter":
                    list.AddRange(GetModelProperties("peer", typeof(SkillsetSelfAssessmentOverduePeer)));
                    return;

                // WinAgentLogs has no case in GetEmailTemplateType, so the list arrives holding
                // only #GlobalFooter#. The twelve fixed tokens below make up the rest, thirteen
                // entries in all.
                case "WinAgentLogs":
                    list.Add("#UserName#");
                    list.Add("#DeviceName#");
                    // These use a lower-case "user." prefix, unlike the capitalised #UserName#
                    // above.
                    list.Add("#user.FirstName#");
                    list.Add("#user.LastName#");
                    list.Add("#user.Email#");
                    list.Add("#IsBundle#");
                    list.Add("#Profile#");
                    list.Add("#BundleLinks#");
                    list.Add("#Diagnosis#");
                    list.Add("#DownloadLink#");
                    list.Add("#LinkExpires#");
                    list.Add("#DiagnosticsLink#");
                    return;

                // Three prefixed groups follow the reflected letter tokens in this order:
                // #AffectedUser.X#, #Issue.X#, #UnverifiedUser.X#, one per property of each model.
                case "ActiveUserRolesComplianceReportLetter":
                    list.AddRange(GetModelProperties("AffectedUser", typeof(ActiveUserRolesComplianceReportUser)));
                    list.AddRange(GetModelProperties("Issue", typeof(ActiveUserRolesComplianceReportIssue)));
                    list.AddRange(GetModelProperties("UnverifiedUser", typeof(ActiveUserRolesComplianceReportUnverifiedUser)));
                    return;

                // For the names that GetEmailTemplateType maps, the list holds the footer and
                // reflected tokens at this point. For the three PtoRequestApprovalNotification
                // names, which it does not map, only the footer is present. Clear empties the list
                // either way, and break hands control to the second switch, which supplies the
                // whole replacement set. Taking a name out of this group would leave its reflected
                // tokens in front of those additions.
                case "UserCheckedIn":
                case "UserCheckedOut":
                case "CheckOutReminderOver8Hours":
                case "NoCheckoutSummaryOverNHours":
                case "DailyChangeRequestApprovalEmail":
                case "DailyChangeRequestApprovalEmailForUser":
                case "DailyChangeRequestApprovalEmailForAuthorizer":
                case "BulkChangeRequestApprovalEmailForAuthorizer":
                case "PtoRequestApprovalNotification":
                case "PtoRequestApprovalNotificationForUser":
                case "PtoRequestApprovalNotificationForAuthorizers":
                case "ApprovedPtoDeletedNotification":
                case "WeeklyOvertimeApprovalRequest":
                case "WeeklyOvertimeApprovalSummary":
                case "BulkWeeklyOvertimeApprovalEmailForAuthorizer":
                    // The footer is removed too, and no later case puts #GlobalFooter# back for
                    // these names.
                    list.Clear();
                    break;
            }

            // Reached by the names cleared above and by every name the first switch did not match.
            // Each case here returns, so at most one of them runs.
            switch (settingsName)
            {
                // Example result: #User.UserName#, #User.Email#, one #CheckIn.X# token per
                // CheckedInModel property (the alias at the top picks the CheckIn namespace type),
                // then #MapImage# last.
                case "UserCheckedIn":
                    list.Add("#User.UserName#");
                    list.Add("#User.Email#");
                    list.AddRange(GetModelProperties("CheckIn", typeof(CheckedInModel)));
                    list.Add("#MapImage#");
                    return;

                // Same as the check-in set, but #CheckOut.X# tokens from CheckedOutModel sit
                // between the CheckIn tokens and #MapImage#.
                case "UserCheckedOut":
                    list.Add("#User.UserName#");
                    list.Add("#User.Email#");
                    list.AddRange(GetModelProperties("CheckIn", typeof(CheckedInModel)));
                    list.AddRange(GetModelProperties("CheckOut", typeof(CheckedOutModel)));
                    list.Add("#MapImage#");
                    return;

                // The list was cleared above, so the result is exactly two tokens.
                case "CheckOutReminderOver8Hours":
                    list.Add("#User.FirstName#");
                    list.Add("#HoursThreshold#");
                    return;
                // Five fixed tokens in all. No per-user row tokens are listed, only the #Users#
                // token.
                case "NoCheckoutSummaryOverNHours":
                    list.Add("#HoursThreshold#");
                    list.Add("#RunDate#");
                    list.Add("#RunDateTime#");
                    list.Add("#WorkMode#");
                    list.Add("#Users#");
                    return;

                // The three daily change request names share one helper list. The user form then
                // adds #IsApproved#, and the authorizer form adds #AuthorizerUser.FullName#
                // followed by #IsApproved#.
                case "DailyChangeRequestApprovalEmail":
                    list.AddRange(GetDailyChangeRequestApprovalVariables());
                    return;
                case "DailyChangeRequestApprovalEmailForUser":
                    list.AddRange(GetDailyChangeRequestApprovalVariables());
                    list.Add("#IsApproved#");
                    return;
                case "DailyChangeRequestApprovalEmailForAuthorizer":
                    list.AddRange(GetDailyChangeRequestApprovalVariables());
                    list.Add("#AuthorizerUser.FullName#");
                    list.Add("#IsApproved#");
                    return;

                // #IsApproved# is appended here because the helper list does not contain it; the
                // result is sixteen tokens.
                case "BulkChangeRequestApprovalEmailForAuthorizer":
                    list.AddRange(GetBulkChangeRequestApprovalEmailForAuthorizerVariables());
                    list.Add("#IsApproved#");
                    return;

                // None of the three PTO request names has a model type, so after the clear the
                // helper list is the entire result.
                case "PtoRequestApprovalNotification":
                    list.AddRange(GetPtoApprovalRequestVariables());
                    return;

                case "PtoRequestApprovalNotificationForUser":
                    list.AddRange(GetPtoApprovalNotificationForUserVariables());
                    return;

                case "PtoRequestApprovalNotificationForAuthorizers":
                    list.AddRange(GetPtoApprovalNotificationForAuthorizersVariables());
                    return;

                // After the clear, the result is only the helper's seven tokens.
                case "ApprovedPtoDeletedNotification":
                    list.AddRange(GetApprovedPtoDeletedNotificationVariables());
                    return;

                // Each weekly overtime name gets its own helper list and no extra tokens.
                case "WeeklyOvertimeApprovalRequest":
                    list.AddRange(GetWeeklyOvertimeApprovalRequestVariables());
                    return;

                case "WeeklyOvertimeApprovalSummary":
                    list.AddRange(GetWeeklyOvertimeApprovalSummaryVariables());
                    return;

                case "BulkWeeklyOvertimeApprovalEmailForAuthorizer":
                    list.AddRange(GetBulkWeeklyOvertimeApprovalEmailForAuthorizerVariables());
                    return;

                // This name is not in the first switch's clear group, so Clear runs here, before
                // the helper tokens are added. Without it the footer and reflected
                // TimesheetLockReminderEmployeeLetter tokens would stay in front.
                case "TimesheetLockReminderEmployee":
                    list.Clear();
                    list.AddRange(GetTimesheetLockReminderEmployeeVariables());
                    return;

                // Cleared here for the same reason, leaving only the helper's ten tokens.
                case "TimesheetLockSummaryWeekly":
                    list.Clear();
                    list.AddRange(GetTimesheetLockSummaryWeeklyVariables());
                    return;

                // Cleared here for the same reason, leaving only the helper's eight tokens.
                case "UsersNotCheckedInReport":
                    list.Clear();
                    list.AddRange(GetUsersNotCheckedInReportVariables());
                    return;

                // Both domain expiration names keep the footer and reflected
                // DomainExpirationLetter tokens, then gain two MX-related tokens at the end.
                case "DomainExpirationLetter":
                case "DomainExpirationLetterCustomerLevel":
                    list.Add("#IncludeDomainsWithIncorrectMxRecords#");
                    list.Add("#DomainsWithInvalidMx#");
                    return;

                // Remove drops only the first #User# token and does nothing if the reflected type
                // produced none. The four user tokens then go in at index 1, right after
                // #GlobalFooter#. For example, [#GlobalFooter#, #A#, #User#] becomes
                // [#GlobalFooter#, #user.FirstName#, #user.LastName#, #user.Username#,
                // #user.Email#, #A#]. InsertRange at index 1 needs at least one item in the list,
                // and the footer from GetVariables provides it.
                case "AzureAppConsentApprovedLetter":
                case "AzureAppConsentApprovalRequestLetter":
                    list.Remove("#User#");
                    list.InsertRange(1, new List<string> { "#user.FirstName#", "#user.LastName#", "#user.Username#", "#user.Email#" });
                    return;
            }
        }

        /// <summary>
        /// Each helper builds a new list on every call, so AddRange copies tokens that no other
        /// call shares. This request set includes #Username#, #Email# and #LinkToApprove#, which
        /// the user notification lacks.
        /// </summary>
        private static List<string> GetPtoApprovalRequestVariables()
            => new()
            {
                "#FirstName#",
                "#Username#",
                "#Email#",
                "#RequestDateTime#",
                "#StartDate#",
                "#EndDate#",
                "#Reason#",
                "#LinkToApprove#"
            };

        /// <summary>
        /// Compared with the request set, this drops the requester identity fields and the approve
        /// link, and adds #IsApproved# and #AuthorizerComment#.
        /// </summary>
        private static List<string> GetPtoApprovalNotificationForUserVariables()
            => new()
            {
                "#FirstName#",
                "#IsApproved#",
                "#RequestDateTime#",
                "#StartDate#",
                "#EndDate#",
                "#Reason#",
                "#AuthorizerComment#"
            };

        /// <summary>
        /// Combines the requester identity tokens with the decision tokens and
        /// #AuthorizerFullName#, ten in all, without #LinkToApprove#.
        /// </summary>
        private static List<string> GetPtoApprovalNotificationForAuthorizersVariables()
            => new()
            {
                "#FirstName#",
                "#Username#",
                "#Email#",
                "#AuthorizerFullName#",
                "#IsApproved#",
                "#RequestDateTime#",
                "#StartDate#",
                "#EndDate#",
                "#Reason#",
                "#AuthorizerComment#"
            };

        /// <summary>
        /// Uses #DateFrom# and #DateTo#, not the #StartDate# and #EndDate# names of the other PTO
        /// lists.
        /// </summary>
        private static List<string> GetApprovedPtoDeletedNotificationVariables()
            => new()
            {
                "#FirstName#",
                "#DisplayName#",
                "#DateFrom#",
                "#DateTo#",
                "#CancellationReason#",
                "#DeletedByDisplayName#",
                "#DeletedDateTime#"
            };

        /// <summary>
        /// Entries are kept exactly as written, casing included, so #User.FirstName# and
        /// #user.UserName# are tokens with different prefixes.
        /// </summary>
        private static List<string> GetUsersNotCheckedInReportVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#GenerationTime#",
                "#TotalNotCheckedIn#",
                "#NotCheckedInUsers#",
                "#HasNotCheckedInUsers#",
                "#-----#",
                "#user.UserName#",
                "#user.Email#",
            };

        /// <summary>
        /// Tokens run from outer to inner collection: #DailyEntries#, then the #dailyEntry.# fields
        /// ending with #dailyEntry.Dates#, then the #dateEntry.# fields.
        /// </summary>
        private static List<string> GetDailyChangeRequestApprovalVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#DailyEntries#",
                "#dailyEntry.FullName#",
                "#dailyEntry.Email#",
                "#dailyEntry.Dates#",
                "#dateEntry.DateForApproval#",
                "#dateEntry.OriginalTotalHours#",
                "#dateEntry.NewTotalHours#",
                "#dateEntry.LinkToApproveTime#"
            };

        /// <summary>
        /// Fifteen tokens. The bulk change request case appends #IsApproved# after them.
        /// </summary>
        private static List<string> GetBulkChangeRequestApprovalEmailForAuthorizerVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#AuthorizerUser.FullName#",
                "#ApprovedEntries#",
                "#entry.FullName#",
                "#entry.Email#",
                "#entry.DateForApproval#",
                "#entry.OriginalTotalHours#",
                "#entry.NewTotalHours#",
                "#entry.CheckIns#",
                "#checkin.TimeForApproval#",
                "#checkin.Customer#",
                "#checkin.Site#",
                "#checkin.Tickets#",
                "#checkin.Reason#",
                "#checkin.Comment#"
            };

        /// <summary>
        /// The six #checkin.# tokens here match those in the two bulk authorizer lists.
        /// </summary>
        private static List<string> GetWeeklyOvertimeApprovalRequestVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#WeeklyOvertimeEntries#",
                "#overtimeEntry.FullName#",
                "#overtimeEntry.Email#",
                "#overtimeEntry.WeekRange#",
                "#overtimeEntry.TotalHours#",
                "#overtimeEntry.OvertimeHours#",
                "#overtimeEntry.LinkToApproveTime#",
                "#overtimeEntry.CheckIns#",
                "#checkin.TimeForApproval#",
                "#checkin.Customer#",
                "#checkin.Site#",
                "#checkin.Tickets#",
                "#checkin.Reason#",
                "#checkin.Comment#"
            };

        /// <summary>
        /// Here the check-in fields use the #entry.# prefix and follow #DayEntry.CheckIns#, not
        /// #checkin.#.
        /// </summary>
        private static List<string> GetWeeklyOvertimeApprovalSummaryVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#RequestUser.FullName#",
                "#RequestUser.Email#",
                "#ManagerUser.FullName#",
                "#OTApproval.WeekRange#",
                "#OTApproval.TotalHours#",
                "#OTApproval.OTHoursOverThreshold#",
                "#IsApproved#",
                "#DayEntry.CheckIns#",
                "#entry.TimeForApproval#",
                "#entry.Customer#",
                "#entry.Site#",
                "#entry.Tickets#",
                "#entry.Reason#",
                "#entry.Comment#"
            };

        /// <summary>
        /// Already contains #IsApproved#, so its switch case appends nothing after this list.
        /// </summary>
        private static List<string> GetBulkWeeklyOvertimeApprovalEmailForAuthorizerVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#ManagerUser.FullName#",
                "#IsApproved#",
                "#ApprovedOvertimeEntries#",
                "#entry.FullName#",
                "#entry.Email#",
                "#entry.WeekRange#",
                "#entry.TotalHours#",
                "#entry.OvertimeHours#",
                "#entry.CheckIns#",
                "#checkin.TimeForApproval#",
                "#checkin.Customer#",
                "#checkin.Site#",
                "#checkin.Tickets#",
                "#checkin.Reason#",
                "#checkin.Comment#"
            };

        /// <summary>
        /// Four tokens. The caller clears the list first, so these are the whole result.
        /// </summary>
        private static List<string> GetTimesheetLockReminderEmployeeVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#UnlockedWeeks#",
                "#week.WeekStart#",
                "#week.WeekEnd#"
            };

        /// <summary>
        /// #NotLockedWeekUsers.Count# and #NotLockedWeekUsers# are separate tokens, and both are
        /// offered.
        /// </summary>
        private static List<string> GetTimesheetLockSummaryWeeklyVariables()
            => new List<string>
            {
                "#User.FirstName#",
                "#RunDate#",
                "#HasUnlockedWeeks#",
                "#NotLockedWeekUsers#",
                "#NotLockedWeekUsers.Count#",
                "#userEntry.User.UserName#",
                "#userEntry.User.Email#",
                "#userEntry.UnlockedWeeks#",
                "#week.WeekStart#",
                "#week.WeekEnd#"
            };

        /// <summary>
        /// Maps a settings name to the model class whose public properties become tokens, or
        /// returns null when no case matches. A nameof case compiles to the type's simple name, so
        /// case nameof(AccountSummaryLetter) matches the string "AccountSummaryLetter". C# rejects
        /// duplicate case labels, so each settings name resolves to at most one type, while several
        /// names may share a type.
        /// </summary>
        private static Type? GetEmailTemplateType(string settingsName)
        {
            switch (settingsName)
            {
                // direct matches (modelName === SettingsName)
                case nameof(AccountSummaryLetter): return typeof(AccountSummaryLetter);
                case nameof(AccountSelfCreatedLetter): return typeof(AccountSelfCreatedLetter);
                case nameof(AccountSelfCreatedApproveLetter): return typeof(AccountSelfCreatedApproveLetter);
                case nameof(AccountSelfCreatedInviteLetter): return typeof(AccountSelfCreatedInviteLetter);
                case nameof(AccountSelfCreatedRejectionLetter): return typeof(AccountSelfCreatedRejectionLetter);
                case nameof(ApprovedRequestForItemViewLetter): return typeof(ApprovedRequestForItemViewLetter);
                case nameof(ExpiringCertificatesNotificationLetter): return typeof(ExpiringCertificatesNotificationLetter);
                case nameof(RequestForItemViewLetter): return typeof(RequestForItemViewLetter);

                // name-based matches (model name differs from settings name)
                case "AzurePlanUtilizationRecordsUpdateLetter":
                case "PasswordChangesPandingReportLetter":
                    return typeof(AzureUtilizationRecordsCollectorLetter);

                case nameof(AzureSystemwideLimitWarningLetter): return typeof(AzureSystemwideLimitWarningLetter);

                case "M365BackupProtectionAlertLetter": return typeof(M365BackupProtectionAlertLetter);

                // The warning and exceed budget names both resolve to AzureBudgetLetter and so get
                // identical tokens.
                case "AzureBudgetWarningLetter":
                case "AzureBudgetExceedLetter":
                    return typeof(AzureBudgetLetter);

                // Three user import and sync names share UsersLogInfoLetter.
                case "AADUsersImportLetter":
                case "SyncUsersWithO365Letter":
                case "ChangeO365ServicePlansLetter":
                    return typeof(UsersLogInfoLetter);

                case "ChangeOffice365Licenses": return typeof(AuditLogLetter);
                case "AssignOffice365License": return typeof(AssignLicenseToUsersLetter);

                case "MSCloudAgreementAcceptedLetter": return typeof(CloudAgreementAcceptanceLetter);
                case "MSCloudAgreementReportLetter": return typeof(CloudAgreementAcceptanceReportLetter);
                case "MSCloudAgreementLetter": return typeof(CloudAgreementLetter);

                case "SettingsBackupReportEmailTemplate": return typeof(BackupReportNotificationsLetter);
                case "AzureBackupReportLetter": return typeof(AzureBackupReportNotificationsLetter);

                case "CloudFoldersOverageReportLetter": return typeof(AzureUtilizationRecordsCollectorLetter);

                case "ManyUsernamesLoginFailMessage": return typeof(ManyUsernamesLoginMessage);

                case "PackageSummaryLetter": return typeof(PackageSummaryLetter);
                case "PasswordReminderLetter": return typeof(PasswordReminderLetter);
                case "PeerInvitationLetter": return typeof(PeerInvitationLetter);
                case "PeerPasswordChangedLetter": return typeof(PeerPasswordChangedLetter);
                case "PeerPasswordExpirationLetter": return typeof(PeerPasswordExpirationLetter);
                case "PeerTwoFactorCodeLetter": return typeof(PeerTwoFactorCodeLetter);

                // The login failure and success names share WebDevLoginMessage.
                case "WebDevLoginFailMessage":
                case "WebDevLoginSuccessMessage":
                    return typeof(WebDevLoginMessage);

                case "AzureConsumedReportLetter": return typeof(AzureConsumedReportLetter);
                case "AzureAggregatedConsumptionReportLetter": return typeof(AzureAggregatedConsumptionReportLetter);

                // The create and remove domain service names both resolve to the create
                // notification model.
                case "AzureDomainServiceCreateNotificationLetter":
                case "AzureDomainServiceRemoveNotificationLetter":
                    return typeof(AzureDomainServiceCreateNotificationLetter);

                case "AzureAlertRulesSyncTaskLetter": return typeof(AzureAlertRulesSyncLetter);
                case "RepairOneDriveShortcutsLetter": return typeof(RepairOneDriveShortcutsReportLetter);

                // Seven task report names share InfoMessagesLetter and therefore get identical
                // token lists.
                case "AzureAdvisorRecommendationsLetter":
                case "MailboxAccountsMaintenanceLetter":
                case "O365SubscriptionsExpirationReportLetter":
                case "MosO365CredentialsRegenerateLetter":
                case "AADSyncTaskLetter":
                case "UltiProSyncTaskLetter":
                case "AzureAppsReportLetter":
                    return typeof(InfoMessagesLetter);

                case "AzureGdapAdminRelationshipsChecking": return typeof(GdapAdminRelationshipsCheckingLetter);
                case nameof(AdminRelationshipInvitationLetter): return typeof(AdminRelationshipInvitationLetter);
                case nameof(AzureAppConsentApprovalRequestLetter): return typeof(AzureAppConsentApprovalRequestLetter);
                case nameof(AzureAppConsentApprovedLetter): return typeof(AzureAppConsentApprovedLetter);

                // Three payment outcome names share EcommercePaymentLetter.
                case "SettingsEcommerceEmailTemplatePaymentSuccess":
                case "SettingsEcommerceEmailTemplatePaymentFailed":
                case "SettingsEcommerceEmailTemplatePackageSuspended":
                    return typeof(EcommercePaymentLetter);

                case "SettingsEcommerceEmailTemplateFailedCharges": return typeof(ChargesLetter);
                case nameof(AccountStatementLetter): return typeof(AccountStatementLetter);
                case "SettingsEcommerceEmailTemplateInvoices": return typeof(EcommerceInvoicesLetter);
                case "SettingsEcommerceEmailTemplateCreditLimitExceed": return typeof(EcommerceCreditLimitExceedLetter);
                case "SettingsEcommerceEmailTemplateAllSuspended": return typeof(EcommerceSubscriptionsSuspendLetter);

                // The added, add-on and cancelled subscription names share
                // EcommerceSubscriptionLetter.
                case "EcommerceSubscriptionAddedLetter":
                case "EcommerceAddonAddedLetter":
                case "EcommerceSubscriptionCancelledLetter":
                    return typeof(EcommerceSubscriptionLetter);

                case "EcommerceTermChangedLetter": return typeof(EcommerceSubscriptionChangeLetter);
                case "MailChimpSyncReportLetter": return typeof(MailchimpSyncReportLetter);
                case "AzureRemoveExpiredGuestUsersLetter": return typeof(RemoveExpiredGuestUsersLetter);

                case "AzureTransitionToAzurePlanLetter":
                    return typeof(AzureTransitionToAzurePlanLetter);

                case "QmthProgramReportLetter":
                case "QmthReportNotCompliantAccountsLetter":
                    return typeof(QmthProgramReportLetter);

                case nameof(RemoveUsersArchivesLetter): return typeof(RemoveUsersArchivesLetter);
                case nameof(MailboxArchiveResultMessage): return typeof(MailboxArchiveResultMessage);
                case nameof(PasswordNeverExpiresUsersReportTaskLetter): return typeof(PasswordNeverExpiresUsersReportTaskLetter);
                case nameof(CreatePersonalFolder): return typeof(CreatePersonalFolder);
                case nameof(DevicesMissingUpdatesLetter): return typeof(DevicesMissingUpdatesLetter);
                case nameof(DevicesReportLetter): return typeof(DevicesReportLetter);
                case nameof(SharePointOnlinePermReportLetter): return typeof(SharePointOnlinePermReportLetter);
                // Both domain expiration names resolve to one type, and ApplySpecialCases then
                // appends the same two MX tokens to each.
                case "DomainExpirationLetter": return typeof(DomainExpirationLetter);
                case "DomainExpirationLetterCustomerLevel": return typeof(DomainExpirationLetter);
                case nameof(DomainLookupLetter): return typeof(DomainLookupLetter);

                // Three report names share OrganizationUsersReportTaskLetter.
                case "OrganizationUsersReportSummaryLetter":
                case "ExchangeOnlineDistributionListsReportLetter":
                case "ExchangeDistributionListsReportLetter":
                    return typeof(OrganizationUsersReportTaskLetter);

                case nameof(CustomersQuotasReportLetter): return typeof(CustomersQuotasReportLetter);
                case "InactiveUserAdminNotificationLetter": return typeof(InactiveAdminUserNotificationLetter);
                case nameof(InactiveUserNotificationLetter): return typeof(InactiveUserNotificationLetter);
                case nameof(LetsEncryptRenewalNotificationLetter): return typeof(LetsEncryptRenewalNotificationLetter);
                case nameof(LetsEncryptRenewalAdminNotificationLetter): return typeof(LetsEncryptRenewalAdminNotificationLetter);
                case nameof(MissingO365UserAdminNotificationLetter): return typeof(MissingO365UserAdminNotificationLetter);
                case nameof(MissingO365UserNotificationLetter): return typeof(MissingO365UserNotificationLetter);

                case nameof(OrganizationMaxPasswordAgeReportTaskLetter): return typeof(OrganizationMaxPasswordAgeReportTaskLetter);

                // Six names share UserVerificationLetter.
                case "UserPasswordResetReminderLetter":
                case "UserPasswordExpirationLetter":
                case "UserVerificationLetter":
                case "O365UserNotificationLetter":
                case "UserPeerPasswordResetLetter":
                case "OrganizationUserPasswordRequestLetter":
                    return typeof(UserVerificationLetter);

                case nameof(UserVerificationPinCodeLetter): return typeof(UserVerificationPinCodeLetter);
                case nameof(UserVerificationNotificationLetter): return typeof(UserVerificationNotificationLetter);
                case "UserPasswordResetLetter": return typeof(UserPasswordLetter);
                case "DeleteAccountFailMessage": 
                case "DeleteAccountSuccessMessage": 
                    return typeof(DeleteAccountMessage);
                case nameof(AccountRestoreResultMessage): return typeof(AccountRestoreResultMessage);
                case "DeleteMailboxFailMessage": 
                case "DeleteMailboxSuccessMessage": 
                    return typeof(DeleteMailboxMessage);
                case nameof(UserPasswordResetPincodeLetter): return typeof(UserPasswordResetPincodeLetter);
                case "CreateUserFinishedWithErrorsLetter": 
                case "CreateUserSuccessLetter": 
                    return typeof(OrganizationCreateNewUser);
                case nameof(ExchangeMailboxSetupLetter): return typeof(ExchangeMailboxSetupLetter);
                case nameof(OrganizationUserSummaryLetter): return typeof(OrganizationUserSummaryLetter);
                case nameof(RDSSetupLetter): return typeof(RDSSetupLetter);
                case "OrganizationPasswordChangesPandingReportLetter": return typeof(PasswordChangesPandingReportLetter);
                case "CloudFilesCheckupReportLetter":
                case "OrganizationCloudFilesCheckupReportLetter":
                    return typeof(OrganizationCloudFilesCheckupReportLetter);

                case nameof(EmsComplianceReportLetter): return typeof(EmsComplianceReportLetter);
                case nameof(EmsComplianceReportLetterCustomerLevel): return typeof(EmsComplianceReportLetterCustomerLevel);

                case "UserMfaNotConfiguredWarningLetter":
                case "DomainExpiringNotificationDisabledLetterCustomerLevel":
                    return typeof(UserMfaNotConfiguredWarningLetter);

                case nameof(SpaceAddonsHistoryNotificationLetter): return typeof(SpaceAddonsHistoryNotificationLetter);
                case "AssignNewOneDriveOwner": return typeof(NewOneDriveOwnerMessage);
                case nameof(DocumentationsPasswordsListViewLetter): return typeof(DocumentationsPasswordsListViewLetter);

                case "EmptyDistributionListsLetter":
                case "EmptyDistributionListsLetterCustomerLevel":
                case "EmptyDistributionListsLetterGroupManagerLevel":
                    return typeof(EmptyDistributionListsLetter);

                case nameof(DevicesLocalUsersLetter): return typeof(DevicesLocalUsersLetter);
                case nameof(PrivilegedAccessRequestLetter): return typeof(PrivilegedAccessRequestLetter);
                case nameof(PrivilegedAccessRequestReplyLetter): return typeof(PrivilegedAccessRequestReplyLetter);
                case nameof(PAMRequestCreationConfirmLetter): return typeof(PAMRequestCreationConfirmLetter);
                case nameof(PAMRequestReviewedAuthorizerLetter): return typeof(PAMRequestReviewedAuthorizerLetter);
                case nameof(DocRequestItemAccessPinLetter): return typeof(DocRequestItemAccessPinLetter);

                // Four task names share TaskResultInformationLetter.
                case "AzurePlanSuspendAfterCancelLetter":
                case "ImportNewCommerceOffersLetter":
                case "AzureChangeSubscriptionFriendlyNameLetter":
                case "RemoveCustomersPartnerRelationshipLetter":
                    return typeof(TaskResultInformationLetter);

                case "UnifiedAuditLogReportLetter":
                case "UnifiedAuditLogReportLetterCustomerLevel":
                    return typeof(UnifiedAuditLogReportLetter);

                case nameof(SetLocationForMultipleUsersCompleteLetter): return typeof(SetLocationForMultipleUsersCompleteLetter);
                case nameof(EnableMailboxArchiveCompleteLetter): return typeof(EnableMailboxArchiveCompleteLetter);

                // The customer-level string and the nameof form both resolve to
                // GoogleDomainSharedContactsSyncTaskLetter.
                case "GoogleDomainSharedContactsSyncTaskLetterCustomerLevel":
                case nameof(GoogleDomainSharedContactsSyncTaskLetter):
                    return typeof(GoogleDomainSharedContactsSyncTaskLetter);

                // Four WordPress install outcome names share WebSiteNotificationLetter.
                case "InstallWordpressFailAdminLetter":
                case "InstallWordpressSuccessAdminLetter":
                case "InstallWordpressSuccessLetter":
                case "InstallWordpressFailLetter":
                    return typeof(WebSiteNotificationLetter);

                case nameof(CheckWebSiteAvailabilityLetter): return typeof(CheckWebSiteAvailabilityLetter);
                case nameof(ConnectWiseSyncTaskLetter): return typeof(ConnectWiseSyncTaskLetter);
                case nameof(ConnectWiseAzureSearchSyncTaskLetter): return typeof(ConnectWiseAzureSearchSyncTaskLetter);

                case "GlobalQuarantineReportLetter":
                case "GlobalQuarantineReportLetterCustomerLevel":
                    return typeof(GlobalQuarantineReportLetter);

                case nameof(ServiceDeskConnectWiseSyncTaskLetter): return typeof(ServiceDeskConnectWiseSyncTaskLetter);
                case nameof(ServiceDeskConnectWiseSyncTaskLetterCustomerLevel): return typeof(ServiceDeskConnectWiseSyncTaskLetterCustomerLevel);
                case "CustomerSnapshotDefaultTemplate": return typeof(CustomerSnapshotReportLetter);
                case nameof(OrphanedAdUsersLetter): return typeof(OrphanedAdUsersLetter);
                case nameof(AddManagerAsMemberOfEmptyGroupLetter): return typeof(AddManagerAsMemberOfEmptyGroupLetter);
                case "FtpInactivityReportDefaultTemplate": return typeof(FtpInactivityReportLetter);
                case "DeviceConnectionAlertsDefaultTemplate": return typeof(DeviceConnectionAlertsLetter);
                case "ScheduledTasksReportDefaultTemplate": return typeof(ScheduledTasksReportLetter);

                case nameof(AssignGlobalAdminNotificationLetter): return typeof(AssignGlobalAdminNotificationLetter);
                case nameof(PartnerInvitationLetter): return typeof(PartnerInvitationLetter);
                case nameof(MailboxesSpaceReportCustomerLetter): return typeof(MailboxesSpaceReportCustomerLetter);
                case nameof(AssetDispositionUpdateReport): return typeof(AssetDispositionUpdateReport);

                case "SecurityGroupsReportSuccessNotificationLetter":
                    return typeof(SecurityGroupsReportSuccessTaskLetter);

                case "SecurityGroupsReportFailedNotificationLetter":
                    return typeof(SecurityGroupsReportFailedTaskLetter);

                // For the names from here down to TimesheetLockSummaryWeekly, apart from
                // RepairCloudFoldersLetter, ApplySpecialCases replaces the reflected tokens with
                // fixed lists. Editing these models does not change the tokens offered for them.
                case "UserCheckedIn":
                    return typeof(UserCheckedInLetter);

                case "UserCheckedOut":
                    return typeof(UserCheckedOutLetter);

                case "CheckOutReminderOver8Hours":
                    return typeof(CheckOutReminderOver8HoursLetter);

                case "NoCheckoutSummaryOverNHours":
                    return typeof(NoCheckoutSummaryLetter);

                // Four change request names share ApprovalNotificationLetter.
                case "DailyChangeRequestApprovalEmail":
                case "DailyChangeRequestApprovalEmailForUser":
                case "DailyChangeRequestApprovalEmailForAuthorizer":
                case "BulkChangeRequestApprovalEmailForAuthorizer":
                    return typeof(ApprovalNotificationLetter);

                case "RepairCloudFoldersLetter":
                case "WeeklyOvertimeApprovalRequest":
                    return typeof(WeeklyOvertimeApprovalRequestNotificationForManager);

                case "WeeklyOvertimeApprovalSummary":
                    return typeof(WeeklyOvertimeApprovalNotificationSummaryForAuthorizers);

                // nameof here yields "BulkWeeklyOvertimeApprovalEmailForAuthorizer", the same
                // string the special-case switches test for this template.
                case nameof(BulkWeeklyOvertimeApprovalEmailForAuthorizer):
                    return typeof(BulkWeeklyOvertimeApprovalEmailForAuthorizer);

                case "UsersNotCheckedInReport":
                    return typeof(UsersNotCheckedInReportLetter);

                case "ApprovedPtoDeletedNotification":
                    return typeof(ApprovedPtoDeletedNotificationInfo);

                case "TimesheetLockReminderEmployee":
                    return typeof(TimesheetLockReminderEmployeeLetter);

                case "TimesheetLockSummaryWeekly":
                    return typeof(TimesheetLockSummaryWeeklyLetter);

                case "GuestUsersReportSuccessNotificationLetter":
                    return typeof(GuestUsersReportSuccessTaskLetter);

                case "WindowsAgentReportDefaultTemplate": return typeof(WingowsAgentReportLetter);
                case nameof(AutomationActiveUserRequestNotificationLetter):
                    return typeof(AutomationActiveUserRequestNotificationLetter);

                case nameof(AutomationActiveUserRequestDecisionNotificationLetter):
                    return typeof(AutomationActiveUserRequestDecisionNotificationLetter);

                case nameof(AutomationActiveUserRequestOutcomeNotificationLetter):
                    return typeof(AutomationActiveUserRequestOutcomeNotificationLetter);

                case nameof(SkillsetUpdateRequestInvitationLetter):
                    return typeof(SkillsetUpdateRequestInvitationLetter);

                case nameof(SkillsetUpdateRequestNotificationForAuthorizersLetter):
                    return typeof(SkillsetUpdateRequestNotificationForAuthorizersLetter);

                case nameof(SkillsetUpdateRequestApprovalStatusForAuthorizersLetter):
                    return typeof(SkillsetUpdateRequestApprovalStatusForAuthorizersLetter);

                case nameof(SkillsetUpdateRequestDecisionForPeerLetter):
                    return typeof(SkillsetUpdateRequestDecisionForPeerLetter);

                case nameof(SkillsetSelfAssessmentOverdueReportLetter):
                    return typeof(SkillsetSelfAssessmentOverdueReportLetter);

                case nameof(NewTeamMemberActivationNoticeLetter):
                    return typeof(NewTeamMemberActivationNoticeLetter);
                case nameof(ActiveUserRolesComplianceReportLetter):
                    return typeof(ActiveUserRolesComplianceReportLetter);
                case nameof(PstEDiscoverySearchResultLetter):
                    return typeof(PstEDiscoverySearchResultLetter);
            }

            // Every unmatched name ends here, including WinAgentLogs and the three
            // PtoRequestApprovalNotification names, which get their tokens only from
            // ApplySpecialCases.
            return null;
        }
    }
}
