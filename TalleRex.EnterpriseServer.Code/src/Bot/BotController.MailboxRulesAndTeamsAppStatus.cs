/*
 * Builds an Excel workbook that lists mailbox rules one row per rule, and reports whether the
 * configured Teams app is installed in an organization's tenant and whether it is older than the
 * uploaded manifest. The report path produces a header row first, then one row per rule. It
 * carries a single column-width list from the header through every row into the final workbook
 * call. The status path reads the organization, its Microsoft 365 settings and the owner's bot
 * policy in that order, failing early if the policy is incomplete. It then asks the Microsoft
 * Online Services provider for the installed version.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;

namespace TalleRex.EnterpriseServer.Code.Bot
{

    public partial class BotController : IBotController
    {
        #region Content Generation
        /// <summary>
        /// Generate Excel file from the list of mailbox rules
        /// </summary>
        public byte[] GetMailboxRulesReport(List<ExchangeOnlineMailboxRuleInstance> rules)
        {
            // Create cell formatter
            var cf = _exchangeServerController.GetSimpleGraphics(GraphicsUnit.Pixel);
            // The graphics object and font are created once and passed to every row builder, so
            // header and data cells are measured against the same settings.
            var sf = _exchangeServerController.GetSimpleFont();

            // Create headers row
            var columnsHeaders = new List<string>
            {
                "MailboxRuleID", "MailboxRuleName", "ItemId", "AddToNewMailboxesAutomatically",
                "ValidateOnly", "AlwaysDeleteOutlookRulesBlob", "ApplyCategory",
                "ApplySystemCategory", "BodyContainsWords", "Confirm", "CopyToFolder",
                "DeleteMessage", "DeleteSystemCategory", "DomainController",
                "ExceptIfBodyContainsWords", "ExceptIfFlaggedForAction", "ExceptIfFrom",
                "ExceptIfFromAddressContainsWords", "ExceptIfFromSubscription",
                "ExceptIfHasAttachment", "ExceptIfHasClassification",
                "ExceptIfHeaderContainsWords", "ExceptIfMessageTypeMatches",
                "ExceptIfMyNameInCcBox", "ExceptIfMyNameInToBox", "ExceptIfMyNameInToOrCcBox",
                "ExceptIfMyNameNotInToBox", "ExceptIfReceivedAfterDate",
                "ExceptIfReceivedBeforeDate", "ExceptIfRecipientAddressContainsWords",
                "ExceptIfSentOnlyToMe", "ExceptIfSentTo", "ExceptIfSubjectContainsWords",
                "ExceptIfSubjectOrBodyContainsWords", "ExceptIfWithImportance",
                "ExceptIfWithinSizeRangeMaximum", "ExceptIfWithinSizeRangeMinimum",
                "ExceptIfWithSensitivity", "FlaggedForAction", "Force",
                "ForwardAsAttachmentTo", "ForwardTo", "From",
                "FromAddressContainsWords", "FromSubscription", "HasAttachment",
                "HasClassification", "HeaderContainsWords", "MarkAsRead",
                "MarkImportance", "MessageTypeMatches", "MoveToFolder",
                "MyNameInCcBox", "MyNameInToBox", "MyNameInToOrCcBox",
                "MyNameNotInToBox", "PinMessage", "ReceivedAfterDate",
                "ReceivedBeforeDate", "RecipientAddressContainsWords", "RedirectTo",
                "SendTextMessageNotificationTo", "SentOnlyToMe", "SentTo",
                "StopProcessingRules", "SubjectContainsWords",
                "SubjectOrBodyContainsWords", "WhatIf", "WithImportance",
                "WithinSizeRangeMaximum", "WithinSizeRangeMinimum", "WithSensitivity",
                "Comments", "IsGlobal", "IsExchangeGlobalRule", "Enabled",
                "AccountName", "Identity", "Priority", "IsFromTemplate"
            };

            // Row indexes are 1-based, and the header claims index 1 through the post-increment.
            // With two rules, the data rows get indexes 2 and 3.
            uint rowIndex = 1;

            // The widths list returned for the header is the one that later goes to
            // GenerateExcelReportGeneral. Each data row's widths are combined into it.
            Row headerRow = _exchangeServerController.SingleRow(cf, sf, out List<double> widths, rowIndex++,
                columnsHeaders.ToArray());

            // Create rows
            var excelRows = new List<Row>();

            // An empty rule list still produces a workbook, containing only the header row.
            foreach (ExchangeOnlineMailboxRuleInstance rule in rules)
            {
                // Values must be added in exactly the order of columnsHeaders. A skipped or
                // reordered Add shifts every later value under the wrong header.
                List<string> rowValues = new List<string>();

                // Reference types fall back to an empty string so a missing value yields an empty
                // cell rather than an exception. Value types are written with ToString, so
                // booleans appear as "True" or "False".
                rowValues.Add(rule.MailboxRuleID.ToString());
                rowValues.Add(rule.MailboxRuleName ?? string.Empty);
                rowValues.Add(rule.ItemId?.ToString() ?? string.Empty);
                rowValues.Add(rule.AddToNewMailboxesAutomatically.ToString());
                rowValues.Add(rule.ValidateOnly.ToString());
                rowValues.Add(rule.AlwaysDeleteOutlookRulesBlob.ToString());
                rowValues.Add(rule.ApplyCategory ?? string.Empty);
                rowValues.Add(rule.ApplySystemCategory ?? string.Empty);
                rowValues.Add(rule.BodyContainsWords ?? string.Empty);
                rowValues.Add(rule.Confirm.ToString());
                rowValues.Add(rule.CopyToFolder ?? string.Empty);
                rowValues.Add(rule.DeleteMessage.ToString());
                rowValues.Add(rule.DeleteSystemCategory ?? string.Empty);
                rowValues.Add(rule.DomainController ?? string.Empty);
                rowValues.Add(rule.ExceptIfBodyContainsWords ?? string.Empty);
                // Nullable values use ?. so an unset value becomes an empty cell instead of text.
                rowValues.Add(rule.ExceptIfFlaggedForAction?.ToString() ?? string.Empty);
                rowValues.Add(rule.ExceptIfFrom ?? string.Empty);
                rowValues.Add(rule.ExceptIfFromAddressContainsWords ?? string.Empty);
                rowValues.Add(rule.ExceptIfFromSubscription ?? string.Empty);
                rowValues.Add(rule.ExceptIfHasAttachment.ToString());
                rowValues.Add(rule.ExceptIfHasClassification ?? string.Empty);
                rowValues.Add(rule.ExceptIfHeaderContainsWords ?? string.Empty);
                rowValues.Add(rule.ExceptIfMessageTypeMatches?.ToString() ?? string.Empty);
                rowValues.Add(rule.ExceptIfMyNameInCcBox.ToString());
                rowValues.Add(rule.ExceptIfMyNameInToBox.ToString());
                rowValues.Add(rule.ExceptIfMyNameInToOrCcBox.ToString());
                rowValues.Add(rule.ExceptIfMyNameNotInToBox.ToString());
                // Dates are shifted to the server's local time zone and written in the general "G"
                // pattern, so the text depends on the current culture, for example month/day
                // order.
                rowValues.Add(rule.ExceptIfReceivedAfterDate?.ToLocalTime().ToString("G") ?? string.Empty);
                rowValues.Add(rule.ExceptIfReceivedBeforeDate?.ToLocalTime().ToString("G") ?? string.Empty);
                rowValues.Add(rule.ExceptIfRecipientAddressContainsWords ?? string.Empty);
                rowValues.Add(rule.ExceptIfSentOnlyToMe.ToString());
                rowValues.Add(rule.ExceptIfSentTo ?? string.Empty);
                rowValues.Add(rule.ExceptIfSubjectContainsWords ?? string.Empty);
                rowValues.Add(rule.ExceptIfSubjectOrBodyContainsWords ?? string.Empty);
                rowValues.Add(rule.ExceptIfWithImportance?.ToString() ?? string.Empty);
                rowValues.Add(rule.ExceptIfWithinSizeRangeMaximum?.ToString() ?? string.Empty);
                rowValues.Add(rule.ExceptIfWithinSizeRangeMinimum?.ToString() ?? string.Empty);
                rowValues.Add(rule.ExceptIfWithSensitivity?.ToString() ?? string.Empty);
                rowValues.Add(rule.FlaggedForAction?.ToString() ?? string.Empty);
                rowValues.Add(rule.Force.ToString());
                rowValues.Add(rule.ForwardAsAttachmentTo ?? string.Empty);
                rowValues.Add(rule.ForwardTo ?? string.Empty);
                rowValues.Add(rule.From ?? string.Empty);
                rowValues.Add(rule.FromAddressContainsWords ?? string.Empty);
                rowValues.Add(rule.FromSubscription ?? string.Empty);
                rowValues.Add(rule.HasAttachment.ToString());
                rowValues.Add(rule.HasClassification ?? string.Empty);
                rowValues.Add(rule.HeaderContainsWords ?? string.Empty);
                rowValues.Add(rule.MarkAsRead.ToString());
                rowValues.Add(rule.MarkImportance?.ToString() ?? string.Empty);
                rowValues.Add(rule.MessageTypeMatches?.ToString() ?? string.Empty);
                rowValues.Add(rule.MoveToFolder ?? string.Empty);
                rowValues.Add(rule.MyNameInCcBox.ToString());
                rowValues.Add(rule.MyNameInToBox.ToString());
                rowValues.Add(rule.MyNameInToOrCcBox.ToString());
                rowValues.Add(rule.MyNameNotInToBox.ToString());
                rowValues.Add(rule.PinMessage.ToString());
                rowValues.Add(rule.ReceivedAfterDate?.ToLocalTime().ToString("G") ?? string.Empty);
                rowValues.Add(rule.ReceivedBeforeDate?.ToLocalTime().ToString("G") ?? string.Empty);
                rowValues.Add(rule.RecipientAddressContainsWords ?? string.Empty);
                rowValues.Add(rule.RedirectTo ?? string.Empty);
                rowValues.Add(rule.SendTextMessageNotificationTo ?? string.Empty);
                rowValues.Add(rule.SentOnlyToMe.ToString());
                rowValues.Add(rule.SentTo ?? string.Empty);
                rowValues.Add(rule.StopProcessingRules.ToString());
                rowValues.Add(rule.SubjectContainsWords ?? string.Empty);
                rowValues.Add(rule.SubjectOrBodyContainsWords ?? string.Empty);
                rowValues.Add(rule.WhatIf.ToString());
                rowValues.Add(rule.WithImportance?.ToString() ?? string.Empty);
                rowValues.Add(rule.WithinSizeRangeMaximum?.ToString() ?? string.Empty);
                rowValues.Add(rule.WithinSizeRangeMinimum?.ToString() ?? string.Empty);
                rowValues.Add(rule.WithSensitivity?.ToString() ?? string.Empty);
                rowValues.Add(rule.Comments ?? string.Empty);
                rowValues.Add(rule.IsGlobal.ToString());
                rowValues.Add(rule.IsExchangeGlobalRule.ToString());
                rowValues.Add(rule.Enabled.ToString());
                rowValues.Add(rule.AccountName ?? string.Empty);
                rowValues.Add(rule.Identity ?? string.Empty);
                rowValues.Add(rule.Priority.ToString());
                rowValues.Add(rule.IsFromTemplate.ToString());

                // Data rows use the multi-line variant while the header uses SingleRow, and each
                // row takes the next index from the shared counter.
                Row transportRuleRow = _exchangeServerController.SingleRowMultiLineCellValues(
                    cf, sf, out List<double> rowWidths, rowIndex++,
                    rowValues.ToArray());

                // Merging after every row keeps the final width list reflecting all rows passed
                // through MergeColumnInfo, not only the header.
                _exchangeServerController.MergeColumnInfo(widths, rowWidths);

                excelRows.Add(transportRuleRow);
            }

            // The header, the data rows in input order and the merged widths are handed over
            // together under the sheet title "Mailbox Rules".
            return _exchangeServerController.GenerateExcelReportGeneral("Mailbox Rules", headerRow, excelRows.ToArray(), widths);
        }
        #endregion

        #region Teams Management
        /// <summary>
        /// Retrieves the installation status of the Bot app in the specified organization.
        /// </summary>
        /// <param name="itemId">Organization ID</param>
        /// <returns>
        /// <see cref="TeamsAppInstallationStatus"/> containing version and deployment status.
        /// If not installed, returns an instance with null values.
        /// </returns>
        public TeamsAppInstallationStatus GetTeamsAppInstallationStatus(int itemId)
        {
            // The using declaration keeps the task open for the whole method and disposes it on
            // every exit, including the early returns and the thrown exceptions below.
            using var _ = _taskManager.StartTask("BOT", "GetTeamsAppInstallationStatus", itemId);

            var org = _organizationController.GetOrganization(itemId);

            var orgMso = _organizationController.GetOrganizationO365Settings(itemId);

            // The bot policy is read from the settings of the organization's owning user, not from
            // the organization itself.
            var us = _userController.GetUserSettings(org.UserId, UserSettings.BOT_POLICY);
            if (us == null)
            {
                _taskManager.Write($"Bot Policy Settings: Not Found.");
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            // The manifest ID is the key the provider uses to find the app in the tenant, so a
            // blank or whitespace value stops the call with an exception.
            var manifestId = us[UserSettings.BOT_POLICY_APP_MANIFEST_ID];
            if (string.IsNullOrWhiteSpace(manifestId))
            {
                _taskManager.Write($"Get Manifest Id: Not Found.");
                throw new InvalidOperationException("Please put Manifest Id Settings -> Policies -> Bot policy");
            }

            // The locally recorded manifest version is the baseline for the comparison below. It
            // must be present, and it must parse as System.Version inside the try block.
            var localVer = us[UserSettings.BOT_POLICY_APP_MANIFEST_VERSION];
            if (string.IsNullOrWhiteSpace(localVer))
            {
                _taskManager.Write($"Get Manifest Version: Not Found.");
                throw new InvalidOperationException("Please upload Manifest file -> Policies -> Bot policy");
            }

            // A service ID of 0 means the hosting package has no Microsoft Online Services
            // service. That case returns an empty status with a warning instead of throwing,
            // unlike the policy checks above.
            var serviceId = _microsoftOnlineServicesController.GetMosServiceId(org.PackageId);
            if (serviceId == 0)
            {
                _taskManager.WriteWarning($"Microsoft Online Services Service is not installed.");
                return new TeamsAppInstallationStatus();
            }

            var h = _microsoftOnlineServicesController.GetMicrosoftOnlineServices(serviceId, itemId);

            TeamsAppInstallationStatus res;


            try
            {
                // "D" formats the tenant GUID as 32 hex digits in hyphenated groups. A null
                // TenantId passes null to the provider.
                var tenantId = orgMso.TenantId?.ToString("D");
                // Only the installed state comes from the provider. LocalVersion is filled in here
                // so callers can see both versions side by side.
                res = h.GetTeamsAppInstallationStatus(tenantId, manifestId);
                res.LocalVersion = localVer;

                // When the provider reports no installed version, NeedUpdate is left as the
                // provider returned it and no comparison is made.
                if (res.InstalledVersion != null)
                {
                    // global:: pins the BCL Version type regardless of any other Version name in
                    // scope. Parsing compares components numerically, so installed "1.2.0" against
                    // local "1.10.0" gives 2 < 10 and sets NeedUpdate to true, where a string
                    // comparison would not.
                    var installedVer = new global::System.Version(res.InstalledVersion);
                    var localVerObj = new global::System.Version(localVer);

                    // CompareTo returns zero for equal versions and a negative value when the
                    // installed version is older.
                    int cmp = installedVer.CompareTo(localVerObj);
                    if (cmp == 0)
                    {
                        res.NeedUpdate = false;
                        _taskManager.Write($"The Teams app is up to date in tenant {tenantId}.");
                    }
                    else
                    {
                        // A newer installed version (cmp > 0) falls through, so NeedUpdate keeps
                        // whatever value the provider set.
                        if (cmp < 0)
                        {
                            res.NeedUpdate = true;
                            _taskManager.Write($"The installed version is older than the manifest version in Tenant {tenantId}.");
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure inside the try, whether from the provider or from a version string
                // that does not parse, is swallowed and replaced by a new default status. Nothing
                // is written to the task log in this case.
                res = new TeamsAppInstallationStatus();
            }


            // The result is either the provider's status with LocalVersion and possibly NeedUpdate
            // set, or the default instance from the catch block.
            return res;
        }
        #endregion
    }
}
