/*
 * Decides whether to send the admin summary letter after a ConnectWise sync run, builds the Excel
 * reports for the letter and mails them. Three guards run first, in order: all notifications
 * disabled, no recipient address, and the user's mail template switched off. Each guard logs to
 * the task manager and returns before any report is built. Contact and ticket reports are then
 * generated from the same reportData list, uploaded to blob storage and added to one attachment
 * list. Per-category counts from reportData fill the mail template, and any exception is logged
 * rather than passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Core;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using Microsoft.Graph.Models;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
	public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Takes the settings of the sync run and the per-run report data, and produces at most one
        /// email to inputData.EmailAddressToNotify.
        /// </summary>
        private async Task GenerateReportsAndSendLetterForAdminAsync(
            UserInfo user,
            ConnectWiseSyncTaskInputDataModel inputData,
            List<ConnectWiseSyncTaskReportData> reportData)
        {
            // The try covers every step, including report generation, upload and sending, so the
            // caller never sees a failure from this method.
            try
            {
                //Check if notifications are disabled
                if (inputData.DisableAllNotifications)
                {
                    // This flag is checked first, so when it is set nothing else is read, not even
                    // the recipient address or the template.
                    _taskManager.Write("Notifications are disabled. No letter will be sent.");
                    return;
                }

                //Email to notify is empty
                if (string.IsNullOrWhiteSpace(inputData.EmailAddressToNotify))
                {
                    // A null, empty or whitespace-only address all count as missing, so no reports
                    // are built for a letter that could not be sent.
                    _taskManager.Write("Email to notify is empty. No letter will be sent.");
                    return;
                }

                //Mail template for admin level disabled
                if (!_userController.Value.GetMailTemplate(user.UserId, "ConnectWiseSyncTaskLetter").Enable)
                {
                    // The template is looked up under the same key, "ConnectWiseSyncTaskLetter",
                    // that the send step uses later. Its Enable flag therefore decides whether
                    // this user receives the letter at all.
                    _taskManager.Write("Mail template for admin level disabled. Letters will not be sended.");
                    return;
                }

                // The list fills in a fixed order: the contacts report first, then the tickets
                // report. Its emptiness later decides whether an empty letter is suppressed.
                List<global::System.Net.Mail.Attachment> attachments = [];

                //Generate sync contacts report
                byte[] excelData;
                // The contacts report is built only when contact sync was enabled for this run.
                // excelData is reused for the tickets report below.
                if (!inputData.DisableSyncContacts)
                {
                    // DisableEmptyNotifications is passed through so the generator can decide for
                    // itself whether to produce a file when there is nothing to report.
                    excelData = GenerateContactsSyncReport(reportData, inputData.DisableEmptyNotifications);
                    // A null result means no contacts report for this run, so nothing is uploaded
                    // or attached.
                    if (excelData != null)
                    {
                        // The upload is awaited before the file is attached, so a thrown upload
                        // error ends the method through the catch and no letter is sent.
                        await Reports.ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, user.UserId, excelData, "connectwise-sync", "connectwise-sync-contacts");
                        // ReportName_SyncContacts sets the attachment's name. The same bytes that
                        // were uploaded are attached.
                        _mailHelper.Value.AddExcelAttachment(attachments, ReportName_SyncContacts, excelData);
                    }                    
                }

                //Generate sync tickets report
                if (!inputData.DisableSyncIncidents
                    || !inputData.DisableSyncSecurityRecommendations
                    || !inputData.DisableSyncRiskyUsers
                    || !inputData.DisableSyncRiskySignIns
                    || !inputData.DisableSyncRiskDetections
                    || !inputData.DisableSyncExpiringAppleCertificates
                    || !inputData.DisableSyncExpiringAppleVppTokens
                    || !inputData.DisableSyncSecurityComplianceBaselinePolicy
                    || !inputData.DisableSyncEmailSecurityAlerts
                   	|| !inputData.DisableSyncDomainsDkimSignature
                    || !inputData.DisableSyncDomainsDkimRecordsDoesNotExist
                       || !inputData.DisableSyncDomainsSpfRecordsDoesNotExist
                       || !inputData.DisableSyncDomainsDmarcRecordsDoesNotExist
                    || !inputData.DisableSyncGlobalAdminsWithoutMfa)
                {
                    // Only the three missing-record categories (DKIM, SPF and DMARC records) turn
                    // on the helper notes. For example, a run with only SPF-missing enabled gets
                    // the notes, while a run with only DKIM-signature enabled gets none.
                    var includeDomainRecordHelperNotes = !inputData.DisableSyncDomainsDkimRecordsDoesNotExist ||
                                                         !inputData.DisableSyncDomainsSpfRecordsDoesNotExist ||
                                                         !inputData.DisableSyncDomainsDmarcRecordsDoesNotExist;
                    // Any one of the fourteen ticket categories being enabled is enough to build
                    // this single combined tickets report.
                    excelData = GenerateTicketsSyncReport(reportData, inputData.DisableEmptyNotifications, includeDomainRecordHelperNotes);
                    // A null result means no tickets report, so as with contacts, nothing is
                    // uploaded or attached.
                    if (excelData != null)
                    {
                        // This upload uses the same "connectwise-sync" area as the contacts report
                        // but its own "connectwise-sync-tickets" name.
                        await Reports.ReportBlobUploadHelper.TryUploadAsync(_reportBlobService, user.UserId, excelData, "connectwise-sync", "connectwise-sync-tickets");
                        // The tickets report is added after the contacts report, so when both
                        // exist the contacts file comes first.
                        _mailHelper.Value.AddExcelAttachment(attachments, ReportName_SyncTickets, excelData);
                    }
                }

                //Sending empty report not allowed
                if (inputData.DisableEmptyNotifications && !attachments.Any())
                {
                    // The letter is stopped only when both conditions hold. When
                    // DisableEmptyNotifications is false, a letter with zero attachments is still
                    // sent. This happens, for example, when every sync category is disabled or
                    // both generators return null.
                    _taskManager.Write("Sending of empty reports is disabled. No letters will be sent.");
                    // Files already uploaded to blob storage in this run stay there even though no
                    // letter goes out.
                    return;
                }

                //Send letter
                var templateObject = new ConnectWiseSyncTaskLetter()
                {
                    User = user,
                    OrganizationName = string.Empty,                    
                    SyncIncidentsEnabled = !inputData.DisableSyncIncidents,
                    SyncSecurityRecommendationsEnabled = !inputData.DisableSyncSecurityRecommendations,
                    SyncContactsEnabled = !inputData.DisableSyncContacts,
                    SyncRiskyUsersEnabled = !inputData.DisableSyncRiskyUsers,
                    SyncRiskySignInsEnabled = !inputData.DisableSyncRiskySignIns,
                    SyncRiskDetectionsEnabled = !inputData.DisableSyncRiskDetections,
                    SyncExpiringAppleCertificatesEnabled = !inputData.DisableSyncExpiringAppleCertificates,
                    SyncExpiringAppleVppTokensEnabled = !inputData.DisableSyncExpiringAppleVppTokens,
                    SyncSecurityComplianceBaselinePolicyEnabled = !inputData.DisableSyncSecurityComplianceBaselinePolicy,
                    SyncEmailSecurityAlertsEnabled = !inputData.DisableSyncEmailSecurityAlerts,
                    SyncDomainsDkimSignatureEnabled = !inputData.DisableSyncDomainsDkimSignature,
                    SyncDomainsDkimRecordsDoesNotExistEnabled = !inputData.DisableSyncDomainsDkimRecordsDoesNotExist,
                    SyncDomainsSpfRecordsDoesNotExistEnabled = !inputData.DisableSyncDomainsSpfRecordsDoesNotExist,
                    SyncDomainsDmarcRecordsDoesNotExistEnabled = !inputData.DisableSyncDomainsDmarcRecordsDoesNotExist,
                    SyncGlobalAdminsWithoutMfaEnabled = !inputData.DisableSyncGlobalAdminsWithoutMfa,

                    NumberOfIncidentsTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.IncidentsReportData != null).Select(x => x.IncidentsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfIncidentsAutoClosed = CalculateTicketsInfoItems(reportData.Where(x => x.IncidentsReportData != null).Select(x => x.IncidentsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose),
                    NumberOfSecurityRecommendationTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.SecurityRecommendationsReportData != null).Select(x => x.SecurityRecommendationsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfContactsItemsFailedToSync = inputData.TestMode ? 0 : CountContactsReportItems(reportData, IsContactsSyncFailure),
                    NumberOfContactsNotMatched = CountContactsReportItems(reportData, x => x.Type == ConnectWiseSyncContactsReportDataItemType.NotMatchedContact),
                    NumberOfDuplicateContacts = CountContactsReportItems(reportData, x => x.Type == ConnectWiseSyncContactsReportDataItemType.DuplicateContact),
                    NumberOfRiskyUsersTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.RiskyUsersReportData != null).Select(x => x.RiskyUsersReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfRiskySignInsTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.RiskySignInsReportData != null).Select(x => x.RiskySignInsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfRiskDetectionsTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.RiskDetectionsReportData != null).Select(x => x.RiskDetectionsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfExpiringAppleCertificatesTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.ExpiringAppleCertificatesReportData != null).Select(x => x.ExpiringAppleCertificatesReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfExpiringAppleCertificatesTicketsAutoClosed = CalculateTicketsInfoItems(reportData.Where(x => x.ExpiringAppleCertificatesReportData != null).Select(x => x.ExpiringAppleCertificatesReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose),
                    NumberOfExpiringAppleVppTokensTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.ExpiringAppleVppTokensReportData != null).Select(x => x.ExpiringAppleVppTokensReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfExpiringAppleVppTokensTicketsAutoClosed = CalculateTicketsInfoItems(reportData.Where(x => x.ExpiringAppleVppTokensReportData != null).Select(x => x.ExpiringAppleVppTokensReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose),
                    NumberOfSecurityComplianceBaselinePolicyTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.SecurityComplianceBaselinePolicyReportData != null).Select(x => x.SecurityComplianceBaselinePolicyReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfSecurityComplianceBaselinePolicyTicketsAutoClosed = CalculateTicketsInfoItems(reportData.Where(x => x.SecurityComplianceBaselinePolicyReportData != null).Select(x => x.SecurityComplianceBaselinePolicyReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose),
                    NumberOfEmailSecurityAlertsTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.EmailSecurityAlertsReportData != null).Select(x => x.EmailSecurityAlertsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfEmailSecurityAlertsTicketsAutoClosed = CalculateTicketsInfoItems(reportData.Where(x => x.EmailSecurityAlertsReportData != null).Select(x => x.EmailSecurityAlertsReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose),
                    NumberOfDomainsDkimSignatureTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.DomainsDkimSignatureReportData != null).Select(x => x.DomainsDkimSignatureReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfDomainsDkimRecordsDoesNotExistTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.DomainsRecordsDoesNotExistReportData != null).Select(x => x.DomainsRecordsDoesNotExistReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create, ConnectWiseSyncTicketsInfoReportDataItemType.DomainDkimRecordsDoesNotExist),
                    NumberOfDomainsSpfRecordsDoesNotExistTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.DomainsRecordsDoesNotExistReportData != null).Select(x => x.DomainsRecordsDoesNotExistReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create, ConnectWiseSyncTicketsInfoReportDataItemType.DomainSpfRecordsDoesNotExist),
                    NumberOfDomainsDmarcRecordsDoesNotExistTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.DomainsRecordsDoesNotExistReportData != null).Select(x => x.DomainsRecordsDoesNotExistReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create, ConnectWiseSyncTicketsInfoReportDataItemType.DomainDmarcRecordsDoesNotExist),
                    NumberOfDomainsDmarcNonCompliantRecordsDoesNotExistTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.DomainsWithNonCompliantDmarcRecordReportData != null).Select(x => x.DomainsWithNonCompliantDmarcRecordReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create, ConnectWiseSyncTicketsInfoReportDataItemType.DomainDmarcRecordNonCompliant),                    
                    NumberOfGlobalAdminsWithoutMfaTicketsCreated = CalculateTicketsInfoItems(reportData.Where(x => x.GlobalAdminsWithoutMfaReportData != null).Select(x => x.GlobalAdminsWithoutMfaReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.Create),
                    NumberOfGlobalAdminsWithoutMfaTicketsAutoClosed = CalculateTicketsInfoItems(reportData.Where(x => x.GlobalAdminsWithoutMfaReportData != null).Select(x => x.GlobalAdminsWithoutMfaReportData), ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose)
                }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                // The template values were built above: each "Enabled" flag is the inverse of its
                // Disable setting, and each count comes from CalculateTicketsInfoItems over the
                // non-null report sections of one category. The three missing-record counts all
                // read DomainsRecordsDoesNotExistReportData and differ only by the item type
                // filter. The failed-contacts count is forced to 0 in TestMode, while the
                // not-matched and duplicate counts are always computed. OrganizationName is left
                // empty. GetTemplateHashtable turns these values into the hashtable that the
                // "ConnectWiseSyncTaskLetter" template is filled from.
                _mailHelper.Value.SendMessageWithAttachedReport(
                    user,
                    "ConnectWiseSyncTaskLetter",
                    inputData.EmailAddressToNotify,
                    attachments,
                    templateObject);
            }
            catch (Exception e)
            {
                // Errors from any step end up here, including the template lookup, report
                // generation, upload and sending. The error is only logged, so a failure at any
                // point means no letter for this run.
                _taskManager.WriteError(e, "Error on GenerateReportsAndSendLetterForAdmin.");
            }
        }      
	}
}
