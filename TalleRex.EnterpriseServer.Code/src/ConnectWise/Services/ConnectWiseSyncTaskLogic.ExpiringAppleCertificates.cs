/*
 * Raises and closes ConnectWise tickets for an organization's Intune Apple MDM push certificate,
 * and turns risky sign-in detections into ticket text and a ticket priority. For the certificate,
 * RunExpiringAppleCertificatesSyncForOrganization reads the certificate and converts it to a
 * compliance status. If the certificate is expiring soon or expired, it creates a ticket unless an
 * open-ticket record for that serial number is already stored. If the certificate is valid, it
 * closes the tickets of the stored open records. These stored records hold the organization id,
 * ticket id, serial number and an IsTicketClosed flag, and they are the state shared between the
 * two paths and across runs. In test mode no ticket is created or changed, though records whose
 * tickets are already gone or closed are still marked closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Newtonsoft.Json;


namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        /// <summary>
        /// Builds the multi-line ticket body for a risky sign-in with one "Label: value" line per
        /// field. Null strings print as empty values, and the RiskyUsersAndSignInsHelper format
        /// methods render the enum, type, status and location fields.
        /// </summary>
        private string BuildRiskySignInInitialDescription(RiskySignIn riskySignIn)
        {
            StringBuilder description = new StringBuilder();

            // The id is prefixed with the detection source name, for example "RiskySignIn:abc",
            // so ids from different sources cannot collide.
            description.AppendLine($"Sign-in Id: {RiskDetectionType.RiskySignIn.ToString()}:{riskySignIn.RequestId ?? string.Empty}");

            // "G" is the general date-time pattern of the current culture, so the text depends on
            // the server's culture settings.
            description.AppendLine($"Created Date: {riskySignIn.CreatedDateTime.ToString("G")}");

            description.AppendLine($"User Display Name: {riskySignIn.UserDisplayName ?? string.Empty}");

            description.AppendLine($"User Principal Name: {riskySignIn.UserPrincipalName ?? string.Empty}");

            description.AppendLine($"User ID: {riskySignIn.UserId ?? string.Empty}");

            description.AppendLine($"Sign-in Type: {RiskyUsersAndSignInsHelper.FormatRiskySignInType(riskySignIn)}");

            description.AppendLine($"Application: {riskySignIn.AppDisplayName ?? string.Empty}");

            description.AppendLine($"Application ID: {riskySignIn.AppId ?? string.Empty}");

            description.AppendLine($"Status: {RiskyUsersAndSignInsHelper.FormatRiskySignInStatus(riskySignIn)}");

            description.AppendLine($"IP Address: {riskySignIn.IpAddress ?? string.Empty}");

            description.AppendLine($"Location: {RiskyUsersAndSignInsHelper.FormatRiskySignInLocation(riskySignIn)}");

            description.AppendLine($"Resource: {riskySignIn.ResourceDisplayName ?? string.Empty}");

            description.AppendLine($"Resource ID: {riskySignIn.ResourceId ?? string.Empty}");

            // DeviceDetail may be null; the null-conditional access then gives an empty value
            // instead of throwing.
            description.AppendLine($"Device Info - ID: {riskySignIn.DeviceDetail?.DeviceId ?? string.Empty}");

            description.AppendLine($"Device Info - Operating System: {riskySignIn.DeviceDetail?.OperatingSystem ?? string.Empty}");

            description.AppendLine($"Device Info - Browser: {riskySignIn.DeviceDetail?.Browser ?? string.Empty}");

            // Only an explicit true prints "Yes"; false, a null flag or a missing DeviceDetail all
            // print "No".
            description.AppendLine($"Device Info - Compliant: {(riskySignIn.DeviceDetail?.IsCompliant == true ? "Yes" : "No")}");

            description.AppendLine($"Device Info - Managed: {(riskySignIn.DeviceDetail?.IsManaged == true ? "Yes" : "No")}");

            description.AppendLine($"Device Info - Join Type: {riskySignIn.DeviceDetail?.TrustType ?? string.Empty}");

            description.AppendLine($"Risk State: {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskStateEnum(riskySignIn.RiskState)}");

            // The aggregate level and the during-sign-in level are printed separately, but
            // GetTicketRiskySignInPriorityName bases the ticket priority on the during-sign-in
            // level only.
            description.AppendLine($"Risk Level (aggregate): {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskLevelEnum(riskySignIn.RiskLevelAggregated)}");

            description.AppendLine($"Risk Level: {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskLevelEnum(riskySignIn.RiskLevelDuringSignIn)}");

            description.AppendLine($"Risk Detail: {RiskyUsersAndSignInsHelper.FormatRiskyUserRiskDetailEnum(riskySignIn.RiskDetail)}");

            // The two authentication detail lines are written only when the sign-in status is
            // missing or carries a non-zero error code, so a sign-in with ErrorCode 0 omits both.
            if (riskySignIn.Status == null ||
                riskySignIn.Status.ErrorCode != 0)
            {
                description.AppendLine($"Authentication Method Detail: {RiskyUsersAndSignInsHelper.FormatRiskySignInAuthenticationMethodDetail(riskySignIn.AuthenticationDetails)}");

                description.AppendLine($"Authentication Result Detail: {RiskyUsersAndSignInsHelper.FormatRiskySignInAuthenticationResultDetail(riskySignIn.AuthenticationDetails)}");
            }

            description.AppendLine($"Conditional Access: {RiskyUsersAndSignInsHelper.FormatRiskySignInConditionalAccessStatusEnum(riskySignIn.ConditionalAccessStatus)}");

            // Status may be null here as well, which gives an empty MFA result.
            description.AppendLine($"MFA Result: {riskySignIn.Status?.AdditionalDetails ?? string.Empty}");

            return description.ToString();
        }

        /// <summary>
        /// Maps the sign-in's during-sign-in risk level to one of the four incident priority names
        /// configured in the ConnectWise policy.
        /// </summary>
        private string GetTicketRiskySignInPriorityName(
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            RiskySignIn riskySignIn)
        {
            // A missing level, or a level whose raw value did not parse to a known enum member
            // (EnumValue null), falls back to medium priority after a warning that echoes the raw
            // value. That value is empty when the level itself is null.
            if (riskySignIn.RiskLevelDuringSignIn == null ||
                riskySignIn.RiskLevelDuringSignIn.EnumValue == null)
            {
                _taskManager.WriteWarning(
                    $"Risky Sign-In Risk Level is empty or not expected enum value. Medium Priority will be used by default. RiskySigninId: '{riskySignIn.RequestId}'. Severity:'{(riskySignIn.RiskLevelDuringSignIn == null ? string.Empty : riskySignIn.RiskLevelDuringSignIn.Value)}'.");
                return connectWisePolicySettings.TicketIncidentPriorityMedium;
            }

            // None maps to Informational, Low to Low and Medium to Medium, while High and any
            // other enum value share the high priority; for example, a Low level returns
            // TicketIncidentPriorityLow.
            switch (riskySignIn.RiskLevelDuringSignIn.EnumValue)
            {
                case RiskyUserRiskLevelEnum.None:
                    return connectWisePolicySettings.TicketIncidentPriorityInformational;
                case RiskyUserRiskLevelEnum.Low:
                    return connectWisePolicySettings.TicketIncidentPriorityLow;
                case RiskyUserRiskLevelEnum.Medium:
                    return connectWisePolicySettings.TicketIncidentPriorityMedium;
                case RiskyUserRiskLevelEnum.High:
                default:
                    return connectWisePolicySettings.TicketIncidentPriorityHigh;
            }
        }

        /// <summary>
        /// Runs the certificate sync for one organization and returns the report items from
        /// whichever path it takes. Any exception is logged and the report gathered so far is
        /// returned, so one organization's failure does not reach the caller.
        /// </summary>
        private ConnectWiseSyncTicketsInfoReportData RunExpiringAppleCertificatesSyncForOrganization(
            Int32 orgId,
            String customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            _taskManager.Write($"Start expiring apple certificates sync for organization id:{orgId}.");
            ConnectWiseSyncTicketsInfoReportData reportData = new ConnectWiseSyncTicketsInfoReportData();

            try
            {
                // suppressErrorLog is passed as true, and a missing certificate is handled by the
                // null check below rather than reported as an error.
                IntuneApplePushNotificationCertificate appleCert =
                    _microsoftOnlineServicesController.Value.GetIntuneApplePushNotificationCertificate(
                        itemId: orgId,
                        suppressErrorLog: true
                    );

                // A null certificate or an Unknown status means none is set up, so nothing is
                // created or closed and the empty report is returned; the finally block still logs
                // the end message.
                if (appleCert == null ||
                appleCert.Status == IntuneApplePushNotificationCertificateStatusEnum.Unknown)
                {
                    _taskManager.Write("Apple MDM Push Certificate is not setup.");
                    return reportData;
                }

                // The converted object carries SecurityComplianceStatus, which picks the create
                // path, and the Intune Status, which the else branch tests.
                SecurityComplianceAppleEnrollmentMDMPushCertificate cert =
                    EmsSettingsHelper.ConvertAppleEnrollmentMDMPushCertificate(appleCert);

                // ExpiringSoon and Expired both lead to ticket creation; the ticket summary chosen
                // later tells them apart.
                if (cert.SecurityComplianceStatus == SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.ExpiringSoon ||
                    cert.SecurityComplianceStatus == SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Expired)
                {
                    // This is the duplicate guard. The lookup by this serial number with
                    // isTicketClosed false finds stored records of this certificate that still
                    // have an open ticket, and if any exist the list is empty so no second ticket
                    // is raised. Because only open-ticket records are checked, a serial whose
                    // earlier ticket was recorded as closed gets a new ticket.
                    List<SecurityComplianceAppleEnrollmentMDMPushCertificate> certsToAdd =
                        _connectWiseController.Value.GetConnectWiseExpiringAppleCertificates(orgId, [cert.SerialNumber], false).Any()
                            ? new() //have already added cert. do not add again
                            : [cert];

                    _taskManager.Write($"Expiring apple certificates to Sync Count: {certsToAdd.Count}.");

                    // An empty list is still passed on; the adding method then logs that
                    // everything is synced and contributes no items.
                    reportData.Items.AddRange(
                        RunExpiringAppleCertificatesSyncAddingToConnectWise(
                            orgId: orgId,
                            customerConnectWiseCompanyId: customerConnectWiseCompanyId,
                            connectWiseApiClient: connectWiseApiClient,
                            connectWisePolicySettings: connectWisePolicySettings,
                            certificatesToAdd: certsToAdd,
                            organizationAzureSecuritySettings: organizationAzureSecuritySettings,
                            inputData: inputData)
                    );
                }
                else if(cert.Status == IntuneApplePushNotificationCertificateStatusEnum.Valid)
                {
                    // Once the certificate is valid again, the stored open tickets are
                    // auto-closed. A compliance status that is neither expiring nor expired,
                    // combined with an Intune status other than Valid, takes neither branch.
                    reportData.Items.AddRange(
                    RunAutoCloseExpiringAppleCertificatesTickets(
                        orgId,
                        connectWisePolicySettings,
                        connectWiseApiClient,
                        inputData.TestMode));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the certificate read, the duplicate lookup or the inner calls
                // end up here, and items added before the failure stay in reportData.
                _taskManager.WriteError(ex, $"Error on expiring apple certificates sync for organization id:{orgId}.");
            }
            finally
            {
                _taskManager.Write($"End expiring apple certificates sync for organization id:{orgId}.");
            }

            return reportData;
        }

        /// <summary>
        /// Creates one ConnectWise ticket per certificate and stores a record of it, so later runs
        /// can detect the duplicate and auto-close it. Returns a report item for each certificate
        /// that got through without an exception.
        /// </summary>
        private IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunExpiringAppleCertificatesSyncAddingToConnectWise(
            Int32 orgId,
            String customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<SecurityComplianceAppleEnrollmentMDMPushCertificate> certificatesToAdd,
            OrganizationAzureSecuritySettings organizationAzureSecuritySettings,
            ConnectWiseSyncTaskInputDataModel inputData)
        {
            // Null or empty input is the normal result of the duplicate guard and yields no items.
            if (certificatesToAdd == null ||
                !certificatesToAdd.Any())
            {
                _taskManager.Write("All expiring apple certificates are already synced.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            List<ConnectWiseSyncTicketsInfoReportDataItem> addedTicketsInfo =
                new List<ConnectWiseSyncTicketsInfoReportDataItem>();

            _taskManager.Write($"Start adding '{certificatesToAdd.Count}' expiring apple certificates to ConnectWise.");

            foreach (SecurityComplianceAppleEnrollmentMDMPushCertificate certToAdd in certificatesToAdd)
            {
                // Each certificate is handled in its own try block, so a failure is logged, the
                // loop continues, and the failed certificate gets no report item.
                try
                {
                    // Board, type, subtype and budget hours come from the policy's
                    // expiring-certificate settings. The summary uses the expiring-soon ticket
                    // name only for ExpiringSoon and the expired name for every other status.
                    ConnectWiseApiCreateTicketModel createTicketInfo =
                        new ConnectWiseApiCreateTicketModel()
                        {
                            Summary = certToAdd.SecurityComplianceStatus == SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.ExpiringSoon ?
                            TicketName_AppleCertificateExpiringSoon : TicketName_AppleCertificateExpired,
                            InitialDescription = BuildExpiringAppleCertificateInitialDescription(certToAdd),
                            CompanyIdentifier = customerConnectWiseCompanyId,
                            BoardName = connectWisePolicySettings.TicketExpiringAppleCertificateBoardName,
                            TypeName = connectWisePolicySettings.TicketExpiringAppleCertificateTypeName,
                            SubTypeName = connectWisePolicySettings.TicketExpiringAppleCertificateSubTypeName,
                            PriorityName = GetTicketExpiringAppleCertificatePriorityName(connectWisePolicySettings),
                            BudgetHours = connectWisePolicySettings.TicketExpiringAppleCertificateBudgetHours,
                            ContactEmailAddress = GetTicketContactEmailAddress(organizationAzureSecuritySettings)
                        };

                    // The report item copies the ticket request so that test mode can show what
                    // would have been created. TicketId is set only after a real ticket exists.
                    ConnectWiseSyncTicketsInfoReportDataItem createdTicketInfo =
                        new ConnectWiseSyncTicketsInfoReportDataItem()
                        {
                            Type = ConnectWiseSyncTicketsInfoReportDataItemType.ExpiringAppleCertificate,
                            Action = ConnectWiseSyncTicketsInfoReportDataItemAction.Create,
                            Summary = createTicketInfo.Summary,
                            InitialDescription = createTicketInfo.InitialDescription,
                            CompanyIdentifier = createTicketInfo.CompanyIdentifier,
                            BoardName = createTicketInfo.BoardName,
                            TypeName = createTicketInfo.TypeName,
                            SubTypeName = createTicketInfo.SubTypeName,
                            PriorityName = createTicketInfo.PriorityName,
                            BudgetHours = createTicketInfo.BudgetHours,
                            ContactEmailAddress = createTicketInfo.ContactEmailAddress,
                        };

                    // In test mode no ticket, stored record or search import is made, but the item
                    // is still reported, without a ticket id.
                    if (!inputData.TestMode)
                    {
                        // The id returned by ConnectWise links the stored record to the ticket.
                        // The record is written only after this call succeeds, so a failed create
                        // leaves no record and the next run tries again.
                        int ticketId = connectWiseApiClient.CreateTicket(createTicketInfo);

                        createdTicketInfo.TicketId = ticketId;

                        // IsTicketClosed starts false, so both the duplicate guard and the
                        // auto-close pass pick this record up. CreatedDate uses local server time.
                        ConnectWiseExpiringAppleCertificate certInfo =
                            new ConnectWiseExpiringAppleCertificate()
                            {
                                ItemId = orgId,
                                TicketId = ticketId,
                                ExpiringAppleCertificateId = certToAdd.SerialNumber,
                                IsTicketClosed = false,
                                CreatedDate = DateTime.Now
                            };

                        _connectWiseController.Value.AddConnectWiseExpiringAppleCertificate(certInfo);

                        // The search import runs after the record is stored. If it throws, the
                        // ticket and record already exist, but the catch below drops the report
                        // item.
                        ImportTicketToAzureSearch(ticketId, inputData);
                    }

                    addedTicketsInfo.Add(createdTicketInfo);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on adding expiring apple certificate with id:'{certToAdd.SerialNumber}'.");
                }
            }

            return addedTicketsInfo;
        }

        /// <summary>
        /// Formats the certificate into the ticket body. A null expiration or last-updated date
        /// prints an empty value, and both dates use the culture's general "G" pattern.
        /// </summary>
        private string BuildExpiringAppleCertificateInitialDescription(SecurityComplianceAppleEnrollmentMDMPushCertificate certificate)
        {
            StringBuilder description = new StringBuilder();
            description.AppendLine($"Serial Number: {certificate.SerialNumber ?? string.Empty}");

            description.AppendLine($"Apple ID: {certificate.AppleId ?? string.Empty}");

            description.AppendLine($"Subject ID: {certificate.SubjectId ?? string.Empty}");

            description.AppendLine($"Status: {certificate.Status.ToString()}");

            description.AppendLine($"Days until expiration: {certificate.DaysUntilExpiration.ToString()}");

            description.AppendLine($"Expiration: {(certificate.ExpirationDate.HasValue? certificate.ExpirationDate.Value.ToString("G") : string.Empty)}");

            description.AppendLine($"Last updated: {(certificate.LastUpdated.HasValue ? certificate.LastUpdated.Value.ToString("G") : string.Empty)}");

            return description.ToString();
        }

        /// <summary>
        /// Expiring-certificate tickets always take the policy's high incident priority, whatever
        /// the certificate status.
        /// </summary>
        private string GetTicketExpiringAppleCertificatePriorityName(
            ConnectWisePolicySettingsModel connectWisePolicySettings) => connectWisePolicySettings.TicketIncidentPriorityHigh;

        /// <summary>
        /// Closes the tickets of this organization's stored open certificate records by moving each
        /// one to the configured auto-close status. It is also reached from the valid-certificate
        /// branch of the organization sync.
        /// </summary>
        public IEnumerable<ConnectWiseSyncTicketsInfoReportDataItem> RunAutoCloseExpiringAppleCertificatesTickets(
            Int32 orgId,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient,
            Boolean testMode)
        {
            _taskManager.Write(
                $"Auto-Close Expiring Apple Certificates Enabled: {connectWisePolicySettings.TicketExpiringAppleCertificateAutoCloseEnabled}");

            // With auto-close turned off in the policy, no record is read or changed.
            if (!connectWisePolicySettings.TicketExpiringAppleCertificateAutoCloseEnabled)
            {
                //return empty result as feature not enabled
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            // Without a target status name no ticket could be moved, so the pass stops before
            // touching any record.
            if (String.IsNullOrWhiteSpace(connectWisePolicySettings.TicketExpiringAppleCertificateAutoCloseStatusName))
            {
                _taskManager.WriteWarning("Expiring Apple Certificates Ticket Auto-Close Status Name is empty at ConnectWisePolicy.");
                return Enumerable.Empty<ConnectWiseSyncTicketsInfoReportDataItem>();
            }

            List<ConnectWiseSyncTicketsInfoReportDataItem> reportDataItems =
                new List<ConnectWiseSyncTicketsInfoReportDataItem>();
            // The outer catch covers the record lookup, while failures on single tickets are
            // caught inside the loop so the other tickets are still processed.
            try
            {
                // Passing null ids returns all of the organization's records with isTicketClosed
                // false, whatever their serial number.
                List<ConnectWiseExpiringAppleCertificate> existingConnectWiseCertificates =
                    _connectWiseController.Value.GetConnectWiseExpiringAppleCertificates(
                        itemId: orgId,
                        expiringAppleCertificateIds: null,
                        isTicketClosed: false
                    );

                foreach (ConnectWiseExpiringAppleCertificate existingConnectWiseCertificate in existingConnectWiseCertificates)
                {
                    try
                    {
                        ConnectWiseApiTicket appleCertificateTicket =
                            connectWiseApiClient.GetTicket(existingConnectWiseCertificate.TicketId);

                        // A ticket that ConnectWise no longer returns is treated as gone. Its
                        // record is marked closed and saved, even in test mode, so it is not
                        // checked again and the duplicate guard no longer sees it.
                        if (appleCertificateTicket == null)
                        {
                            _taskManager.WriteWarning($"Cannot find ticket by ConnectWise ticketId: {existingConnectWiseCertificate.TicketId}. Ticket probably fully removed.");
                            existingConnectWiseCertificate.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseExpiringAppleCertificate(existingConnectWiseCertificate);
                            continue;
                        }

                        //check if ticket is already closed
                        List<ConnectWiseApiBoardStatusInfo> currentBoardStatuses =
                            connectWiseApiClient.GetBoardStatuses(appleCertificateTicket.Board.Id);
                        // Board statuses are read for each ticket because every board has its own
                        // status list; the ticket's current status id is looked up in that list.
                        var boardStatus = currentBoardStatuses.Find(
                            x => x.Id == appleCertificateTicket.Status.Id);
                        // A ticket already in a closed status was closed outside this pass. Its
                        // record is marked closed and saved, also in test mode, with no note and
                        // no report item.
                        if (boardStatus != null &&
                            boardStatus.ClosedStatus)
                        {
                            existingConnectWiseCertificate.IsTicketClosed = true;
                            _connectWiseController.Value.UpdateConnectWiseExpiringAppleCertificate(
                                existingConnectWiseCertificate);
                            continue;
                        }

                        Int32? ticketUpdateStatusId = null;

                        //get status data
                        if (!String.IsNullOrWhiteSpace(connectWisePolicySettings.TicketExpiringAppleCertificateAutoCloseStatusName))
                        {
                            // The configured name is matched against the board's statuses ignoring
                            // case and surrounding whitespace, so " Completed " matches
                            // "completed".
                            ConnectWiseApiBoardStatusInfo ticketUpdateStatus =
                                currentBoardStatuses.FirstOrDefault(x => String.Equals(
                                    x.Name.Trim(),
                                    connectWisePolicySettings.TicketExpiringAppleCertificateAutoCloseStatusName.Trim(),
                                    StringComparison.InvariantCultureIgnoreCase));

                            if (ticketUpdateStatus != null)
                            {
                                ticketUpdateStatusId = ticketUpdateStatus.Id;
                            }
                            else
                            {
                                _taskManager.WriteWarning(
                                    $"Status of ticket will not be updated. Cannot find related status " +
                                    $"'{connectWisePolicySettings.TicketExpiringAppleCertificateAutoCloseStatusName}' " +
                                    $"at board '{appleCertificateTicket.Board.Name}'.");
                                // When the board has no such status, the record stays open, the
                                // ticket is retried on the next run, and no report item is added.
                                continue;
                            }
                        }

                        // In test mode the ticket and its record stay unchanged, but the report
                        // item below is still added.
                        if (!testMode)
                        {
                            // The steps run in order: update the status, then mark the record
                            // closed and save it, then add a discussion note. If the note fails,
                            // the record is already closed and the catch drops the report item.
                            connectWiseApiClient.UpdateTicketStatus(
                               ticketId: existingConnectWiseCertificate.TicketId,
                               statusId: ticketUpdateStatusId);

                            existingConnectWiseCertificate.IsTicketClosed = true;

                            _connectWiseController.Value.UpdateConnectWiseExpiringAppleCertificate(existingConnectWiseCertificate);

                            connectWiseApiClient.AddTicketNote(
                                new ConnectWiseApiAddTicketNoteModel()
                                {
                                    TicketId = existingConnectWiseCertificate.TicketId,
                                    Text = ExpiringAppleCertificateTicket_AutoClosedByCYNEDEX,
                                    MarkAsDiscussion = true,
                                });
                        }

                        // The item is built from the ticket as it was fetched before the status
                        // change. A null Board, Type or SubType gives a null name.
                        reportDataItems.Add(
                           new ConnectWiseSyncTicketsInfoReportDataItem()
                           {
                               Type = ConnectWiseSyncTicketsInfoReportDataItemType.ExpiringAppleCertificate,
                               Action = ConnectWiseSyncTicketsInfoReportDataItemAction.AutoClose,
                               TicketId = appleCertificateTicket.Id,
                               Summary = appleCertificateTicket.Summary,
                               InitialDescription = appleCertificateTicket.InitialDescription,
                               CompanyIdentifier = appleCertificateTicket.CompanyIdentifier,
                               BoardName = appleCertificateTicket.Board?.Name,
                               TypeName = appleCertificateTicket.Type?.Name,
                               SubTypeName = appleCertificateTicket.SubType?.Name,
                               PriorityName = appleCertificateTicket.PriorityName,
                               BudgetHours = appleCertificateTicket.BudgetHours,
                               ContactEmailAddress = appleCertificateTicket.ContactEmailAddress,
                           });
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure with the ticket id and moves on to the next record; the
                        // record stays open unless it was saved before the failure.
                        _taskManager.WriteError(
                            ex, $"Error on auto-closing expiring apple certificates ticket with id '{existingConnectWiseCertificate.TicketId}' for organization id:{orgId}.");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex,
                    $"Error on auto-closing expiring apple certificates tickets for organization id:{orgId}.");
            }

            // Holds one AutoClose item per ticket that was closed, or per ticket that would have
            // been closed in test mode.
            return reportDataItems;
        }
    }
}
