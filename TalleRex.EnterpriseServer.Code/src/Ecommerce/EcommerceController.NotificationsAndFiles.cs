/*
 * Builds and sends the e-commerce emails for payments, invoices, failed charges, credit limits and
 * subscription changes, and serves e-commerce file records and access checks. Most letters follow
 * one path: a data-provider or extension model becomes a TemplateHashtable, and SendEmail then
 * picks a mail template by settings name, fills in subject and body, attaches invoice PDFs when
 * invoices are given, and mails the billing email or the user's own address. Payment notifications
 * can run in two steps: AddTaskSendEmailPaymentNotification queues a one-off scheduler task whose
 * parameters carry the call's arguments as strings, and SendEmailPaymentNotification sends the
 * mail. Tax handling computes tax for an invoice, stores it and records an order transaction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using Microsoft.AspNetCore.Hosting;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    public partial class EcommerceController : IEcommerceController
    {
        #region Failed Charges Report

        private void AddAzureInvoiceChargeFailure(Dictionary<Subscription, Exception> failedList, EcInvoice invoice, Exception exception)
        {
            // Invoices without a subscription cannot be tied to a Subscription key, so they never
            // enter the failed charges report.
            if (!invoice.SubscriptionId.HasValue)
                return;

            try
            {
                // Matches on both subscription id and user id, so a subscription with several
                // failed invoices is listed once, with the first invoice's exception.
                if (failedList.Keys.Any(s => s.Id == invoice.SubscriptionId.Value && s.UserId == invoice.UserId)) return;

                var subscription = _ecommerceDataProvider.GetEcSubscription(invoice.UserId, invoice.SubscriptionId.Value);
                if (subscription != null)
                    failedList.Add(subscription, exception);
            }
            catch (Exception ex)
            {
                // Any lookup failure is logged as a warning and swallowed, so one bad invoice
                // cannot stop the charge run that is building the report.
                _taskManager.WriteWarning($"Unable to add invoice {invoice.Id} to the failed charges report: {ex}");
            }
        }

        #endregion

        #region Taxes

        /// <summary>
        /// Does nothing unless TaxJar is enabled. When it is, the order is: read the invoice's tax
        /// items, compute tax against the subscription billing address, store the amount on the
        /// invoice, then record a TaxJar order transaction with that same amount.
        /// </summary>
        private void CreateTaxTransactionForOrder(int userId, int subscriptionId, int invoiceId)
        {
            if (IsTaxJarEnabled())
            {
                var orderData = _ecommerceDataProvider.GetInvoiceTaxItems(userId, invoiceId);

                var billingAddress = _ecommerceDataProvider.GetEcSubscriptionBillingAddress(userId, subscriptionId);

                // Without a billing address no tax can be computed, so the invoice keeps no tax
                // amount and no transaction is recorded; only a warning is logged.
                if (billingAddress == null)
                {
                    _taskManager.WriteWarning("Billing Address not found. Unable to calculate taxes.");
                    return;
                }

                var taxJarAddress = new TaxJarAddress
                {
                    Street = billingAddress.Street,
                    City = billingAddress.City,
                    State = billingAddress.State,
                    Country = billingAddress.Country,
                    Zip = billingAddress.Zip
                };

                var taxAmount = GetTaxForOrder(userId, orderData.ToArray(), taxJarAddress);

                _ecommerceDataProvider.AddInvoiceTaxesAmount(userId, invoiceId, subscriptionId, taxAmount.TaxAmount);

                CreateTaxJarOrderTransaction(userId, invoiceId, taxJarAddress, orderData.ToArray(), taxAmount.TaxAmount);
            }
        }
        /// <summary>
        /// The out value is always set from the policy, even when the limit is disabled, so callers
        /// must check the return value before trusting creditLimit.
        /// </summary>
        public bool IsUserLevelCreditLimitEnabled(int userId, out decimal creditLimit)
        {
            var policy = new EcCreditLimitPolicy(userId, _userController);
            creditLimit = policy.CreditLimit;
            return policy.CreditLimitEnabled;
        }

        #endregion

        /// <summary>
        /// An empty dictionary sends nothing. Otherwise one report covering all listed
        /// subscriptions goes out under user id 1 with no billing email, so it reaches that user's
        /// own address, with no attachments.
        /// </summary>
        private void SendFailedChargesReport(Dictionary<Subscription, Exception> failedList)
        {
            if (failedList.Count > 0)
            {
                try
                {
                    var failedModel = _ecommerceDataProvider.GetModel(failedList, _userController);
                    var templateSettings = failedModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                    SendEmail(1, "SettingsEcommerceEmailTemplateFailedCharges", templateSettings, null, string.Empty);
                }
                catch (Exception e)
                {
                    // Report errors are only logged, so a failed report never hides or replaces
                    // the charge failures themselves.
                    _taskManager.WriteWarning("Charge error report failed: " + e);
                }
            }
        }

        /// <summary>
        /// Add Send Email Payment Notification Task
        /// </summary>
        public void AddTaskSendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment,
            int? transactionId, int[] invoiceIds = null)
        {
            try
            {
                // The schedule is built and added under user id 1 through ExecuteBehalf. Any
                // exception, including one from AddScheduleInternal, is caught below and written
                // as an error instead of reaching the caller.
                _securityContext.ExecuteBehalf(1, () =>
                {
                    var schedulerController = _schedulerController.Value;

                    // A Once schedule whose StartTime and NextRun are one minute before now, so
                    // its run time has already passed when it is added; the fixed 2000-01-01
                    // window and the interval only fill required fields.
                    var schedule = new ScheduleInfo
                    {
                        PackageId = 1,
                        TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", ScheduleName = "Ecommerce Payment Notification Task",
                        ScheduleType = ScheduleType.Once,
                        FromTime = new DateTime(2000, 1, 1, 0, 0, 0), ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                        Interval = 86400, StartTime = DateTime.Now.AddMinutes(-1), NextRun = DateTime.Now.AddMinutes(-1),
                        MaxExecutionTime = 3600, Priority = SchedulePriority.Normal, Enabled = true, MonthDay = 1,
                        WeekDays = ScheduleWeekDays.None, HistoriesNumber = 0
                    };

                    // Every argument of SendEmailPaymentNotification travels as a string
                    // parameter. The amount uses the invariant culture so the task can read it
                    // back under any server culture, and a null transactionId becomes a null
                    // value.
                    schedule.Parameters = new[]
                    {
                        new ScheduleTaskParameterInfo
                        {
                            // Each parameter repeats the schedule's TaskId so it is tied to the
                            // same task definition.
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "USER_ID", ParameterValue = userId.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.Integer,
                            ParameterId = "SUBSCRIPTION_ID", ParameterValue = subscriptionId.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.Bool,
                            ParameterId = "NOTIFICATION_TYPE",
                            ParameterValue = ((int)notificationType).ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.String,
                            ParameterId = "AMOUNT",
                            ParameterValue = amount.ToString(CultureInfo.InvariantCulture)
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.String,
                            ParameterId = "COMMENT", ParameterValue = comment
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.String,
                            ParameterId = "TRANSACTION_ID",
                            ParameterValue = transactionId?.ToString()
                        },
                        new ScheduleTaskParameterInfo
                        {
                            TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION", DataType = ScheduleTaskParameterType.String,
                            ParameterId = "INVOICE_IDS",
                            ParameterValue = invoiceIds?.Aggregate("", (s, i) => s + i + ",").TrimEnd(',') ?? string.Empty
                        }
                    };

                    schedulerController.AddScheduleInternal(schedule);
                });
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
            }
        }

        /// <summary>
        /// Runs under user id 1. The invoices and billing email are gathered first and used by both
        /// branches; the suspended/canceled word only matters for the payment letters.
        /// </summary>
        public void SendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment,
            int? transactionId, int[] invoiceIds = null)
        {
            _securityContext.ExecuteBehalf(1, () =>
            {
                var invoices = GetInvoicesForNotification(userId, subscriptionId, transactionId, invoiceIds).ToArray();
                var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                var billingEmail = billingAddress == null ? string.Empty : billingAddress.Email;
                // Any inactive package status other than Suspended, including when the user has no
                // inactive package, yields "canceled".
                var suspended = GetInactivePackageStatus(userId) == (int)PackageStatus.Suspended ? "suspended" : "canceled";

                if (notificationType == PaymentNotificationType.InvoicesOnly)
                {
                    SendOnlyInvoicesNotification(userId, invoices, billingEmail);
                }
                else
                {
                    // Payment letters are skipped entirely for subscriptions whose payment profile
                    // is ConnectWise; invoice-only letters are still sent for them.
                    if (IsSubscriptionPaymentProfileConnectWise(userId, subscriptionId))
                        return;

                    SendPaymentNotificationWithInvoices(userId, subscriptionId, notificationType, amount, comment, transactionId, suspended, invoices, billingEmail);
                }
            });
        }

        /// <summary>
        /// Builds one letter for the payment event and attaches all the given invoices to that
        /// single email.
        /// </summary>
        private void SendPaymentNotificationWithInvoices(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount,
            string comment, int? transactionId, string suspended, EcInvoice[] invoices, string billingEmail)
        {
            var paymentsLetter = _ecommerceDataProvider.GetModel(userId, subscriptionId, suspended, comment, amount, transactionId, _userController, _packageController);

            var hashTable = paymentsLetter.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            // Template choice by type: Success picks PaymentSuccess, Falure picks PaymentFailed,
            // and every other type, including suspension, picks PackageSuspended.
            var settingsTemplateName = notificationType == PaymentNotificationType.Falure ? "SettingsEcommerceEmailTemplatePaymentFailed" : "SettingsEcommerceEmailTemplatePackageSuspended";
            var settingsName = notificationType == PaymentNotificationType.Success ? "SettingsEcommerceEmailTemplatePaymentSuccess" : settingsTemplateName;

            SendEmail(userId, settingsName, hashTable, invoices.ToArray(), billingEmail);
        }

        /// <summary>
        /// Sends one email per invoice, each with only that invoice attached. The letter is built
        /// from the invoice's own user and that user's owner, while the mail itself goes through
        /// userId and the shared billing email.
        /// </summary>
        private void SendOnlyInvoicesNotification(int userId, IEnumerable<EcInvoice> invoices, string billingEmail)
        {
            foreach (var invoice in invoices)
            {
                var user = _userController.Value.GetUser(invoice.UserId);

                var owner = _userController.Value.GetUser(user.OwnerId);

                // Terms come from the invoice user's term setting; with an invoice dated March 1
                // and 30 term days, DueDate is March 31, both printed in the current culture's
                // short date format.
                var termDays = GetEcUserInvoiceTerm(invoice.UserId).TermDays;

                var paymentsLetter = new EcommerceInvoicesLetter
                {
                    UserId = invoice.UserId,
                    User = user,
                    Number = invoice.Id.ToString(CultureInfo.InvariantCulture.NumberFormat),
                    Amount = invoice.Amount ?? 0,
                    Company = owner.CompanyName,
                    PrimaryContact = $"{owner.FirstName} {owner.LastName}",
                    Terms = termDays,
                    Date = invoice.Date.ToString("d", CultureInfo.CurrentCulture),
                    DueDate = invoice.Date.AddDays(termDays).ToString("d", CultureInfo.CurrentCulture)
                }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                SendEmail(userId, "SettingsEcommerceEmailTemplateInvoices", paymentsLetter, new[] { invoice }, billingEmail);
            }
        }

        /// <summary>
        /// With no id list, the invoices come from the provider's payment lookup for the
        /// subscription and transaction. With a list, each id is loaded separately and ids that
        /// return no invoice are skipped, so an empty list yields no invoices rather than falling
        /// back to the payment lookup.
        /// </summary>
        private IEnumerable<EcInvoice> GetInvoicesForNotification(int userId, int subscriptionId, int? transactionId, int[] invoiceIds)
        {
            IEnumerable<EcInvoice> invoices;
            if (invoiceIds == null)
            {
                invoices = _ecommerceDataProvider.GetPaymentInvoices(userId, subscriptionId, transactionId).ToArray();
            }
            else
            {
                invoices = new List<EcInvoice>();
                foreach (var invoiceId in invoiceIds)
                {
                    var invoice = _ecommerceDataProvider.GetEcInvoice(userId, invoiceId);
                    if (invoice != null)
                        ((List<EcInvoice>)invoices).Add(invoice);
                }
            }
            return invoices;
        }

        /// <summary>
        /// Shared sender for every letter here. The recipient, CC and body format come from the
        /// user and the named mail template. Invoices become PDF attachments, and with sendToAdmin
        /// the same message is also sent to each admin address.
        /// </summary>
        private void SendEmail(int userId, string settingsName, TemplateHashtable hashTable, EcInvoice[] invoices, string billingEmail,
            bool sendToAdmin = false, string adminEmails = null)
        {
            var user = _userController.Value.GetUser(userId);

            var htmlMail = user.HtmlMail;

            var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, settingsName);

            // A disabled template is not an error: the method logs and returns, so callers cannot
            // tell whether mail was sent.
            if (!mailTemplate.Enable)
            {
                _taskManager.Write("Mail template disabled. Letters will not be sent.");
                return;
            }

            var subject = mailTemplate.Subject;
            var body = user.HtmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var priority = mailTemplate.Priority;
            var from = mailTemplate.From;
            // The billing email wins when present. Otherwise the mail goes to the user's primary
            // email.
            var to = string.IsNullOrEmpty(billingEmail) ? user.Email : billingEmail;
            var cc = string.Join(",", new[]
            {
                mailTemplate.CC, user.SecondaryEmail
            }.Where(o => o != null)
                .Select(o => o.Replace(";", ",").Trim())
                .Where(o => o != ""));

            // A UserName already set by the letter model is kept. Only when absent is the user's
            // first name used.
            if (!hashTable.ContainsKey("UserName"))
                hashTable.Add("UserName", user.FirstName);

            subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
            body = _packageController.Value.EvaluateTemplate(body, hashTable);

            var attachments = new Attachment[0];

            // Each invoice becomes a PDF attachment named Invoice_{id}.pdf. Azure invoices are
            // built by the Azure subscriptions controller, and all others by GetInvoice for the
            // same customer.
            if (invoices != null && invoices.Length > 0)
            {
                var customer = _userController.Value.GetUserInternally(userId);
                attachments = invoices.Select(item =>
                    new Attachment(new MemoryStream(
                            new InvoicePdfGenerator(
                                    item.IsAzure ? _azureSubscriptionsController.Value.GetAzureInvoice(item.Id, item.UserId) : GetInvoice(item, customer),
                                    _userController, _organizationController
                                ).GenerateDocument(_packageController, _hostingEnvironment)), $"Invoice_{item.Id}.pdf"))
                    .ToArray();
            }

            _taskManager.WriteParameter("to", to);
            _taskManager.WriteParameter("subject", subject);
            var result = _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(userId), priority, htmlMail, attachments,
                mailTemplate.AipLabelId, null, null);

            // A negative send result becomes a business exception, so admin copies are never sent
            // when the main send fails.
            if (result < 0)
                throw BusinessErrorCodes.Exception(result);

            if (sendToAdmin)
            {
                _taskManager.WriteParameter("sendToAdmin", sendToAdmin);
                // Admin addresses may be separated by semicolons or commas, and empty entries are
                // ignored. Each address gets its own message with the same CC and attachments, and
                // the first failing send throws and stops the rest.
                foreach (var address in (adminEmails ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                { 
                    _taskManager.WriteParameter("email", address);
                    _taskManager.WriteParameter("subject", subject);
                    var resultForSendToAdmin = _mailHelper.Value.SendMessage(from, address, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(userId), priority, htmlMail, attachments,
                        mailTemplate.AipLabelId, null, null);

                    if (resultForSendToAdmin < 0)
                        throw BusinessErrorCodes.Exception(resultForSendToAdmin);
                }
            }
        }

        /// <summary>
        /// Returns an Invoice document for the specific invoice Id.
        /// </summary>
        public Invoice GetInvoice(int userId, int invoiceId, UserInfo customer, SqlTransaction sqlTransaction = null)
        {
            // A missing invoice reaches the overload below as null and surfaces there as
            // ArgumentNullException. The optional transaction is passed through so the reads can
            // share the caller's SQL transaction.
            var ecInvoice = _ecommerceDataProvider.GetEcInvoice(userId, invoiceId, sqlTransaction);
            return GetInvoice(ecInvoice, customer, sqlTransaction);
        }

        /// <summary>
        /// The invoice message and pre-bill days come from the customer's settings, while items and
        /// payment items are loaded with the invoice's own user id. The result is always a
        /// non-Azure invoice with no unit column.
        /// </summary>
        public Invoice GetInvoice(EcInvoice ecInvoice, UserInfo customer, SqlTransaction sqlTransaction = null)
        {
            // Guard against a failed invoice lookup: the document cannot be built without the
            // invoice's id, user and date.
            if (ecInvoice == null)
                throw new ArgumentNullException(nameof(ecInvoice));

            var policy = new ECommercePolicy(customer.UserId, _userController);
            return new Invoice
            {
                IsAzureInvoice = false,
                InvoiceMessage = _userController.Value.GetUserSettings(customer.UserId, UserSettings.ECOMMERCE_POLICY)[UserSettings.ECOMMERCE_POLICY_InvoiceMessage],
                Date = ecInvoice.Date,
                Number = ecInvoice.Id.ToString(),
                Customer = customer,
                ShowUnitColumn = false,
                Items = _ecommerceDataProvider.GetInvoiceItems(ecInvoice.UserId, ecInvoice.Id, sqlTransaction).ToList(),
                PaymentItems = _ecommerceDataProvider.GetInvoicePaymentItems(ecInvoice.UserId, ecInvoice.Id, sqlTransaction).ToList(),
                TaxesAmount = ecInvoice.TaxesAmount ?? 0,
                PreBillDays = policy.PreBillDays
            };
        }

        /// <summary>
        /// Checks the given user's list from GetUsers with role 1 filtered out, and mails each user
        /// whose enabled limit is positive and below the current balance.
        /// </summary>
        public void SendCreditLimitExceedNotification(UserInfo user, bool notifyToAdmin, string adminEmailAddresses)
        {
            // Users with RoleId 1 are excluded before any balance is read.
            var userWithChilds = _userController.Value.GetUsers(user.Id, true, false, false).Where(info => info.RoleId != 1);

            foreach (var userWithChild in userWithChilds)
            {
                var curentBalance = _ecommerceDataProvider.GetCurrentBalanceForUser(userWithChild.UserId);
                // With a limit of 500, a balance of 620 triggers a letter; a balance of exactly
                // 500 or a limit of 0 does not. The limit comes through the out value from the
                // method above.
                if (IsUserLevelCreditLimitEnabled(userWithChild.UserId, out var userCreditLimit) && userCreditLimit > 0 && userCreditLimit < curentBalance)
                {
                    var hashTable = EcommerceCreditLimitExceedExtension.GetModel(userWithChild.UserId, userCreditLimit, curentBalance, _userController).GetTemplateHashtable(_userController.Value, _organizationController.Value);
                    // An exception from SendEmail is not caught here, so it ends the loop and the
                    // users not yet checked get no letter.
                    SendEmail(userWithChild.UserId, "SettingsEcommerceEmailTemplateCreditLimitExceed", hashTable, null, string.Empty, notifyToAdmin, adminEmailAddresses);
                }
            }
        }

        /// <summary>
        /// Unlike the cancelled and term-changed letters, every failure here, including model
        /// building, is caught and only logged as a warning.
        /// </summary>
        public void SendSubscriptionAddedNotification(int userId, int subscriptionId)
        {
            try
            {
                var letter = EcommerceSubscriptionLetterExtension.GetModel(this, _ecommerceDataProvider, userId, subscriptionId, _userController);
                var hashTable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                // Add-ons and plain subscriptions use different templates, both taken from the
                // same letter model.
                var settingsName = letter.IsAddon ? "EcommerceAddonAddedLetter" : "EcommerceSubscriptionAddedLetter";
                var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                var billingEmail = billingAddress == null ? string.Empty : billingAddress.Email;
                SendEmail(userId, settingsName, hashTable, null, billingEmail);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Failded to SendSubscriptionAddedNotification" + ex);
            }
        }

        public void SendSubscriptionCancelledNotification(int userId, int subscriptionId)
        {
            var letter = EcommerceSubscriptionLetterExtension.GetModel(this, _ecommerceDataProvider, userId, subscriptionId, _userController);

            // Cancelling an add-on sends nothing; only main subscriptions get a cancellation
            // letter.
            if (letter.IsAddon) return;

            var hashTable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            const string settingsName = "EcommerceSubscriptionCancelledLetter";

            var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);

            var billingEmail = billingAddress == null ? string.Empty : billingAddress.Email;

            SendEmail(userId, settingsName, hashTable, null, billingEmail);
        }

        /// <summary>
        /// Errors from building the model or sending propagate to the caller, as in the
        /// cancellation letter.
        /// </summary>
        public void SendSubscriptionTermChangedNotification(int userId, int subscriptionId, ProductPrice price, int oldPriceId)
        {
            // The letter receives both the new price and the old price id, so the template can
            // show the change of term.
            var letter = _ecommerceDataProvider.GetModel(this, userId, subscriptionId, price, oldPriceId, _userController);

            var hashTable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            const string settingsName = "EcommerceTermChangedLetter";

            var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);

            var billingEmail = billingAddress == null ? string.Empty : billingAddress.Email;

            SendEmail(userId, settingsName, hashTable, null, billingEmail);
        }

		#region IEcommerceController - file management

        /// <summary>
        /// Records the acting effective user id with the file. It is null when there is no security
        /// context or user.
        /// </summary>
        public int AddFile(BrilalinFileInfo file)
        {
            return _ecommerceDataProvider.AddFile(file, _securityContext?.User?.EffectiveUserId);
        }

        /// <summary>
        /// Order matters: administrators pass at once, an unknown file id is denied, and catalog
        /// images are open to every caller before any per-user check is made.
        /// </summary>
        public bool CanAccessFile(int id)
        {
            if (_securityContext.IsAdministrator)
                return true;

            var accessInfo = _ecommerceDataProvider.GetFileAccessInfo(id);
            if (accessInfo == null)
                return false;

            if (accessInfo.IsCatalogImage)
                return true;

            // Otherwise access is granted when the caller can reach the file's owner, or any user
            // that references the file; a file with no owner and no referencing users is denied.
            return accessInfo.OwnerUserId.HasValue && _securityContext.HasAccessToUserId(accessInfo.OwnerUserId.Value) ||
                   accessInfo.ReferencingUserIds.Any(_securityContext.HasAccessToUserId);
        }

        /// <summary>
        /// Returns the provider's record for the id directly, with no access check inside this
        /// method.
        /// </summary>
        public BrilalinFileInfo GetFile(int id)
        {
            return _ecommerceDataProvider.GetFile(id);
        }

        public string GetFileName(int id)
        {
            return _ecommerceDataProvider.GetFileName(id);
        }

        /// <summary>
        /// Returns a file record from the provider's name-and-size lookup rather than the full
        /// file.
        /// </summary>
        public BrilalinFileInfo GetFileNameSize(int id)
        {
            return _ecommerceDataProvider.GetFileNameSize(id);
        }
		#endregion
    }
}
