/*
 * Declares the contract for the ecommerce layer. It covers customer and payment profiles with
 * their balances, and the product catalog with prices, categories, invoice terms and nexus
 * addresses. It also covers the subscription lifecycle from quoting and creation through
 * cancellation, reactivation, refunds and offline payments. Alongside these are transactions,
 * invoices, charging runs, payment notifications, attachment files, statements, PDF output and
 * TaxJar checks. Many members take a userId first to scope the call to a customer, while products
 * are addressed by planId throughout. Several operations come as a read-only price query next to
 * the call that commits it, with matching arguments.
 */
extern alias hz;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;


using TalleRex.Providers.Base.HostedSolution;

using TalleRex.Base;
using System.Security.Cryptography;
using Microsoft.Data.SqlClient;

using TalleRex.Providers.Common;

using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Azure;
using hz::TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using System.Linq.Expressions;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
    public interface IEcommerceController
    {
        bool IsEcommerceOwner(int userId);
        /// <summary>
        /// Takes the login id, transaction key and environment explicitly, with no userId, so the
        /// values checked are exactly the ones passed in.
        /// </summary>
        bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment);
        bool IsTaxJarEnabled();
        bool EcommerceServiceExists();
        bool AllowUpdateCustomerProfile(int userId);
        bool ECommerceEnabled(int userId);
        TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.CustomerProfile GetCustomerProfile(int userId);
        TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.CustomerProfile[] GetFreeCustomerProfiles(int userId);
        TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.CustomerProfile[] GetCustomerProfilesForImport(int userId);
        void CreateCustomerProfile(TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.CustomerProfile customerProfile, string existingId, PaymentProfileType profileType);
        void UpdateCustomerProfile(TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.CustomerProfile customerProfile);
        void DeleteCustomerProfile(int userid);
        PaymentProfileType GetDefaultPaymentProfileType(int userid);
        PaymentProfileType[] GetPaymentProfileTypes(int userid);
        Boolean IsEcommerceCustomer(int userid);
        void UpdateCustomerProfileIfNecessary(int userId);
        EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id);
        EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId);
        /// <summary>
        /// Returns an int, the same kind of id that GetCustomerPaymentProfile and
        /// DeleteCustomerPaymentProfile take to address a profile.
        /// </summary>
        int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, string attachedCustomerProfileId);
        void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile);
        void DeleteCustomerPaymentProfile(int userId, int id);
        /// <summary>
        /// startRow and maximumRows select one page and sortColumn its order; the Count member
        /// below takes the same filter without them, giving the total a pager needs.
        /// </summary>
        DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows);
        int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId);
        DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId);
        decimal GetPaymentProfileBalance(int userid, int paymenProfileId);
        void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment);
        /// <summary>
        /// Unlike ProcessPaymentProfilePayment, the offline variant takes a nullable
        /// paymentProfileId and an array of attachment ids, so it can be called without naming a
        /// profile.
        /// </summary>
        void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId);
        void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId);
        void CreateEcProductCategory(ProductCategory category);
        void UpdateEcProductCategory(ProductCategory category);
        void DeleteEcProductCategory(int id);
        ProductCategory GetEcProductCategory(int id);
        ProductCategory[] GetEcProductCategories(int userId);
        EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int id);
        void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address);
        void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address);
        void CreateEcNexusAddress(TaxJarAddress address);
        void UpdateEcNexusAddress(TaxJarAddress address);
        void DeleteEcNexusAddress(int id);
        TaxJarAddress[] GetEcNexusAddresses();
        TaxJarAddress GetEcNexusAddress(int id);
        void CreateEcInvoiceTerm(InvoiceTerm term);
        void UpdateEcInvoiceTerm(InvoiceTerm term);
        void SetEcDefaultInvoiceTerm(int id);
        void DeleteEcInvoiceTerm(int id);
        InvoiceTerm[] GetEcInvoiceTerms();
        InvoiceTerm GetEcInvoiceTerm(int id);
        InvoiceTerm GetEcUserInvoiceTerm(int userId);
        /// <summary>
        /// The nullable visibleInMarketPlace admits a third, unset value next to true and false,
        /// while isAddon is a plain flag.
        /// </summary>
        Product[] GetCustomerProducts(int userId, bool isAddon, bool? visibleInMarketPlace);
        Product[] GetAdminProducts(int userId, bool isAddon, bool? visibleInMarketPlace);
        /// <summary>
        /// Keyed by planId rather than userId, and includeDomains decides whether domain products
        /// join the add-on list.
        /// </summary>
        Product[] GetAddonProducts(int planId, bool includeDomains, bool? visibleInMarketPlace);
        bool IsDomainProduct(int planId);
        Product GetEcProduct(int planId);
        /// <summary>
        /// Shares GetEcProduct's planId key; archived prices are the difference, and
        /// GetProductPrices exposes the same choice as an includeArchivedPrices flag.
        /// </summary>
        Product GetEcProductWitArchivedPrices(int planId);
        ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices);
        ProductPrice GetProductPrice(int priceId);
        void CreateEcProduct(Product product);
        void UpdateEcProduct(Product product);

        /// <summary>
        /// Returns a reconciliation report of subscription addons.
        /// Pass planId to scope to one plan; null for all plans.
        /// </summary>
        List<EcMosAddonReconciliation> GetEcMosReconciliation(int? planId = null);

        /// <summary>
        /// Returns per-(billing cycle × currency) usage counts for a plan.
        /// </summary>
        List<EcPriceRowUsage> GetEcPriceRowUsage(int planId);

        /// <summary>
        /// Applies the enabled state of the plan's price rows.
        /// </summary>
        List<EcPriceRowChange> SetEcPriceRowsEnabled(
            int planId,
            EcPriceRowState[] rows,
            bool allowDisableWithActiveSubscriptions = false);

        /// <summary>
        /// Applies cost and price updates to a plan's price rows.
        /// </summary>
        List<EcPriceChange> SetEcProductPricing(
            int planId,
            decimal? cost,
            EcPriceUpdate[] prices,
            bool allowLargeChange);
        /// <summary>
        /// Deletes by planId, the same key GetEcProduct, CreateEcProduct's products and the price
        /// members use.
        /// </summary>
        void DeleteEcProduct(int planId);
        Boolean IsSameBillingDates(int userid);
        int GetActivePackageStatus(int userId);
        int GetInactivePackageStatus(int userId);
        /// <summary>
        /// parentId is nullable, so the listing can be requested with or without a parent
        /// subscription, and canceled selects which subscriptions are included.
        /// </summary>
        DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled);
        Subscription GetEcSubscription(int userId, int id);
        ProductPrice GetSubscriptionPrice(int subscriptionId);
        Subscription[] GetEcSubscriptionsByUserId(int userId);
        Subscription[] GetEcSubscriptionAddons(int userId, int parentId);
        /// <summary>
        /// The int? result leaves room for a package that has no subscription.
        /// </summary>
        int? GetEcSubscriptionIdByPackageId(int packageId);
        bool HasActiveSubscriptionForPackageAddon(int packageAddonId);
        string GetEcSubscriptionCaption(int userId, int id);
        PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid);
        PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId);
        PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId);
        /// <summary>
        /// Takes the priceId and nextBillingAt that ReactivateEcSubscription also takes, so the
        /// surcharge can be computed from the inputs of a planned reactivation.
        /// </summary>
        decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt);
        decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity);
        int GetPackageAddonPrivateDomainsQuantity(int packageAddonId);
        /// <summary>
        /// valueType selects which overridden value is read or written; getter and setter both use
        /// decimal?, so an absent value is representable in either direction.
        /// </summary>
        decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType);
        ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId);
        void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType);
        bool AllowChangeOverriddenPrice();
        void UpdateEcSubscription(Subscription subscription, int? quantity);
        void DeleteEcSubscription(int userId, int id);
        decimal GetSubscriptionBalance(int userId, int id);
        decimal GetSubscriptionRevenue(int userId, int id, bool whole);
        /// <summary>
        /// atEndOfPeriod and immediatly are separate flags, so a caller states both timing choices
        /// explicitly.
        /// </summary>
        void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly);
        bool HasActiveAzureForSubscription(int userId, int id);
        LiveAzureEntitlement[] GetLiveAzureForSubscription(int userId, int id);
        /// <summary>
        /// Same parameters as CancelEcSubscription; HasActiveAzureForSubscription and
        /// GetLiveAzureForSubscription take the same userId and id, letting a caller inspect live
        /// Azure entitlements before choosing which cancel to call.
        /// </summary>
        void CancelEcSubscriptionWithAzureRemoval(int userId, int id, bool atEndOfPeriod, bool immediatly);
        void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt);
        void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment);
        /// <summary>
        /// Besides the total amount, it takes per-invoice EcInvoicePayments entries, a transaction
        /// type, a check number and an offlineMode flag; paymentProfileId may be null here.
        /// </summary>
        void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, List<EcInvoicePayments> invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode);
        void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId);
        EcAzureBillingStartDate[] GetAzureBillingStartDates(int userId, int packageId);
        void SetAzureBillingStartDate(int userId, int itemId, DateTime startDate, string reason);
        void WriteOffUserBalance(int userId, string comment);
        /// <summary>
        /// Returns a TaxJarOrderPrice from the same plan, price, overridden price and addons that
        /// NewSubscription takes, so a quote can be built from the exact inputs of the later order.
        /// </summary>
        TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress customerAddress);
        /// <summary>
        /// Extends the price query with startBillingAt, packageId and a parent subscription id,
        /// mirroring NewSubscription's billing start and package arguments.
        /// </summary>
        TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime startBillingAt, int packageId, EcAddonInfo[] addons, int? parentSubscriptionId, TaxJarAddress customerAddress);
        /// <summary>
        /// Takes a billing address object where the price queries take a TaxJarAddress, and a
        /// nullable paymentProfileId.
        /// </summary>
        void NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime startBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address);

        /// <summary>
        /// Brief info comes in three scopes: one package, one subscription, or all of a user's
        /// subscriptions.
        /// </summary>
        SubscriptionsBriefInfo GetSubscriptionBreafInfoByPackageId(int userId, int packageId);
        SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userId, int subscriptionId);
        SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userId);
        int? CreateTransaction(EsTransaction transaction);
        /// <summary>
        /// Same paging pattern as the payment profile listing; subscriptionId may be null and
        /// openInvoices narrows the set, and the Count member below mirrors both filters.
        /// </summary>
        DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices);
        int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices);
        DataTable GetTransactionsRow(int userId, int transactionId);
        TransactionDetails GetEcTransactionDetails(int userId, string id);
        void AddChargeTask(bool oneTime, bool silent);
        void UpdateTasks();
        /// <summary>
        /// Both arguments are optional, so Charge() runs with no subscription ids and billThruDays
        /// 0.
        /// </summary>
        bool Charge(int[] subscriptionIdsForChargeOnBuyPayment = null, int billThruDays = 0);
        /// <summary>
        /// C# requires creditLimit to be assigned whenever the method returns, whatever the bool
        /// result.
        /// </summary>
        bool IsUserLevelCreditLimitEnabled(int userId, out decimal creditLimit);
        /// <summary>
        /// Shares its parameter list with SendEmailPaymentNotification, including the optional
        /// invoiceIds defaulting to null, so a notification can be queued as a task or sent
        /// directly with the same data.
        /// </summary>
        void AddTaskSendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment, int? transactionId, int[] invoiceIds = null);
        void SendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment, int? transactionId, int[] invoiceIds = null);
        /// <summary>
        /// Both overloads accept an optional SqlTransaction defaulting to null, letting a caller
        /// run the read inside a transaction it already holds; one overload loads by invoice id,
        /// the other starts from an EcInvoice.
        /// </summary>
        Invoice GetInvoice(int userId, int invoiceId, UserInfo customer, SqlTransaction sqlTransaction = null);
        Invoice GetInvoice(EcInvoice ecInvoice, UserInfo customer, SqlTransaction sqlTransaction = null);
        void SendCreditLimitExceedNotification(UserInfo user, bool notifyToAdmin, string adminEmailAddresses);
        void SendSubscriptionAddedNotification(int userId, int subscriptionId);
        void SendSubscriptionCancelledNotification(int userId, int subscriptionId);
        void SendSubscriptionTermChangedNotification(int userId, int subscriptionId, ProductPrice price, int oldPriceId);
        int AddFile(BrilalinFileInfo file);
        bool CanAccessFile(int id);
        BrilalinFileInfo GetFile(int id);
        string GetFileName(int id);
        BrilalinFileInfo GetFileNameSize(int id);
        decimal GetCurrentBalanceForUser(int userId);
        List<BalanceReportItem> GetBalanceReport();
        List<EcInvoice> GetPastDueInvoices(int daysPastDue);
        EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId);
        List<EcTransactionItem> GetEcTransactions(int userId, int? subscriptionId, bool openInvoices, DateTime? fromDate);

        /// <summary>
        /// The three PDF members return the document as raw bytes for the caller to store or
        /// stream.
        /// </summary>
        byte[] GetInvoicePdf(int invoiceId, int userId);
        byte[] GetAccountStatementPdf(int userId, int subscriptionId);
        byte[] GetPaymentReceiptPdf(int transactionId, int userId);
        AccountStatement GetAccountStatement(int userId, int billingYear, int billingMonth, int startDayOfBillingPeriod);
        /// <summary>
        /// Keyed by UserInfo, so lookups use UserInfo's equality, which is reference equality
        /// unless that type overrides it.
        /// </summary>
        Dictionary<UserInfo, AccountStatement> GetAccountstatements(int packageId, int billingYear, int billingMonth, int startDayOfBillingPeriod);
        /// <summary>
        /// A list of tuples keeps entries in order and does not need unique keys, unlike the
        /// dictionary form above.
        /// </summary>
        List<Tuple<UserInfo, AccountStatementViewModel>> GetAccountStatementsSimple(int packageId, DateTime onDate);

        void Suspend();

        bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address);
        TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address);
        TaxJarCategory[] GetTaxJarCategories(int userId);

        bool AllowChangeQuantity(int userId, int subscriptionId);

        int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName);

        /// <summary>
        /// The only asynchronous member here, and the only one that takes its invoice id as a
        /// string.
        /// </summary>
        Task<byte[]> GetConnectWiseInvoicePdf(string invoiceId);
    }
}
