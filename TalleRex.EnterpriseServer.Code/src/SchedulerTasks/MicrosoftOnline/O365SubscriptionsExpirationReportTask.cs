/*
 * Builds a scheduled report of Office 365 subscriptions that are nearing expiration and mails it
 * as an Excel attachment. DoWorkAsync reads the task parameters and asks the licenses controller
 * for matching subscriptions. Outside test mode it then pushes each subscription to a ConnectWise
 * opportunity. It hands the same array to SendNotifyMessageAsync, which fills the mail template,
 * turns the columns from GenerateExcelReportData into a workbook, uploads that workbook through
 * the report blob helper and sends it. Errors in either stage are written to the task log rather
 * than thrown, except cancellation.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline
{
    public class O365SubscriptionsExpirationReportTask : SchedulerTask
    {
        private readonly IOrganizationController _organizationController;
        private readonly IUserController _userController;
        private readonly ITaskManager _taskManager;
        private readonly IMailHelper _mailHelper;
        private readonly IPackageController _packageController;
        private readonly IOffice365LicensesController _office365LicensesController;
        private readonly IConnectWisePolicy _connectWisePolicy;
        private readonly Defer<IReportBlobService> _reportBlobService;

        public O365SubscriptionsExpirationReportTask(
            IOrganizationController organizationController,
            IUserController userController,
            ITaskManager taskManager,
            IMailHelper mailHelper,
            IPackageController packageController,
            IOffice365LicensesController office365LicensesController,
            IConnectWisePolicy connectWisePolicy,
            Defer<IReportBlobService> reportBlobService)
        {
            _organizationController = organizationController;
            _userController = userController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _packageController = packageController;
            _office365LicensesController = office365LicensesController;
            _connectWisePolicy = connectWisePolicy;
            _reportBlobService = reportBlobService;
        }

        /// <summary>
        /// Runs in two guarded stages, data collection and then notification, so a failure in the
        /// first stage does not stop the second as long as the subscription array was obtained.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            string mailTo = string.Empty;

            //Run in test mode if this variable setted true
            var isTestMode = true;

            var result = new ResultObject();
            MosSubscriptionForOrg[] subscriptions = null;

            try
            {
                _taskManager.Write("Start O365SubscriptionsExpirationReportTask");

                var taskParams = _taskManager.TopTask;

                //Get Parameters
                isTestMode = ScheduleTaskParametersHelper.GetBoolParameter(taskParams, "TEST_MODE", _taskManager, false);
                // The last argument of each helper call is its fallback value: an empty recipient,
                // 80 days before expiration, 80 for ITEM_ID and an empty terms filter.
                mailTo = ScheduleTaskParametersHelper.GetStringParameter(taskParams, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager, string.Empty);
                var daysBeforeExpiration = ScheduleTaskParametersHelper.GetIntParameter(taskParams, "DAYS_BEFORE_EXPIRATION_NOTIFY", _taskManager, 80);
                var subscriptionTypeId = ScheduleTaskParametersHelper.GetIntParameter(taskParams, "ITEM_ID", _taskManager, 80);
                var termsAndBillings = ScheduleTaskParametersHelper.GetStringParameter(taskParams, "TERMS_AND_BILLINGS", _taskManager, string.Empty);

                //Write parameters to log
                _taskManager.WriteParameter("isTestMode", isTestMode);
                _taskManager.WriteParameter("mailTo", mailTo);
                _taskManager.WriteParameter("daysBeforeExpiration", daysBeforeExpiration);
                _taskManager.WriteParameter("termsAndBillings", termsAndBillings);

                // The returned array is both the input for the ConnectWise updates and the rows of
                // the report, so both stages see the same subscriptions.
                subscriptions = _office365LicensesController.GetMosSubscriptionsNearExpiration(
                    daysBeforeExpiration,
                    subscriptionTypeId,
                    termsAndBillings
                );

                // Test mode skips only the ConnectWise writes; the report is still built and
                // mailed, with the subject marked as a test.
                if (!isTestMode)
                {
                    foreach (var subscription in subscriptions)
                    {
                        // Updates are awaited one at a time. If one throws, the loop stops, but
                        // subscriptions is already assigned, so the report still lists every
                        // subscription.
                        await _office365LicensesController.SetConnectWiseOpportunity(subscription);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the scheduler can stop the task; any other exception
                // is logged and control falls through to the notification stage.
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            _taskManager.Write("End O365SubscriptionsExpirationReportTask");

            var topTask = _taskManager.TopTask;

            try
            {
                _taskManager.Write("Sending Notification Message");

                //send message after the main thread is completed
                if (topTask != null && subscriptions != null)
                {
                    // This is reached only when the lookup produced an array; if
                    // GetMosSubscriptionsNearExpiration threw, subscriptions stays null and no
                    // mail is sent.
                    await SendNotifyMessageAsync(result.InfoMessages, mailTo, isTestMode, subscriptions);
                }
            }
            catch (Exception ex)
            {
                // Mailing errors are logged and the task still ends normally.
                _taskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Sends the report mail from the effective user's template: it evaluates the body, builds
        /// the workbook, uploads it, attaches it and sends, and releases the workbook data
        /// afterwards.
        /// </summary>
        private async Task SendNotifyMessageAsync(List<string> logRecords, string mailTo, bool isTestMode,
            MosSubscriptionForOrg[] subscriptions)
        {
            //Prepare mail message 
            var userId = _taskManager.TopTask.EffectiveUserId;
            // The user decides whether the HTML or the text body is used and which global mail CSS
            // settings apply.
            var user = _userController.GetUser(userId);
            MailTemplateItem t = _userController.GetMailTemplate(userId, "O365SubscriptionsExpirationReportLetter");
            var from = t.From;
            var bcc = t.CC;
            // For example, a template subject of "Expiring subscriptions" becomes "Expiring
            // subscriptions (TEST MODE)" in test mode.
            var subject = t.Subject + (isTestMode ? " (TEST MODE)" : "");
            var priority = t.Priority;
            var isHtml = user.HtmlMail;
            var body = isHtml ? t.HtmlBody : t.TextBody;

            // Fill Message
            var statementHashtable = new InfoMessagesLetter
            {
                User = user,
                InfoMessages = logRecords,
                ErrorMessagesCount = logRecords.Count(m => m.Contains("Error", StringComparison.InvariantCultureIgnoreCase))
            }.GetTemplateHashtable(_userController, _organizationController);

            // Only the body goes through template evaluation; the subject is used exactly as built
            // above.
            body = _packageController.EvaluateTemplate(body, statementHashtable);

            //Prepare Mail Attachments 
            var attachedFileData = ExcelAttachmentsHelper.GenerateExcelFileData(GenerateExcelReportData(subscriptions), "Report");
            // The try/finally ensures that the workbook data is disposed whether the upload, the
            // attachment step or the send throws.
            try
            {
                // The upload happens before the mail is prepared, so a stored copy is attempted
                // even if sending later fails.
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService.Value,
                    userId,
                    attachedFileData,
                    "o365-subscriptions-expiration",
                    "o365-subscriptions-expiration");

                // The attachment is built from the same data object that was uploaded, so it must
                // not be disposed until the send completes.
                var attachments = ExcelAttachmentsHelper.PrepareExcelFileAttachments(attachedFileData, "O365SubscriptionsExpirationReport.xlsx");

                _taskManager.WriteParameter("from", from);
                _taskManager.WriteParameter("to", mailTo);
                _taskManager.WriteParameter("subject", subject);

                //Send mail message
                _mailHelper.SendMessage(from, mailTo, bcc, subject, body, _userController.GetUserGlobalMailCSSSettings(userId), priority, isHtml,
                    attachments, t.AipLabelId);
            }
            finally
            {
                // The null-conditional guards the case where GenerateExcelFileData returned null.
                attachedFileData?.Dispose();
            }
        }

        /// <summary>
        /// Produces one column per report field and fills every column with exactly one value per
        /// included subscription, so the rows line up across columns.
        /// </summary>
        private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(MosSubscriptionForOrg[] subscriptions)
        {
            var colOrganizaition = new ExcelSheetColumn
            {
                Name = "Organization",
                Width = 30,
                Values = new List<string>()
            };
            var colName = new ExcelSheetColumn
            {
                Name = "Subscription name",
                Width = 60,
                Values = new List<string>()
            };
            var colUid = new ExcelSheetColumn
            {
                Name = "Subscription ID",
                Width = 40,
                Values = new List<string>()
            };
            var colRenewalDate = new ExcelSheetColumn
            {
                Name = "Renewal Date",
                Width = 20,
                Values = new List<string>()
            };
            var colAutoRenewal = new ExcelSheetColumn
            {
                Name = "Auto Renew",
                Width = 20,
                Values = new List<string>()
            };
            var colQuantity = new ExcelSheetColumn
            {
                Name = "Quantity",
                Width = 20,
                Values = new List<string>()
            };
            var colAssigned = new ExcelSheetColumn
            {
                Name = "Assigned",
                Width = 20,
                Values = new List<string>()
            };
            var colDuration = new ExcelSheetColumn
            {
                Name = "Term Duration",
                Width = 20,
                Values = new List<string>()
            };
            var colBillingPlan = new ExcelSheetColumn
            {
                Name = "Billing Plan",
                Width = 20,
                Values = new List<string>()
            };
            var colStatus = new ExcelSheetColumn()
            {
                Name = "Opportunity Status",
                Width = 20,
                Values = new List<string>()
            };
            var colSalesRep = new ExcelSheetColumn
            {
                Name = "Sales Rep",
                Width = 20,
                Values = new List<string>()
            };
            var colIsRenew = new ExcelSheetColumn
            {
                Name = "In Renewal Period",
                Width = 20,
                Values = new List<string>()
            };
            var subscriptionType = new ExcelSheetColumn
            {
                Name = "Subscription Type",
                Width = 20,
                Values = new List<string>()
            };

            var cancellationAllowedUntil = new ExcelSheetColumn()
            {
                Name = "Can be Cancelled until",
                Width = 22,
                Values = new List<string>()
            };

            var colOpportunityId = new ExcelSheetColumn()
            {
                Name = "Opportunity ID",
                Width = 20,
                Values = new List<string>()
            };

            // Both status values come from the ConnectWise settings and are matched against each
            // opportunity status without regard to case.
            var opportunityWonStatusValue = _connectWisePolicy.GetSettings().OpportunityExpiringO365SubscriptionsWonStatusValue;
            var opportunityLostStatusValue = _connectWisePolicy.GetSettings().OpportunityExpiringO365SubscriptionsLostStatusValue;

            // Subscriptions whose opportunity is already won are left out of the report entirely.
            foreach (var subscription in subscriptions.Where(s => !s.Opportunity.Status.EqualsCI(opportunityWonStatusValue)))
            {
                // A lost opportunity marks its whole row: ExcelReportGenerator.Red is prefixed to
                // every cell value in that row. Other rows get an empty prefix, so a lost row for
                // "Contoso" stores Red + "Contoso".
                var color = subscription.Opportunity.Status.EqualsCI(opportunityLostStatusValue) ? ExcelReportGenerator.Red : "";
                // A missing OfferId is replaced with an empty string, so the offer can still be
                // built for the term and billing columns.
                var offer = new O365Offer(subscription.Subscription.OfferId ?? "");

                colOrganizaition.Values.Add(color + subscription.Organization.Name);
                colName.Values.Add(color + subscription.Subscription.FriendlyName);
                colRenewalDate.Values.Add($"{color}{subscription.Subscription.EndDate:d}");
                colAutoRenewal.Values.Add($"{color}{subscription.Subscription.AutoRenewEnabled}");
                colUid.Values.Add($"{color}{subscription.Subscription.Id:D}");
                colQuantity.Values.Add($"{color}{subscription.Subscription.Quantity}");
                // A count of zero or less is shown as a blank cell. The cast to object lets both
                // branches share a type.
                colAssigned.Values.Add($"{color}{(subscription.AssignedLicenses > 0 ? (object)subscription.AssignedLicenses : string.Empty)}");
                // An opportunity id of zero or less also leaves the cell blank, apart from the
                // colour prefix.
                colOpportunityId.Values.Add($"{color}{(subscription.OpportunityId > 0 ? subscription.OpportunityId.ToString() : "")}");
                colDuration.Values.Add($"{color}{offer.TermDuration}");
                colBillingPlan.Values.Add($"{color}{offer.BillingPlan}");
                colStatus.Values.Add($"{color}{subscription.Opportunity.Status}");
                colSalesRep.Values.Add($"{color}{subscription.Opportunity.PrimarySalesRep}");
                colIsRenew.Values.Add($"{color}{(subscription.Subscription.IsRenewing ? "Yes" : "No")}");
                subscriptionType.Values.Add($"{color}{subscription.Subscription.ProductType}");
                // A cancellation date that is not in the future gives a fully empty cell, with no
                // colour prefix.
                cancellationAllowedUntil.Values.Add(subscription.Subscription.CancellationAllowedUntilDate > DateTime.Now
                    ? $"{color}{subscription.Subscription.CancellationAllowedUntilDate:d}"
                    : "");
            }

            // The sheet order differs from the declaration order above; this list alone decides
            // the column order in the workbook.
            return new List<ExcelSheetColumn>
            {
                colOrganizaition,
                colName,
                colDuration,
                colBillingPlan,
                colUid,
                subscriptionType,
                colQuantity,
                colAssigned,
                colRenewalDate,
                colAutoRenewal,
                colIsRenew,
                cancellationAllowedUntil,
                colOpportunityId,
                colStatus,
                colSalesRep,
            };
        }
    }
}
