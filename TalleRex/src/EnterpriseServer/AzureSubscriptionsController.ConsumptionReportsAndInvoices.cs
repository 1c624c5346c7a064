/*
 * Builds Azure consumption reports and turns Azure utilization records that are not yet invoiced
 * into e-commerce invoices, alongside helpers for the billing start day, customer budgets and
 * minimum billing dates. The public CreateECommerceInvoices groups a package's packages by owning
 * user, collects one InitialDataForInvoicesCalc per eligible organization, and passes them to the
 * private overload, which opens a task and reads the user's billing period start day.
 * CreateECommerceInvoicesInternal calls PrepareDataForCreateInvoices twice: first without a unit
 * of work, to total every amount for the credit-interval check, and then once per organization
 * inside its own RepeatableRead UnitOfWork, where the invoices are created and committed. Several
 * methods wrap their work in task-manager StartTask/CompleteTask pairs and log errors to that
 * task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Data;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Core.Common;
using Math = System.Math;

namespace TalleRex.EnterpriseServer
{
	public partial class AzureSubscriptionsController : IAzureSubscriptionsController
	{
		/// <summary>
		/// Loads the organization's consumed report for the given rate card and billing period,
		/// then fills in display, budget, notification and suspension fields from the caller's
		/// arguments and the organization's O365 settings. The returned object is the same instance
		/// the data provider returned, modified in place.
		/// </summary>
		private ConsumedReport GetConsumedReportForSubscription(int billingYear, int billingMonth, int billingPeriodStartDay, int organizationItemId, RateCard rateCard, int marginPercent, string organizationName, string userName, string companyName, Subscriptionn subscription, OrganizationO365Settings o365Settings, int defaultBudget, UserInfo user, int warningPercentage, int suspendPercentage, bool automaticallySuspendSubscription, string currency)
		{
			ConsumedReport result;
			try
			{
				// The zero, 0.0 and null arguments are passed as given. Only the organization,
				// rate card and billing period select the report here.
				ConsumedReport consumedReport = Singleton<AzureDataProvider>.Inst.GetOrganizationAzureConsumedReport(_systemController, organizationItemId, rateCard.Id, billingYear, billingMonth, billingPeriodStartDay, 0, 0.0, null, null, null);
				// Every rate of every report item gets the same margin percent, so a later margin
				// calculation uses one uniform value per organization.
				foreach (ConsumedReportItem consumedReportItem in consumedReport.ReportItems)
				{
					foreach (RateWithMaxValue rateWithMaxValue in consumedReportItem.RatesWithMaxValue)
					{
						rateWithMaxValue.MarginPercent = (double)marginPercent;
					}
				}
				consumedReport.OrganizationName = organizationName;
				consumedReport.CustomerName = userName;
				consumedReport.CompanyName = companyName;
				consumedReport.SubscriptionId = subscription.Id;
				consumedReport.SubscriptionFriendlyName = subscription.FriendlyName;
				ConsumedReport consumedReport2 = consumedReport;
				int? budget = o365Settings.OrganizationAzureSettings.Budget;
				// The organization's own budget wins when it is set; otherwise the caller's
				// default is used. For example, a null Budget with defaultBudget 500 gives 500.0.
				consumedReport2.Budget = (double)((budget != null) ? budget.GetValueOrDefault() : defaultBudget);
				consumedReport.EmailForNotifications = user.Email;
				consumedReport.WarningPercentage = (double)warningPercentage;
				consumedReport.SuspendPercentage = (double)suspendPercentage;
				consumedReport.AutomaticallySuspendSubscription = automaticallySuspendSubscription;
				consumedReport.SubscriptionState = o365Settings.OrganizationAzureSettings.MosSubscriptionState;
				consumedReport.Currency = currency;
				consumedReport.CustomerEmail = o365Settings.EmailAddressesToNotify;
				consumedReport.NeedSendReportToCustomer = o365Settings.OrganizationAzureSettings.SendConsumptionReport;
				result = consumedReport;
			}
			catch (Exception ex)
			{
				// The error is logged in a short-lived task of its own, opened and completed here,
				// and the exception is then rethrown unchanged to the caller.
				_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "CONSUMPTION_REPORT");
				_taskManager.Value.WriteError(ex);
				_taskManager.Value.CompleteTask();
				throw;
			}
			return result;
		}

		/// <summary>
		/// Adds the margin to the cost for each month-to-date point, index by index. For example,
		/// values [10, 20] and margins [1, 2] give [11, 22].
		/// </summary>
		public IEnumerable<double> GetExtCostMarginsValues(BurnRateData burnRateData)
		{
			List<double> list = new List<double>();
			// The loop is bounded by the values list, so MonthToDateMargins needs at least as many
			// entries, or indexing throws ArgumentOutOfRangeException.
			for (int i = 0; i < burnRateData.MonthToDateValues.Count; i++)
			{
				list.Add(burnRateData.MonthToDateValues[i] + burnRateData.MonthToDateMargins[i]);
			}
			return list;
		}

		/// <summary>
		/// Forecast counterpart of GetExtCostMarginsValues: it pairs ForecastValues with
		/// ForecastMargins by index. The margins list needs at least as many entries as the values
		/// list.
		/// </summary>
		public IEnumerable<double> GetForecastExtCostMarginsValues(BurnRateData burnRateData)
		{
			List<double> list = new List<double>();
			for (int i = 0; i < burnRateData.ForecastValues.Count; i++)
			{
				list.Add(burnRateData.ForecastValues[i] + burnRateData.ForecastMargins[i]);
			}
			return list;
		}

		/// <summary>
		/// Reads the billing start day from the first ';'-separated field of the user's
		/// AzureBillingPolicy setting. For example, "15;…" gives 15.
		/// </summary>
		public int GetAzureBillingPeriodStartDay(int userId)
		{
			int result = 1;
			try
			{
				// Any failure, such as a missing setting, a missing key or a non-numeric field, is
				// swallowed, and the default day 1 is returned. A stored field of "0" parses and
				// is returned as 0, whereas GenerateConsumptionReportDataInternal maps 0 to 1.
				result = int.Parse(_userController.Value.GetUserSettings(userId, "AzurePolicy")["AzureBillingPolicy"].Split(new char[]
				{
					';'
				})[0]);
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Builds the report bytes first and only then creates the folder and the file, so a
		/// failure while building leaves nothing on disk. The whole byte array is written as one
		/// appended chunk.
		/// </summary>
		public void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
		{
			byte[] bytes = GenerateConsumptionReportDataInternal(itemId, packageId, billingYear, billingMonth, isAdminFormat);
			_filesController.Value.CreateFolder(packageId, directory);
			// The path is relative to the package's file space and is joined with the platform
			// separator.
			string text = System.IO.Path.Combine(directory, file);
			_filesController.Value.CreateFile(packageId, text);
			_filesController.Value.AppendFileBinaryChunk(packageId, text, bytes);
		}

		/// <summary>
		/// Returns the Excel report bytes only when the effective user, not merely the logged-in
		/// principal, has the Administrator role. Any other role gets a plain Exception.
		/// </summary>
		public byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
		{
			EnterpriseServerPrincipal user = _securityContext.Value.User;
			UserInfo user2 = _userController.Value.GetUser(user.EffectiveUserId);
			if (user2.Role != UserRole.Administrator)
			{
				throw new Exception("Only serveradmin has access.");
			}
			return GenerateConsumptionReportDataInternal(itemId, packageId, billingYear, billingMonth, isAdminFormat);
		}

		/// <summary>
		/// Shared by the file and data entry points. The billing start day comes from the package
		/// owner's settings, not from the caller's.
		/// </summary>
		private byte[] GenerateConsumptionReportDataInternal(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
		{
			PackageInfo package = _packageController.Value.GetPackage(packageId);
			int intArrayElementOrZero = _userController.Value.GetUserSettings(package.UserId, "AzurePolicy").GetIntArrayElementOrZero("AzureBillingPolicy", ';', 0);
			// A missing or zero policy value is treated as day 1, so the period always starts on a
			// real day of the month.
			if (intArrayElementOrZero == 0)
			{
				intArrayElementOrZero = 1;
			}
			return GetOrganizationsAzureConsumedReportExcelData(packageId, itemId, billingYear, billingMonth, intArrayElementOrZero, isAdminFormat).ToArray();
		}

		/// <summary>
		/// Pushes the organization's locally stored Azure budget to the customer's tenant when the
		/// two differ. Errors are recorded in the returned ResultObject and the task log instead of
		/// being thrown, and the task is always completed in the finally block.
		/// </summary>
		public ResultObject SyncAzureCustomerBudget(int itemId)
		{
			ResultObject resultObject = _taskManager.Value.StartResultTask<ResultObject>("MICROSOFT_ONLINE_SERVICES", "SET_AZURE_CUSTOMER_BUDGET");
			try
			{
				Organization organization = _organizationController.Value.GetOrganization(itemId);
				if (organization == null)
				{
					// Raised inside the try, so an unknown itemId becomes an error entry on the
					// result rather than an exception for the caller.
					throw new ApplicationException("Organization not found");
				}
				int mosServiceId = _microsoftOnlineServicesController.Value.GetMosServiceId(organization.PackageId);
				OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				TalleRex.CoreEsToServerProxy.Proxy.MicrosoftOnlineServices microsoftOnlineServices = _microsoftOnlineServicesController.Value.GetMicrosoftOnlineServices(mosServiceId, 0);
				// Organizations without a tenant, Azure settings or a budget are skipped silently,
				// and the result carries no messages for them.
				if (organizationO365Settings.TenantId != null)
				{
					OrganizationAzureSettings organizationAzureSettings = organizationO365Settings.OrganizationAzureSettings;
					if (((organizationAzureSettings != null) ? organizationAzureSettings.Budget : null) != null)
					{
						decimal d = (decimal)organizationO365Settings.OrganizationAzureSettings.Budget.Value;
						int.Parse(_packageController.Value.GetPackageQuota(organization.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue.ToString());
						decimal num = d;
						// The tenant's current budget is read first, so the log records both the
						// old and the new value even when nothing changes.
						decimal customerBudget = microsoftOnlineServices.GetCustomerBudget(organizationO365Settings.TenantId.Value);
						string message = string.Format("Azure budget for Org '{0}': oldValue {1:F} new value {2:F}", organization.DistinguishedName, customerBudget, num);
						_taskManager.Value.Write(message, Array.Empty<string>());
						// Differences below one cent are ignored, which avoids needless remote
						// writes caused by rounding. For example, a remote 100.00 against a local
						// 100 does nothing, while 100 against 150 sets 150.
						if (Math.Abs(customerBudget - num) >= 0.01m)
						{
							message = string.Format("Azure budget for Org '{0}' was changed from {1:F} to {2:F}", organization.DistinguishedName, customerBudget, num);
							_taskManager.Value.Write(message, Array.Empty<string>());
							resultObject.InfoMessages.Add(message);
							microsoftOnlineServices.SetCustomerBudget(organizationO365Settings.TenantId.Value, num);
						}
					}
				}
			}
			catch (Exception ex)
			{
				resultObject.AddError(ex.Message, ex);
				_taskManager.Value.WriteError(ex);
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
			return resultObject;
		}

		/// <summary>
		/// Returns the latest usage end time among stored utilization records, converted from UTC
		/// to server local time.
		/// </summary>
		public DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
		{
			DateTime? result;
			using (EnterpriseServerContext enterpriseServerContext = CreateDbContext(null))
			{
				// An itemId of 0 means no organization filter, so the maximum is taken over the
				// whole table.
				DateTime? dateTime = (from record in enterpriseServerContext.AzureUtilizationRecords
				where itemId == 0 || record.OrganizationItemId == itemId
				select record).Max((UtilizationRecord record) => record.UsageEndTimeUtc);
				// A null maximum stays null. Only a present value is converted with ToLocalTime.
				result = ((dateTime != null) ? new DateTime?(dateTime.GetValueOrDefault().ToLocalTime()) : null);
			}
			return result;
		}

		/// <summary>
		/// Finds the first e-commerce subscription of the package owner for this package that has
		/// the Mos.EnableAzureSubscriptions boolean quota enabled. It returns 0 when there is none,
		/// which callers treat as "not billable".
		/// </summary>
		public int GetEcSubscriptionIdForOrganization(int organizationItemId)
		{
			Organization organization = _organizationController.Value.GetOrganization(organizationItemId);
			PackageInfo package = _packageController.Value.GetPackage(organization.PackageId);
			Subscription subscription = Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptionsWithEnabledBooleanQuota(package.UserId, package.PackageId, "Mos.EnableAzureSubscriptions").FirstOrDefault<Subscription>();
			if (subscription == null)
			{
				return 0;
			}
			return subscription.Id;
		}

		/// <summary>
		/// Stamps the same minimum usage start date on every organization of the package that has
		/// O365 settings, a tenant and Azure settings. PrepareDataForCreateInvoices later uses that
		/// date, converted to UTC, as the lower bound for records still to be invoiced.
		/// </summary>
		public void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate)
		{
			using (IEnumerator<Organization> enumerator = _organizationController.Value.GetOrganizations(packageId, true).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Organization organization = enumerator.Current;
					OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
					if (organizationO365Settings != null && organizationO365Settings.TenantId != null && organizationO365Settings.OrganizationAzureSettings != null)
					{
						organizationO365Settings.OrganizationAzureSettings.MinUsageStartTime = new DateTime?(minAzureBillingDate);
						_organizationController.Value.UpdateOrganizationO365Settings(organization.Id, organizationO365Settings);
					}
				}
			}
		}

		/// <summary>
		/// Creates invoices for every user who owns a package under packageId and returns them
		/// keyed by organization. Failures for one user are logged and do not stop the other users.
		/// </summary>
		public Dictionary<Organization, List<AzureEcInvoice>> CreateECommerceInvoices(int packageId, bool forAzurePlan)
		{
			Dictionary<Organization, List<AzureEcInvoice>> dictionary = new Dictionary<Organization, List<AzureEcInvoice>>();
			// Grouping by UserId lets each owner's organizations share one credit-interval check
			// and one billing start day in the later calculation.
			using (var enumerator = _packageController.Value.GetPackagePackages(packageId, true).GroupBy((PackageInfo packageInfo) => packageInfo.UserId).Select((IGrouping<int, PackageInfo> infos) => new { UserId = infos.Key, Packages = infos }).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					var item = enumerator.Current;
					UserInfo user = _userController.Value.GetUser(item.UserId);
					List<AzureSubscriptionsController.InitialDataForInvoicesCalc> list = new List<AzureSubscriptionsController.InitialDataForInvoicesCalc>();
					// Ends up holding the last package that contributed an organization. It stays
					// 0 when none did, and it is the package whose Mos.AzureCreditInterval quota
					// is read downstream.
					int packageId2 = 0;
					foreach (PackageInfo packageInfo in item.Packages)
					{
						// Only packages that have the MicrosoftOnlineServices service assigned are
						// considered.
						if (_packageController.Value.GetPackageServiceId(packageInfo.PackageId, "MicrosoftOnlineServices") != 0)
						{
							PartnerBillingProfile partnerBillingProfileFromServiceSettings = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(packageInfo.PackageId);
							string currency = partnerBillingProfileFromServiceSettings.BillingCurrency;
							string region = partnerBillingProfileFromServiceSettings.Country;
							List<RateCard> list2 = new List<RateCard>();
							// The rate card list is reloaded for each qualifying package. The card
							// is chosen by the billing profile's currency and country.
							ObjectUtils.FillCollectionFromDataSet<RateCard>(list2, Singleton<AzureDataProvider>.Inst.GetAzureRateCards());
							RateCard rateCard = list2.FirstOrDefault((RateCard r) => r.Currency == currency && r.Region == region);
							int quotaAllocatedValue = _packageController.Value.GetPackageQuota(packageInfo.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue;
							bool flag = rateCard == null;
							// Without a matching rate card, organizations are still taken only for
							// Azure plan billing, with RateCardId recorded as 0.
							if (!flag || forAzurePlan)
							{
								using (IEnumerator<Organization> enumerator3 = _organizationController.Value.GetOrganizations(packageInfo.PackageId, true).GetEnumerator())
								{
									while (enumerator3.MoveNext())
									{
										Organization organization = enumerator3.Current;
										OrganizationO365Settings organizationO365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
										if (organizationO365Settings != null)
										{
											if (organizationO365Settings.TenantId != null)
											{
												// An organization qualifies only when it has
												// settings, a tenant, an Azure SubscriptionId and a
												// non-zero e-commerce subscription. Only the last
												// condition produces a warning when it fails.
												if (organizationO365Settings.OrganizationAzureSettings?.SubscriptionId != null)
												{
													if (GetEcSubscriptionIdForOrganization(organization.Id) != 0)
													{
														packageId2 = packageInfo.PackageId;
														list.Add(new AzureSubscriptionsController.InitialDataForInvoicesCalc
														{
															OrganizationItemId = organization.Id,
															Currency = currency,
															MarginPercent = quotaAllocatedValue,
															RateCardId = rateCard?.Id ?? 0
														});
													}
													else
													{
														_taskManager.Value.WriteWarning("Organization '" + organization.Name + "' is missed because has no CYNEDEX Subscription.", Array.Empty<string>());
													}
												}
											}
										}
									}
								}
							}
						}
					}
					try
					{
						// The call still runs when no organization qualified. Results are grouped
						// so that each organization maps to the invoices created for it.
						foreach (IGrouping<Organization, AzureSubscriptionsController.CreateInvoiceResult> grouping in from invoiceResult in this.CreateECommerceInvoices(user.Id, packageId2, list, forAzurePlan)
						group invoiceResult by invoiceResult.Organization)
						{
							// Each invoice id is loaded back as a full AzureEcInvoice. A repeated
							// organization key would overwrite the earlier entry.
							dictionary[grouping.Key] = (from resultForOrg in grouping
							select Singleton<AzureDataProvider>.Inst.GetAzureEcInvoice((int)resultForOrg.InvoiceId)).ToList<AzureEcInvoice>();
						}
					}
					catch (Exception ex)
					{
						// A failing user is logged with its id, and processing moves on to the
						// next user. Invoices already committed for that user's earlier
						// organizations remain in the database.
						_taskManager.Value.WriteError(ex, string.Format("UserId: {0}", item.UserId), Array.Empty<string>());
					}
					// dictionary.Count accumulates over all users processed so far, so it is a
					// running total rather than a per-user count.
					_taskManager.Value.Write("CreateECommerceInvoices processed. " + string.Format("UserId: {0}. ", user.UserId) + string.Format("Number of processed Organizations: {0}", dictionary.Count), Array.Empty<string>());
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Wraps the invoice calculation in its own task and resolves the user's billing start day.
		/// Errors are logged and rethrown, and the task is completed in every case.
		/// </summary>
		private List<AzureSubscriptionsController.CreateInvoiceResult> CreateECommerceInvoices(int userId, int packageId, List<AzureSubscriptionsController.InitialDataForInvoicesCalc> inputDataForInvoicesCalc, bool forAzurePlan)
		{
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_ECOMMERCE_INVOICES");
			List<AzureSubscriptionsController.CreateInvoiceResult> result;
			try
			{
				int azureBillingPeriodStartDay = GetAzureBillingPeriodStartDay(userId);
				result = this.CreateECommerceInvoicesInternal(userId, packageId, azureBillingPeriodStartDay, inputDataForInvoicesCalc, forAzurePlan);
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
				throw;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
			return result;
		}

		/// <summary>
		/// Invoice creation runs per organization, and each organization's invoices commit in their
		/// own transaction. An exception rolls back only the current organization and then stops
		/// the loop, so organizations committed earlier stay committed.
		/// </summary>
		private List<AzureSubscriptionsController.CreateInvoiceResult> CreateECommerceInvoicesInternal(int userId, int packageId, int billingPeriodStartDay, List<AzureSubscriptionsController.InitialDataForInvoicesCalc> inputDataForInvoicesCalc, bool forAzurePlan)
		{
			List<AzureSubscriptionsController.CreateInvoiceResult> list = new List<AzureSubscriptionsController.CreateInvoiceResult>();
			// A pre-pass without a unit of work totals every organization's amount. This total
			// drives the credit-interval threshold for all of them.
			decimal num = (from r in this.PrepareDataForCreateInvoices(null, inputDataForInvoicesCalc, billingPeriodStartDay, forAzurePlan)
			select r.Amount).Sum();
			// The package quota is the default credit interval. A positive AzureCreditInterval in
			// the user's policy overrides it.
			decimal num2 = (decimal)_packageController.Value.GetPackageQuotaWithoutRefreshLicense(packageId, "Mos.AzureCreditInterval").QuotaAllocatedValue;
			int azureCreditInterval = AzurePolicyParameters.Inst(userId, _userController.Value).AzureCreditInterval;
			if (azureCreditInterval > 0)
			{
				num2 = azureCreditInterval;
			}
			_taskManager.Value.Write(string.Format("packageId={0}, creditInterval={1}, totalInvoicesAmountForCustomer={2}", packageId, num2, num), Array.Empty<string>());
			foreach (AzureSubscriptionsController.InitialDataForInvoicesCalc initialDataForInvoicesCalc in inputDataForInvoicesCalc)
			{
				Organization organization = _organizationController.Value.GetOrganization(initialDataForInvoicesCalc.OrganizationItemId, false);
				int ecSubscriptionIdForOrganization = GetEcSubscriptionIdForOrganization(organization.Id);
				_taskManager.Value.Write(string.Format("organization.Id={0}, azureAddonSubscriptionId={1}", organization.Id, ecSubscriptionIdForOrganization), Array.Empty<string>());
				using (UnitOfWork unitOfWork = new UnitOfWork(System.Data.IsolationLevel.RepeatableRead))
				{
					try
					{
						// The data is recomputed inside the RepeatableRead transaction, so the
						// invoiced records and amounts match what this unit of work reads.
						List<AzureSubscriptionsController.MiddleDataForInvoicesCalc> list2 = this.PrepareDataForCreateInvoices(unitOfWork, new List<AzureSubscriptionsController.InitialDataForInvoicesCalc>
						{
							initialDataForInvoicesCalc
						}, billingPeriodStartDay, forAzurePlan);
						// With a credit interval set, invoices are created for every period, and
						// only when the customer's combined total reaches the interval. For
						// example, an interval of 50 with a total of 40 creates nothing, although
						// the unit still commits.
						if (num2 != 0m)
						{
							if (num >= num2)
							{
								foreach (AzureSubscriptionsController.MiddleDataForInvoicesCalc middleDataForInvoicesCalc in list2)
								{
									decimal item = Singleton<AzureDataProvider>.Inst.CreateEcInvoice(userId, initialDataForInvoicesCalc.OrganizationItemId, middleDataForInvoicesCalc.Amount, middleDataForInvoicesCalc.InvoiceItems, initialDataForInvoicesCalc.Currency, string.Format("{0}, {1:yyyy-MMM}", organization.Name, middleDataForInvoicesCalc.Period), middleDataForInvoicesCalc.NotInvoicedRecords, unitOfWork, ecSubscriptionIdForOrganization, forAzurePlan);
									list.Add(new AzureSubscriptionsController.CreateInvoiceResult
									{
										InvoiceId = item,
										Organization = organization
									});
								}
							}
						}
						else
						{
							// With no credit interval, every period except the last entry of list2
							// is invoiced. For example, three grouped periods produce two
							// invoices, and the last one is left for a later run.
							int i = 0;
							int count = list2.Count - 1;
							while (i < count)
							{
								decimal item2 = Singleton<AzureDataProvider>.Inst.CreateEcInvoice(userId, initialDataForInvoicesCalc.OrganizationItemId, list2[i].Amount, list2[i].InvoiceItems, initialDataForInvoicesCalc.Currency, string.Format("{0}, {1:yyyy-MMM}", organization.Name, list2[i].Period), list2[i].NotInvoicedRecords, unitOfWork, ecSubscriptionIdForOrganization, forAzurePlan);
								list.Add(new AzureSubscriptionsController.CreateInvoiceResult
								{
									InvoiceId = item2,
									Organization = organization
								});
								i++;
							}
						}
						// Commit happens even when no invoice was created, which closes the unit
						// of work cleanly before the next organization.
						unitOfWork.Commit();
						continue;
					}
					catch (Exception)
					{
						unitOfWork.Rollback();
						throw;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds amount and invoice-item data per billing period for each organization. unitOfWork
		/// is null during the totals pre-pass and is the organization's transaction during the real
		/// run.
		/// </summary>
		private List<AzureSubscriptionsController.MiddleDataForInvoicesCalc> PrepareDataForCreateInvoices(UnitOfWork unitOfWork, List<AzureSubscriptionsController.InitialDataForInvoicesCalc> inputDataForInvoicesCalc, int billingPeriodStartDay, bool forAzurePlan)
		{
			List<AzureSubscriptionsController.MiddleDataForInvoicesCalc> list = new List<AzureSubscriptionsController.MiddleDataForInvoicesCalc>();
			foreach (AzureSubscriptionsController.InitialDataForInvoicesCalc initialDataForInvoicesCalc in inputDataForInvoicesCalc)
			{
				DateTime? minUsageStartTime = _organizationController.Value.GetOrganizationO365Settings(initialDataForInvoicesCalc.OrganizationItemId).OrganizationAzureSettings.MinUsageStartTime;
				// The organization's minimum usage start time is converted to UTC so it can be
				// compared with the UTC-based utilization records. Null means no lower bound.
				DateTime? minUsageStartTimeUtc = (minUsageStartTime != null) ? new DateTime?(minUsageStartTime.GetValueOrDefault().ToUniversalTime()) : null;
				if (!forAzurePlan)
				{
					// The non-plan path groups not-invoiced records by period and prices each
					// period through the consumption-report calculation, not from the records' own
					// values.
					List<UtilizationRecord> azureUtilizationRecordsNotInvoiced = Singleton<AzureDataProvider>.Inst.GetAzureUtilizationRecordsNotInvoiced(initialDataForInvoicesCalc.OrganizationItemId, unitOfWork, minUsageStartTimeUtc);
					foreach (KeyValuePair<DateTime, List<UtilizationRecord>> item in GroupAzureUtilizationRecordsByPeriods(azureUtilizationRecordsNotInvoiced, billingPeriodStartDay))
					{
						DateTime period = item.Key;
						List<UtilizationRecord> records = item.Value;
						List<AzureEcInvoiceItem> invoiceItems = CalcNewInvoiceItemsWithUsingConsumptionReport(unitOfWork, billingPeriodStartDay, false, initialDataForInvoicesCalc, period, minUsageStartTimeUtc);
						AddInvoicesDataToMiddleResult(invoiceItems, list, period, records, initialDataForInvoicesCalc);
					}
					continue;
				}
				// The Azure plan path prices each period directly from its plan utilization
				// records.
				List<UtilizationRecordAzurePlan> azurePlanUtilizationRecordsNotInvoiced = Singleton<AzureDataProvider>.Inst.GetAzurePlanUtilizationRecordsNotInvoiced(initialDataForInvoicesCalc.OrganizationItemId, unitOfWork, minUsageStartTimeUtc);

				using (IEnumerator<KeyValuePair<DateTime, List<UtilizationRecordAzurePlan>>> enumerator3 = GroupAzurePlanUtilizationRecordsByPeriods(azurePlanUtilizationRecordsNotInvoiced, billingPeriodStartDay).GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						KeyValuePair<DateTime, List<UtilizationRecordAzurePlan>> item2 = enumerator3.Current;
						DateTime key = item2.Key;
						List<UtilizationRecordAzurePlan> value2 = item2.Value;
						List<AzureEcInvoiceItem> azureEcInvoiceItems = CalcNewInvoiceItemsUsingUtilizationRecords(value2);
						// The plan records are passed as their UtilizationRecord base type, so
						// AddInvoicesDataToMiddleResult handles both paths through one record list
						// type.
						AddInvoicesDataToMiddleResult(azureEcInvoiceItems, list, key, value2.Select<UtilizationRecordAzurePlan, UtilizationRecord>((UtilizationRecordAzurePlan r) => r).ToList(), initialDataForInvoicesCalc);
					}
				}
			}
			return list;
		}
	}
}
