using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    // IAzureSubscriptionsController members over the Azure plan records and the data provider: utilization records,
    // the Azure plan's e-commerce invoices.
    public partial class AzureSubscriptionsController
    {
        /// <summary>The interface's name for the suspend the cancel task runs (.SuspendAndInvoiceTypes).</summary>
        public Task SuspendAzurePlanAfterCancelAsync(int itemId, List<string> info) => SuspendAzurePlanAsync(itemId, info);

        public bool HasAzureEcInvoices(int organizationItemId) => _azureDataProvider.HasAzureEcInvoices(organizationItemId);

        /// <summary>
        /// The end of the newest collected usage record, in local time; itemId 0 means all organizations, null when none.
        /// Reads AzurePlanUtilizationRecords, the table usage is collected into (AddAzurePlanUtilizationRecord).
        /// </summary>
        public DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
        {
            using var db = _dbContextFactory.Create();
            var last = db.Database
                .SqlQuery<DateTime?>($"SELECT MAX(UsageEndTimeUtc) AS [Value] FROM AzurePlanUtilizationRecords WHERE {itemId} = 0 OR OrganizationItemId = {itemId}")
                .AsEnumerable()
                .FirstOrDefault();
            return last?.ToLocalTime();
        }

        /// <summary>
        /// Sets the lower bound on billed usage for every organization of the package that has a tenant and Azure settings;
        /// others are skipped without notice.
        /// </summary>
        public void SetMinAzureBillingDate(int packageId, DateTime minAzureBillingDate)
        {
            foreach (var organization in _organizationController.Value.GetOrganizations(packageId, true))
            {
                OrganizationO365Settings settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                if (settings?.TenantId == null || settings.OrganizationAzureSettings == null)
                    continue;

                settings.OrganizationAzureSettings.MinUsageStartTime = minAzureBillingDate;
                _organizationController.Value.UpdateOrganizationO365Settings(organization.Id, settings);
            }
        }

        /// <summary>
        /// The first e-commerce subscription of the package owner with Azure subscriptions enabled, or 0 when there is none
        /// (invoicing skips organizations that get 0).
        /// </summary>
        public int GetEcSubscriptionIdForOrganization(int organizationItemId)
        {
            var organization = _organizationController.Value.GetOrganization(organizationItemId);
            var package = _packageController.Value.GetPackage(organization.PackageId);
            var subscription = _ecommerceDataProvider
                .GetEcSubscriptionsWithEnabledBooleanQuota(package.UserId, package.PackageId, "Mos.EnableAzureSubscriptions")
                .FirstOrDefault();
            return subscription?.Id ?? 0;
        }

        /// <summary>
        /// Creates the e-commerce invoices of the Azure plan usage not invoiced yet, for the packages under packageId (a
        /// positive organizationItemId limits it to that organization). Packages are grouped by owner, so the credit check
        /// and the invoices run once per customer; a customer's failure is logged and the next one is processed.
        /// </summary>
        public Dictionary<Organization, List<AzureEcInvoice>> CreateECommerceInvoices(int packageId, int organizationItemId)
        {
            var result = new Dictionary<Organization, List<AzureEcInvoice>>();

            foreach (var customer in _packageController.Value.GetPackagePackages(packageId, true).GroupBy(package => package.UserId))
            {
                var inputData = new List<InitialDataForInvoicesCalc>();
                // The last package that contributed an organization: its credit-interval quota applies to the customer.
                var customerPackageId = 0;

                foreach (var package in customer)
                {
                    if (_packageController.Value.GetPackageServiceId(package.PackageId, "MicrosoftOnlineServices") == 0)
                        continue;

                    var billingProfile = _microsoftOnlineServicesController.Value.GetPartnerBillingProfileFromServiceSettings(package.PackageId);
                    var rateCards = new List<RateCard>();
                    ObjectUtils.FillCollectionFromDataSet(rateCards, _azureDataProvider.GetAzureRateCards());
                    var rateCard = rateCards.FirstOrDefault(r => r.Currency == billingProfile.BillingCurrency && r.Region == billingProfile.Country);
                    var marginPercent = _packageController.Value.GetPackageQuota(package.PackageId, "Mos.AzureMarginPercent").QuotaAllocatedValue;

                    foreach (var organization in _organizationController.Value.GetOrganizations(package.PackageId, true))
                    {
                        if (organizationItemId > 0 && organization.Id != organizationItemId)
                            continue;

                        var o365Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id);
                        if (o365Settings?.TenantId == null || o365Settings.OrganizationAzureSettings?.SubscriptionId == null)
                            continue;

                        if (GetEcSubscriptionIdForOrganization(organization.Id) == 0)
                        {
                            _taskManager.WriteWarning($"Organization '{organization.Name}' is missed because has no CYNEDEX Subscription.");
                            continue;
                        }

                        customerPackageId = package.PackageId;
                        inputData.Add(new InitialDataForInvoicesCalc
                        {
                            OrganizationItemId = organization.Id,
                            Currency = billingProfile.BillingCurrency,
                            MarginPercent = marginPercent,
                            RateCardId = rateCard?.Id ?? 0
                        });
                    }
                }

                try
                {
                    foreach (var invoicesOfOrganization in CreateECommerceInvoices(customer.Key, customerPackageId, inputData).GroupBy(r => r.Organization))
                    {
                        result[invoicesOfOrganization.Key] = invoicesOfOrganization
                            .Select(r => _azureDataProvider.GetAzureEcInvoice((int)r.InvoiceId))
                            .ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"UserId: {customer.Key}");
                }
                _taskManager.Write($"CreateECommerceInvoices processed. UserId: {customer.Key}. Number of processed Organizations: {result.Count}");
            }

            return result;
        }

        /// <summary>Runs one customer's invoice creation in its own task entry; an error is logged there and thrown on.</summary>
        private List<CreateInvoiceResult> CreateECommerceInvoices(int userId, int packageId, List<InitialDataForInvoicesCalc> inputData)
        {
            using (_taskManager.StartTask("MICROSOFT_ONLINE_SERVICES", "CREATE_AZURE_ECOMMERCE_INVOICES"))
            {
                try
                {
                    return CreateECommerceInvoicesInternal(userId, packageId, GetAzureBillingPeriodStartDay(userId), inputData);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// The customer-wide total is computed first, outside any transaction, for the credit check; each organization is
        /// then invoiced in its own RepeatableRead unit of work from a fresh read. With a credit interval, nothing is
        /// invoiced until the customer's total reaches it, then every pending period is; without one, every period but
        /// the latest (still open) one is.
        /// </summary>
        private List<CreateInvoiceResult> CreateECommerceInvoicesInternal(int userId, int packageId, int billingPeriodStartDay, List<InitialDataForInvoicesCalc> inputData)
        {
            var created = new List<CreateInvoiceResult>();
            var totalForCustomer = PrepareDataForCreateInvoices(null, inputData, billingPeriodStartDay).Sum(r => r.Amount);

            decimal creditInterval = _packageController.Value.GetPackageQuotaWithoutRefreshLicense(packageId, "Mos.AzureCreditInterval").QuotaAllocatedValue;
            // A positive interval in the customer's credit-limit policy overrides the package quota.
            var creditPolicy = _userController.Value.GetUserSettings(userId, UserSettings.EC_CREDIT_LIMIT_POLICY);
            var userCreditInterval = string.IsNullOrEmpty(creditPolicy?[UserSettings.EC_CREDIT_LIMIT_POLICY_AzureCreditInterval])
                ? 0 : creditPolicy.GetDecimal(UserSettings.EC_CREDIT_LIMIT_POLICY_AzureCreditInterval);
            if (userCreditInterval > 0)
                creditInterval = userCreditInterval;

            _taskManager.Write($"packageId={packageId}, creditInterval={creditInterval}, totalInvoicesAmountForCustomer={totalForCustomer}");

            foreach (var data in inputData)
            {
                var organization = _organizationController.Value.GetOrganization(data.OrganizationItemId, false);
                var azureAddonSubscriptionId = GetEcSubscriptionIdForOrganization(organization.Id);
                _taskManager.Write($"organization.Id={organization.Id}, azureAddonSubscriptionId={azureAddonSubscriptionId}");

                using (var unitOfWork = new UnitOfWork(_azureDataProvider.ConnectionString, IsolationLevel.RepeatableRead))
                {
                    try
                    {
                        var periods = PrepareDataForCreateInvoices(unitOfWork, new List<InitialDataForInvoicesCalc> { data }, billingPeriodStartDay);
                        var toInvoice = creditInterval != 0
                            ? (totalForCustomer >= creditInterval ? periods : new List<MiddleDataForInvoicesCalc>())
                            : periods.Take(Math.Max(0, periods.Count - 1)).ToList();

                        foreach (var invoice in toInvoice)
                        {
                            var id = _azureDataProvider.CreateEcInvoice(userId, data.OrganizationItemId, invoice.Amount, invoice.InvoiceItems, data.Currency,
                                $"{organization.Name}, {invoice.Period:yyyy-MMM}", invoice.NotInvoicedRecordsIds, unitOfWork, azureAddonSubscriptionId);
                            created.Add(new CreateInvoiceResult { InvoiceId = id, Organization = organization });
                        }
                        unitOfWork.Commit();
                    }
                    catch (Exception)
                    {
                        unitOfWork.Rollback();
                        throw;
                    }
                }
            }

            return created;
        }

        /// <summary>
        /// One entry per organization and billing period of the Azure plan records not invoiced yet: the records' ids,
        /// the new invoice items (the period's consumption report less what is already invoiced) and their rounded total.
        /// </summary>
        private List<MiddleDataForInvoicesCalc> PrepareDataForCreateInvoices(UnitOfWork unitOfWork, List<InitialDataForInvoicesCalc> inputData, int billingPeriodStartDay)
        {
            var result = new List<MiddleDataForInvoicesCalc>();
            foreach (var data in inputData)
            {
                var minUsageStartTimeUtc = _organizationController.Value.GetOrganizationO365Settings(data.OrganizationItemId)
                    .OrganizationAzureSettings.MinUsageStartTime?.ToUniversalTime();
                var recordsByPeriod = GroupAzurePlanUtilizationRecordsByPeriods(
                    _azureDataProvider.GetAzurePlanUtilizationRecordsNotInvoiced(data.OrganizationItemId, unitOfWork, minUsageStartTimeUtc), billingPeriodStartDay);

                foreach (var period in recordsByPeriod)
                {
                    var items = CalcNewInvoiceItemsWithUsingConsumptionReport(unitOfWork, billingPeriodStartDay, data, period.Key, minUsageStartTimeUtc, false);
                    result.Add(new MiddleDataForInvoicesCalc
                    {
                        Period = period.Key,
                        Amount = items.Sum(i => i.CostRounded),
                        NotInvoicedRecordsIds = period.Value.Select(r => r.Id).ToList(),
                        InvoiceItems = items,
                        OrganizationItemId = data.OrganizationItemId
                    });
                }
            }
            return result;
        }
    }
}
