/*
 * Covers four jobs: a customer's account summary, single payments through gateway callbacks,
 * transaction lookups, and scheduling and running the batch charge. CreateTransaction has the data
 * provider write the transaction row and hands it a callback. The callback receives the new id and
 * calls the Authorize, ConnectWise or Wells Fargo gateway. Charge runs four stages in order: end
 * or charge due subscriptions, charge Azure invoices, issue invoices, then collect payments. It
 * records every failure in one dictionary and reports them all at the end. The invoice ids charged
 * in the earlier stages feed the invoices-only notifications of the last stage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using Transaction = TalleRex.Providers.Ecommerce.Transaction;
using TransactionType = TalleRex.Providers.Ecommerce.TransactionType;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
	public partial class EcommerceController : IEcommerceController
	{
		/// <summary>
		/// Past due is the unpaid total of open invoices older than the user's term days, minus
		/// credits not yet applied, floored at zero. Example: terms 30, invoices 45 and 10 days old
		/// with 100 and 50 unpaid, and 20 of unapplied payments give 100 - 20 = 80.
		/// </summary>
		public SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userId)
		{
			var invoices = _ecommerceDataProvider.GetNotPaidInvoicesForUser(userId);
			// Non-invoice rows that still have an unpaid remainder count as payments not yet
			// applied to any invoice.
			var notAppliedPaymentsAmount = _ecommerceDataProvider.GetTransactionsDataSourceFromDate(userId)
				.Where(t => t.Type != "Invoice" && t.Unpaid > 0)
				.Sum(i => i.Unpaid);
			var terms = GetEcUserInvoiceTerm(userId).TermDays;
			// TimeSpan.Days counts whole days and the test is strictly greater, so an invoice
			// exactly terms days old is not past due. A null UnpaidAmount counts as zero.
			var invoicesAmountPastDue = invoices
				.Where(x => (DateTime.Now.Subtract(x.CreatedAt).Days > terms))
				.Sum(item => item.UnpaidAmount ?? 0) - notAppliedPaymentsAmount;

			var briefInfo = new SubscriptionsBriefInfo
			{
				UserId = userId,
				CurrentBalance = _ecommerceDataProvider.GetCurrentBalanceForUser(userId),
				InvoicesAmountPastDue = Math.Max(invoicesAmountPastDue, 0),
				OpenInvoices = invoices.Length,
				NotAppliedPaymentsAmount = notAppliedPaymentsAmount,
				HasActiveSubscriptions = _ecommerceDataProvider.HasActiveSubscriptions(userId),
			};
			// With no next billing subscription, NextBillingDateTime and NextBillingAmount keep
			// their default values.
			var nextBillingSubscription = _ecommerceDataProvider.GetNextBillingSubscriptionForUser(userId);
			if (nextBillingSubscription != null)
			{
				briefInfo.NextBillingDateTime = nextBillingSubscription.NextBillingAt;
				briefInfo.NextBillingAmount =
					_ecommerceDataProvider.GetNextBillingAmountForSubscription(nextBillingSubscription);
			}

			return briefInfo;
		}

		/// <summary>
		/// Throws error -4100 for users who are not ecommerce customers. PaymentProfileId must be
		/// set, because .Value on a null int? throws. Each gateway branch wraps gateway errors in
		/// PaymentApiException. Any failure sends a failure notification and is rethrown to the
		/// caller.
		/// </summary>
		public int? CreateTransaction(EsTransaction esTransaction)
		{
			ArgumentNullException.ThrowIfNull(esTransaction, nameof(esTransaction));

			if (!IsEcommerceCustomer(esTransaction.UserId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			// Gateway clients come from the Owner of the EcommerceUser built for the transaction's
			// user, not from the user directly.
			var ecommerceUser = new EcommerceUser(_securityContext, _userController, _dataProvider,
					_apiEnviromentHelper, _serverController, esTransaction.UserId)
				.Owner;

			var customer = _ecommerceDataProvider.GetCustomerProfile(esTransaction.UserId);

			var paymentProfile = _ecommerceDataProvider.GetCustomerPaymentProfile(esTransaction.UserId,
				esTransaction.PaymentProfileId!.Value);
			//
			esTransaction.TransactionState = paymentProfile.ProfileType == ProfileType.WellsFargo
				? EsTransactionState.Pending
				: EsTransactionState.Success;
			try
			{
				// Set only inside the provider callbacks. If the profile type matches no case, no
				// row is created and 0 is returned.
				var transactionId = 0;
				switch (paymentProfile.ProfileType)
				{
					case ProfileType.Authorize:
						// The Authorize transaction uses the new row id as its PO number.
						// BusinessErrorException messages are joined with commas, so errors "A"
						// and "B" become "A,B".
						_ecommerceDataProvider.CreateTransaction(esTransaction, (id, _) =>
						{
							transactionId = id;
							try
							{
								var transaction =
									NewAuthorizeTransaction(esTransaction, id, paymentProfile);
								return ecommerceUser.GetAuthorizeClient(service =>
									service.CreateTransaction(customer.CustomerProfileId, transaction));
							}
							catch (BusinessErrorException e)
							{
								throw new PaymentApiException(string.Join(",",
										e.Errors.Select(error => error.Message).ToArray()),
									e);
							}
							catch (Exception e)
							{
								throw new PaymentApiException(e.Message, e);
							}
						});

						break;
					case ProfileType.ConnectWise:
						// The ConnectWise branch closes the ConnectWise invoice tied to the newly
						// created transaction id.
						_ecommerceDataProvider.CreateTransaction(esTransaction,
							(id, _) =>
							{
								transactionId = id;
								try
								{
									return CloseConnectWiseInvoice(transactionId);
								}
								catch (Exception e)
								{
									throw new PaymentApiException(e.Message, e);
								}
							});

						break;
					case ProfileType.WellsFargo:
						_ecommerceDataProvider.CreateTransaction(esTransaction,
							(id, _) =>
							{
								transactionId = id;
								// Copied onto esTransaction before NewACHPayment builds the ACH
								// payment from it, so the payment carries the new id.
								esTransaction.Id = id;

								var policy = new ECommercePolicy(ecommerceUser.UserId, _userController);
								var userInfo = _userController.Value.GetUser(ecommerceUser.UserId);

								try
								{
									var transaction =
										WellsFargoController.NewACHPayment(esTransaction, paymentProfile, policy,
											userInfo);

									return ecommerceUser.GetWellsFargoGateway(service =>
									{
										var result = service.OriginateACHPayment(transaction);

										// Error codes are concatenated, each followed by ";", so
										// codes "E1" and "E2" give "E1;E2;". Only
										// WellsFargoRequestException is wrapped in
										// PaymentApiException; other exceptions leave this
										// callback unchanged.
										if (!result.IsSuccess)
										{
											throw new WellsFargoRequestException(
												result.ErrorCodes.Aggregate("",
													(s, s1) => s + s1 + ";"),
												result.WellsFargoErrors.ToArray());
										}

										return transactionId.ToString();
									});
								}
								catch (WellsFargoRequestException exception)
								{
									throw new PaymentApiException(exception.Message, exception);
								}
							});
						break;
				}

				// Only Authorize payments get a success email here. The amount is negated because
				// payments are stored as negative amounts, so the notification shows a positive
				// sum.
				if (paymentProfile.ProfileType == ProfileType.Authorize)
					AddTaskSendEmailPaymentNotification(esTransaction.UserId, esTransaction.SubscriptionId,
						PaymentNotificationType.Success, -esTransaction.Amount, esTransaction.Comment,
						transactionId);

				return transactionId;
			}
			catch (Exception e)
			{
				// The failure email carries no transaction id. Only exceptions other than
				// PaymentApiException are written to the task log before the bare throw rethrows
				// with the original stack.
				AddTaskSendEmailPaymentNotification(esTransaction.UserId, esTransaction.SubscriptionId,
					PaymentNotificationType.Falure, -esTransaction.Amount, esTransaction.Comment, null);
				if (!(e is PaymentApiException))
				{
					_taskManager.WriteError(e);
				}

				throw;
			}
		}

		/// <summary>
		/// Flips signs for Authorize: a refund is sent as its own amount, and a payment is negated.
		/// A payment of -25 becomes a 25 auth-capture; a refund of 10 stays 10.
		/// </summary>
		private static Transaction
			NewAuthorizeTransaction(EsTransaction transaction, int id, EsCustomerPaymentProfile paymentProfile)
		{
			return new Transaction
			{
				PoNumber = id.ToString(),
				Amount = transaction.TransactionType == EsTransactionType.Refund
					? transaction.Amount
					: -transaction.Amount,
				PaymentProfileId = paymentProfile.CustomerPaymentProfileId,
				TransactionType = transaction.TransactionType == EsTransactionType.Refund
					? TransactionType.RefundTransaction
					: TransactionType.AuthCaptureTransaction
			};
		}

		public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow,
			int maximumRows, bool openInvoices)
		{
			if (!OwnerIsEcommerceOwner(userId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			return _ecommerceDataProvider.GetTransactionsDataSource(userId, subscriptionId, sortColumn, startRow,
				maximumRows, openInvoices);
		}

		/// <summary>
		/// Unlike the paged query and the single-row lookup, this count performs no ecommerce owner
		/// check.
		/// </summary>
		public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
		{
			return _ecommerceDataProvider.GetTransactionsDataSourceCount(userId, subscriptionId,
				openInvoices);
		}

		public DataTable GetTransactionsRow(int userId, int transactionId)
		{
			if (!OwnerIsEcommerceOwner(userId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			return _ecommerceDataProvider.GetTransactionsRow(userId, transactionId);
		}

		/// <summary>
		/// Details are always requested from the owner's Authorize client, whatever profile type
		/// the transaction used.
		/// </summary>
		public TransactionDetails GetEcTransactionDetails(int userId, string id)
		{
			if (!OwnerIsEcommerceOwner(userId))
			{
				throw BusinessErrorCodes.Exception(-4100);
			}

			var ownerUser = new EcommerceUser(_securityContext, _userController, _dataProvider,
					_apiEnviromentHelper, _serverController, userId)
				.Owner;

			return ownerUser.GetAuthorizeClient(service =>
				service.GetTransactionDetails(id));
		}

		/// <summary>
		/// Runs as user 1 through ExecuteBehalf. With oneTime set, nothing is added if a one-time
		/// charge task already exists. When silent is true, errors are logged instead of thrown.
		/// </summary>
		public void AddChargeTask(bool oneTime, bool silent)
		{
			_securityContext.ExecuteBehalf(1, () =>
			{
				try
				{
					if (oneTime && _ecommerceDataProvider.AnyOneTimeChargeTask())
					{
						return;
					}

					var schedule = _schedulerController.Value;

					// A one-time schedule starts and next runs one minute in the past, so it is
					// already due. A daily schedule starts at 00:05 today, next runs at 00:05
					// tomorrow and repeats every 86400 seconds (24 hours), with a window covering
					// the whole day.
					var scheduleInfo = new ScheduleInfo
					{
						PackageId = 1,
						TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE",
						ScheduleName = "Ecommerce Charge Task",
						ScheduleType = oneTime ? ScheduleType.Once : ScheduleType.Daily,
						FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
						ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
						Interval = 60 * 60 * 24,
						StartTime = oneTime ? DateTime.Now.AddMinutes(-1) : DateTime.Now.Date.AddMinutes(5),
						NextRun = oneTime ? DateTime.Now.AddMinutes(-1) : DateTime.Now.Date.AddDays(1).AddMinutes(5),
						MaxExecutionTime = 3600,
						Priority = SchedulePriority.AboveNormal,
						Enabled = true,
						MonthDay = 1,
						WeekDays = ScheduleWeekDays.None,
						HistoriesNumber = 0
					};

					schedule.AddScheduleInternal(scheduleInfo);
				}
				catch (Exception e)
				{
					if (!silent)
					{
						throw;
					}

					_taskManager.WriteError(e);
				}
			});
		}

		/// <summary>
		/// Keeps exactly the needed scheduling state: adds a daily charge task when any user has
		/// ecommerce enabled and none exists, and otherwise deletes every schedule with the charge
		/// task id. AddChargeTask is called non-silently, so its errors propagate.
		/// </summary>
		public void UpdateTasks()
		{
			if (_ecommerceDataProvider.AnyEcommerceEnabledUser())
			{
				if (!_ecommerceDataProvider.AnyDaylyChargeTask())
				{
					AddChargeTask(false, false);
				}
			}
			else
			{
				_schedulerController.Value.DeleteSchedules("SCHEDULE_TASK_ECOMMERCE_CHARGE");
			}
		}

		/// <summary>
		/// A null id array processes every due subscription; otherwise only the listed ones. Runs
		/// as user 1 while holding _lockObject, so calls sharing that lock never overlap. Returns
		/// true when at least one payment callback created a transaction.
		/// </summary>
		public bool Charge(int[] subscriptionIdsForChargeOnBuyPayment = null, int billThruDays = 0)
		{
			var result = false;

			lock (_lockObject)
			{
				_securityContext.ExecuteBehalf(1, () =>
				{
					var failedChargeSubscriptions = new Dictionary<Subscription, Exception>();

					var policy = new ECommercePolicy(1, _userController);
					// The pre-bill days come from user 1's policy and apply to every subscription
					// in the run.
					var daysBeforeChargePayment = policy.PreBillDays;

					var needChargeSubscriptions = _ecommerceDataProvider
						.GetNeedChargeSubscriptions(daysBeforeChargePayment, billThruDays);

					foreach (var subscription in needChargeSubscriptions)
					{
						// Filter subscriptions for charge other subscriptions for a customer.
						if (!(subscriptionIdsForChargeOnBuyPayment == null ||
						      subscriptionIdsForChargeOnBuyPayment.Contains(subscription.Id))) continue;

						try
						{
							// Subscriptions flagged to cancel at period end are set to canceled
							// with the inactive package status under an audit entry; all others
							// get a charge. A failure is recorded and the loop moves on.
							if (subscription.CancelAtEndOfPeriod)
							{
								// Set cancelled
								_taskManager.Write(
									$"SubscriptionSetCanceled (subscriptionId: {subscription.Id}, " +
									$"UserId: {subscription.UserId})");

								WarnIfCancellingWithActiveAzure(subscription);

								AuditSpaceStatusChange(
									"SubscriptionCancelledAtEndOfPeriod",
									subscription.UserId,
									subscription.Id,
									() => _ecommerceDataProvider.SubscriptionSetCanceled(
										this,
										_domainRegistrarController.Value,
										subscription.UserId,
										subscription.Id, true, GetInactivePackageStatus(subscription.UserId)));
							}
							else
							{
								_taskManager.Write(
									$"SubscriptionAddCharge (subscriptionId: {subscription.Id}, " +
									$"UserId: {subscription.UserId})");

								_ecommerceDataProvider.SubscriptionAddCharge(subscription, _taskManager);
							}
						}
						catch (Exception e)
						{
							_taskManager.WriteError(e);
							failedChargeSubscriptions.Add(subscription, e);
						}
					}

					// Collection of invoices for charge. Method "SubscriptionAddCharge" is a better place 
					// for this code but we need some Azure dependencies there 
					// and from 'TalleRex.EnterpriseServer.Code' they are inaccessible.
					var successfulChargeInvoices = new List<int>();
					// Maps each successfully charged invoice id to its user, so the payment stage
					// can pick out one user's invoices.
					var successfulChargeInvoiceUsers = new Dictionary<int, int>();

					var needChargeAzureInvoices = _ecommerceDataProvider.GetNeedChargeAzureInvoices();

					foreach (var invoice in needChargeAzureInvoices)
					{
						_taskManager.Write($"SubscriptionAddAzureInvoiceCharge (invoiceId: {invoice.Id}, UserId: {invoice.UserId})");

						try
						{
							// Only invoices tied to a subscription are charged and taxed. Invoices
							// without one go straight to the successful lists.
							if (invoice.SubscriptionId != null)
							{
								if (subscriptionIdsForChargeOnBuyPayment != null &&
								    !subscriptionIdsForChargeOnBuyPayment.Contains((int)invoice.SubscriptionId))
								{
									// Skipping inside the try means the invoice is never added to
									// the successful lists.
									continue;
								}

								SubscriptionAddAzureInvoiceCharge(invoice);
								CreateTaxTransactionForOrder(invoice.UserId, invoice.SubscriptionId.Value, invoice.Id);
							}

							successfulChargeInvoices.Add(invoice.Id);
							successfulChargeInvoiceUsers[invoice.Id] = invoice.UserId;
						}
						catch (Exception e)
						{
							_taskManager.WriteError(e);
							// Azure invoice failures go into the same dictionary as subscription
							// failures, so the final report covers both.
							AddAzureInvoiceChargeFailure(failedChargeSubscriptions, invoice, e);
						}
					}

					var needInvoiceSubscriptions =
						_ecommerceDataProvider.GetNeedInvoiceSubscriptions(daysBeforeChargePayment);
					foreach (var subscription in needInvoiceSubscriptions)
					{
						if (subscriptionIdsForChargeOnBuyPayment == null ||
						    subscriptionIdsForChargeOnBuyPayment.Contains(subscription.Id))
						{
							_taskManager.Write($"SubscriptionAddInvoice (subscriptionId: {subscription.Id}, " +
							                   $"UserId: {subscription.UserId}," +
							                   $"Date: {subscription.InvoiceDate})");
							// Only a non-null invoice id is listed and taxed. This loop has no
							// catch, so an exception here leaves Charge before the failure report
							// is sent.
							var invoiceId = SubscriptionAddInvoice(subscription);
							if (invoiceId != null)
							{
								successfulChargeInvoices.Add(invoiceId.Value);
								successfulChargeInvoiceUsers[invoiceId.Value] = subscription.UserId;
								CreateTaxTransactionForOrder(subscription.UserId, subscription.Id, invoiceId.Value);
							}
						}
					}

					var needPaymentSubscriptions = _ecommerceDataProvider.GetNeedPaymentSubscriptions();
					foreach (var subscription in needPaymentSubscriptions)
					{
						if (subscriptionIdsForChargeOnBuyPayment == null ||
						    subscriptionIdsForChargeOnBuyPayment.Contains(subscription.Id))
						{
							try
							{
								// Subscriptions with a payment profile are charged. Without one,
								// the user's newly charged invoices are emailed once, with
								// duplicate ids removed. Removing those ids afterwards stops a
								// second subscription of the same user from sending them again.
								if (subscription.PaymentProfileId != null)
								{
									_taskManager.Write(
										$"SubscriptionAddPayment (subscriptionId: {subscription.Id}, " +
										$"UserId: {subscription.UserId})");
									result |= SubscriptionAddPayment(subscriptionIdsForChargeOnBuyPayment, subscription);
								}
								else if (successfulChargeInvoices.Any(id => successfulChargeInvoiceUsers[id] == subscription.UserId))
								{
									AddTaskSendEmailPaymentNotification(subscription.UserId,
										subscription.Id, PaymentNotificationType.InvoicesOnly, 0, "",
										null, successfulChargeInvoices.Where(id => successfulChargeInvoiceUsers[id] == subscription.UserId).Distinct().ToArray());
									successfulChargeInvoices.RemoveAll(id => successfulChargeInvoiceUsers[id] == subscription.UserId);
								}
							}
							catch (PaymentApiException e)
							{
								_taskManager.WriteWarning($"PaymentApiException (subscriptionId: {subscription.Id}, " +
								                          $"UserId: {subscription.UserId}). {e.Message}");
								failedChargeSubscriptions.Add(subscription, e);
							}
							catch (Exception e)
							{
								_taskManager.WriteError(e);
								failedChargeSubscriptions.Add(subscription, e);
							}
						}
					}

					// Sent once, after all four stages, with everything gathered in
					// failedChargeSubscriptions.
					SendFailedChargesReport(failedChargeSubscriptions);
				});
			}

			return result;
		}

		/// <summary>
		/// Reads the overdue-days setting from the owner's settings: a missing value means "0", and
		/// the text is parsed with the invariant culture. Text that is not a number throws
		/// FormatException.
		/// </summary>
		private bool SubscriptionAddPayment(int[] subscriptionIdsForChargeOnBuyPayment,
			Subscription subscription)
		{
			var result = false;
			var daysForSuspend = int.Parse(new EcommerceUser(_securityContext, _userController,
				_dataProvider, _apiEnviromentHelper, _serverController, subscription.UserId)
				.Owner.Settings[UserSettings.ECOMMERCE_POLICY_NumberOfOverduePaymentDays] ?? "0",
				global::System.Globalization.CultureInfo.InvariantCulture);

			_ecommerceDataProvider.SubscriptionAddPayment(
				this,
				subscription.UserId,
				subscription.Id,
				GetActivePackageStatus(subscription.UserId),
				GetInactivePackageStatus(subscription.UserId),
				daysForSuspend,
				(item, amount, comment) =>
				{
					// A positive amount from the provider becomes a refund and a negative one a
					// payment. Either way, each call goes through CreateTransaction with its
					// notifications.
					var transactionId = CreateTransaction(
						new EsTransaction
						{
							UserId = item.UserId,
							SubscriptionId = item.Id,
							Amount = amount,
							PaymentProfileId = item.PaymentProfileId,
							TransactionType =
								amount > 0
									? EsTransactionType.Refund
									: EsTransactionType.Payment,
							Comment = comment
						});
					result = true;
					// Only a created payment (negative amount) is applied to the user's unpaid
					// invoices, using its transaction id.
					if (transactionId != null && amount < 0)
					{
						_ecommerceDataProvider.ProcessNotPaidInvoices(item.UserId, item.Id, transactionId.Value);
					}
				}, (packageId, status) =>
				{
					// Package status changes only in full runs; charges limited to a list of
					// bought subscriptions leave package status alone.
					if (subscriptionIdsForChargeOnBuyPayment == null) // Disable auto action payment.
					{
						_packageController.Value.ChangePackageStatus(packageId, status, false);
					}
				});

			return result;
		}

		/// <summary>
		/// The ConnectWise customer is loaded once, before the provider call. The callback then
		/// creates the ConnectWise invoice with the SQL transaction it is given. Errors are logged
		/// and rethrown so the provider sees the failure. A null customer PO is sent as an empty
		/// string.
		/// </summary>
		private int? SubscriptionAddInvoice(SubscriptionExt subscription)
		{
			UserInfoInternal customer = null;
			var isSubscriptionPaymentProfileConnectWise = IsSubscriptionPaymentProfileConnectWise(
				subscription.UserId, subscription.Id);
			if (isSubscriptionPaymentProfileConnectWise)
			{
				customer = _userController.Value.GetUserInternally(subscription.UserId);
			}

			return _ecommerceDataProvider.SubscriptionAddInvoice(subscription, (sqlTransaction, invoice) =>
			{
				if (!isSubscriptionPaymentProfileConnectWise)
				{
					return;
				}

				using (_taskManager.StartTask("ECOMMERCE", "CreateConnectWiseInvoice"))
				{
					try
					{
						CreateConnectWiseInvoice(invoice, customer,
							sqlTransaction, null, subscription.CustomerPo ?? string.Empty);
					}
					catch (Exception e)
					{
						_taskManager.WriteError(e);
						throw;
					}
				}
			});
		}

		/// <summary>
		/// Follows SubscriptionAddInvoice, but also loads the Azure invoice and the subscription's
		/// customer PO for ConnectWise profiles. If the subscription is not found, customerPo
		/// becomes null rather than empty. Invoices without a subscription never take the
		/// ConnectWise path.
		/// </summary>
		private void SubscriptionAddAzureInvoiceCharge(EcInvoice invoice)
		{
			Common.OfflineDocuments.Models.Invoice azureInvoice = null;
			UserInfoInternal customer = null;
			var isSubscriptionPaymentProfileConnectWise = invoice.SubscriptionId.HasValue &&
			                                              IsSubscriptionPaymentProfileConnectWise(invoice.UserId, invoice.SubscriptionId.Value);
			var customerPo = string.Empty;

			if (isSubscriptionPaymentProfileConnectWise)
			{
				customer = _userController.Value.GetUserInternally(invoice.UserId);
				azureInvoice = _azureSubscriptionsController.Value.GetAzureInvoice(invoice.Id, invoice.UserId);

				var subscription = _ecommerceDataProvider.GetEcSubscription(invoice.UserId,
					invoice.SubscriptionId.Value);
				customerPo = subscription?.CustomerPo;
			}


			_ecommerceDataProvider.SubscriptionAddAzureInvoiceCharge(invoice.UserId, invoice.Id, sqlTransaction =>
			{
				if (!isSubscriptionPaymentProfileConnectWise)
				{
					return;
				}

				using (_taskManager.StartTask("ECOMMERCE", "CreateConnectWiseInvoice"))
				{
					try
					{
						CreateConnectWiseInvoice(invoice, customer, sqlTransaction, azureInvoice, customerPo);
					}
					catch (Exception e)
					{
						_taskManager.WriteError(e);
						throw;
					}
				}
			});
		}
	}
}
