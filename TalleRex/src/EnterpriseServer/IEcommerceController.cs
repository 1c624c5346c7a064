/*
 * Declares the billing contract. It covers customer and payment profiles, product categories,
 * products and prices, invoice terms and tax nexus addresses. Subscriptions come with add-ons,
 * overridden prices, surcharges, cancellation, reactivation and refunds. It also handles
 * transactions and invoices, scheduled charging, payment email notifications, stored files, PDF
 * documents and account statements. Many calls take a userId and pick a record within that user's
 * data by subscription, price, payment-profile, transaction or invoice ID. Plain money amounts in
 * these signatures are decimal.
 */
using TalleRex.CoreEnterpriseServer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Azure.KeyVault;
using TalleRex.Core.Common.Common;
using TalleRex.Core.Common.Common.Validation;
using TalleRex.Core.Common.Interfaces;
using TalleRex.Core.Common.Providers.Attributes;
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base.Mail;
using TalleRex.CoreEnterpriseServer.Base.Quotas;
using TalleRex.CoreEnterpriseServer.Utils;
using TalleRex.Providers;
using TalleRex.ServerStorageAccess;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO.Compression;
using TalleRex.Core.Common.Providers.Base.Storage.AmazonS3;
using Newtonsoft.Json;
using TalleRex.Core.Common.Authentication;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Generators;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Core.Common.Cryptography;
using TalleRex.Core.Common.FileSystem;
using TalleRex.Core.Common.Providers.Base.Storage.AzureStorage;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer
{
    public interface IEcommerceController
    {
        bool IsEcommerceOwner(int userId);

        /// <summary>
        /// Takes the credentials and environment as arguments and reports the outcome as a bool
        /// instead of throwing.
        /// </summary>
        bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment);
        bool EcServiceExists();
        bool IsTaxJarEnabled();
        #region Customer profiles
        bool AllowUpdateCustomerProfile(int userId);
        CustomerProfile GetCustomerProfile(int userId);
        /// <summary>
        /// Returns an array, so several free profiles can be found for one user.
        /// </summary>
        CustomerProfile[] GetFreeCustomerProfiles(int userId);
        /// <summary>
        /// existingId is passed alongside the new profile as a string.
        /// </summary>
        void CreateCustomerProfile(CustomerProfile customerProfile, string existingId);
        void UpdateCustomerProfile(CustomerProfile customerProfile);
        void DeleteCustomerProfile(int userid);
        PaymentProfileType GetDefaultPaymentProfileType(int userid);
        PaymentProfileType[] GetPaymentProfileTypes(int userid);
        bool IsEcommerceCustomer(int userid);
        /// <summary>
        /// Returns void; whether an update is needed is decided inside the call from the userId
        /// alone.
        /// </summary>
        void UpdateCustomerProfileIfNecessary(int userId);
        #endregion

        #region Payment profiles
        EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id);
        EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId);
        int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile);
        void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile);
        void DeleteCustomerPaymentProfile(int userId, int id);
        /// <summary>
        /// Returns one page of transactions for the payment profile, starting at startRow with at
        /// most maximumRows rows ordered by sortColumn. The Count method below gives the total for
        /// the same user and profile, so 45 rows with maximumRows of 20 need three pages.
        /// </summary>
        DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows);
        int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId);
        DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId);
        decimal GetPaymentProfileBalance(int userid, int paymenProfileId);
        void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment);
        /// <summary>
        /// Unlike ProcessPaymentProfilePayment, paymentProfileId is nullable here, so an offline
        /// payment can be recorded without naming a stored profile; attachmentId carries file IDs
        /// to keep with it.
        /// </summary>
        void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment,
            int[] attachmentId);
        /// <summary>
        /// Adjusts the balance by amount with a comment and attachment IDs, and no payment profile
        /// is involved.
        /// </summary>
        void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId);
        #endregion

        #region Product categories
        void CreateEcProductCategory(ProductCategory category);
        void UpdateEcProductCategory(ProductCategory category);
        void DeleteEcProductCategory(int id);
        ProductCategory GetEcProductCategory(int id);
        ProductCategory[] GetEcProductCategories(int userId);
        #endregion

        EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int id);
        void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address);
        void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address);
        void CreateEcNexusAddress(TaxJarAddress address);
        void UpdateEcNexusAddress(TaxJarAddress address);
        void DeleteEcNexusAddress(int id);
        TaxJarAddress[] GetEcNexusAddresses();
        TaxJarAddress GetEcNexusAddress(int id);
        #region InvoiceTerms
        void CreateEcInvoiceTerm(InvoiceTerm term);
        void UpdateEcInvoiceTerm(InvoiceTerm term);
        /// <summary>
        /// Selects the default term by ID; GetEcUserInvoiceTerm then resolves the term that applies
        /// to a given user.
        /// </summary>
        void SetEcDefaultInvoiceTerm(int id);
        void DeleteEcInvoiceTerm(int id);
        InvoiceTerm[] GetEcInvoiceTerms();
        InvoiceTerm GetEcInvoiceTerm(int id);
        InvoiceTerm GetEcUserInvoiceTerm(int userId);
        #endregion

        #region Products
        Product[] GetCustomerProducts(int userId, bool isAddon);
        Product[] GetAddonProducts(int planId, bool includeDomains);
        bool IsDomainProduct(int planId);
        Product GetEcProduct(int planId);
        /// <summary>
        /// Same lookup as GetEcProduct, but the prices returned also include archived ones, as
        /// GetProductPrices does when includeArchivedPrices is true.
        /// </summary>
        Product GetEcProductWitArchivedPrices(int planId);
        ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices);
        ProductPrice GetProductPrice(int priceId);
        void CreateEcProduct(Product product);
        void UpdateEcProduct(Product product);
        void DeleteEcProduct(int planId);
        #endregion

        #region Subscriptions
        bool IsSameBillingDates(int userid);
        int GetActivePackageStatus(int userId);
        int GetInactivePackageStatus(int userId);
        /// <summary>
        /// parentId is nullable, so top-level subscriptions and the add-ons of one parent come
        /// through the same call, and canceled selects cancelled or current ones.
        /// </summary>
        DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled);
        Subscription GetEcSubscription(int userId, int id);
        ProductPrice GetSubscriptionPrice(int subscriptionId);
        Subscription[] GetEcSubscriptionsByUserId(int userId);
        Subscription[] GetEcSubscriptionAddons(int userId, int parentId);
        int? GetEcSubscriptionIdByPackageId(int packageId);
        string GetEcSubscriptionCaption(int userId, int id);
        PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid);
        PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId);
        PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId);
        /// <summary>
        /// The surcharge depends on the chosen price and on nextBillingAt, the date billing resumes
        /// from.
        /// </summary>
        decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt);
        /// <summary>
        /// quantity is nullable, so the surcharge can be worked out with or without a changed
        /// quantity.
        /// </summary>
        decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity);
        int GetPackageAddonPrivateDomainsQuantity(int packageAddonId);
        /// <summary>
        /// Each overridden value is read per ProductPriceValueType, and a null return means no
        /// override of that type is set.
        /// </summary>
        decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType);
        ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId);
        /// <summary>
        /// Passing a null price is allowed by the nullable parameter, which leaves room for
        /// clearing an override of the given type.
        /// </summary>
        void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType);
        bool AllowChangeOverriddenPrice();
        void UpdateEcSubscription(Subscription subscription, int? quantity);
        void DeleteEcSubscription(int userId, int id);
        decimal GetSubscriptionBalance(int userId, int id);
        decimal GetSubscriptionRevenue(int userId, int id, bool whole);
        /// <summary>
        /// atEndOfPeriod and immediatly are separate flags that choose when the cancellation takes
        /// effect.
        /// </summary>
        void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly);
        void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt);
        void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment);
        /// <summary>
        /// Records an offline payment that can be split across invoices through invoiceAmount.
        /// transactionType, checkNumber and offlineMode describe how the money arrived.
        /// </summary>
        void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount,
            List<EcInvoicePayments> invoiceAmount, string comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode);
        void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId);
        /// <summary>
        /// Quotes the price for a new subscription from the same plan, price, override, add-ons and
        /// optional existing subscription that NewSubscription takes, plus a tax address, but
        /// without a payment profile.
        /// </summary>
        TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId,
            ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons,
            int? subscriptionId, TaxJarAddress customerAddress);
        /// <summary>
        /// Adds nextBillingAt and packageId to the quote inputs, matching the arguments
        /// NewSubscription takes for the same purchase.
        /// </summary>
        TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId,
            ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId,
            EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress customerAddress);
        /// <summary>
        /// paymentProfileId is nullable, and the billing address is a subscription billing address
        /// here rather than the tax address used by the two quote methods.
        /// </summary>
        void NewSubscription(int userId, int planId, int priceId,
            ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId,
            EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address);
        SubscriptionsBriefInfo GetSubscriptionBreafInfoByPackageId(int userId, int packageId);
        SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userId, int subscriptionId);
        SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userId);
        #endregion

        #region Transactions
        /// <summary>
        /// The nullable return leaves room for no transaction ID coming back.
        /// </summary>
        int? CreateTransaction(EsTransaction transaction);
        /// <summary>
        /// openInvoices switches the listing to open invoices, and subscriptionId may be null to
        /// cover all of the user's transactions; the Count method below takes the same filters.
        /// </summary>
        DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices);
        int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices);
        DataTable GetTransactionsRow(int userId, int transactionId);
        TransactionDetails GetEcTransactionDetails(int userId, string id);
        #endregion

        #region AutoCharge
        /// <summary>
        /// oneTime and silent set whether the charge task runs once and whether it runs without
        /// notifying.
        /// </summary>
        void AddChargeTask(bool oneTime, bool silent);
        void UpdateTasks();
        /// <summary>
        /// subscriptionIds defaults to null, so the call can be made with no list of subscriptions.
        /// </summary>
        bool Charge(int[] subscriptionIds = null);
        /// <summary>
        /// The bool says whether a user-level credit limit is on, and creditLimit is set through
        /// the out parameter.
        /// </summary>
        bool IsUserLevelCreditLimitEnabled(int userId, out decimal creditLimit);
        #endregion

        #region Email Notifications

        /// <summary>
        /// Same parameters as SendEmailPaymentNotification, but this one adds a task for the
        /// notification instead of sending it in the call.
        /// </summary>
        void AddTaskSendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType,
            decimal amount, string comment, int? transactionId, int[] invoiceIds = null);
        void SendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType,
            decimal amount, string comment, int? transactionId, int[] invoiceIds = null);
        Invoice GetInvoice(int userId, int invoiceId, UserInfo customer);
        /// <summary>
        /// Builds the invoice from an EcInvoice already in hand, whereas the overload above looks
        /// it up by user and invoice ID.
        /// </summary>
        Invoice GetInvoice(EcInvoice item, UserInfo customer);

        void SendCreditLimitExceedNotification(UserInfo user, bool notifyToAdmin, string adminEmailAddresses);
        void SendSubscriptionAddedNotification(int userId, int subscriptionId);
        void SendSubscriptionCancelledNotification(int userId, int subscriptionId);
        void SendSubscriptionTermChangedNotification(int userId, int subscriptionId, ProductPrice price, int oldPriceId);
        
        #endregion

        #region Files
        /// <summary>
        /// Returns an int ID, which the getters below take to fetch the whole file, its name, or
        /// its name and size.
        /// </summary>
        int AddFile(BrilalinFileInfo file);
        BrilalinFileInfo GetFile(int id);
        string GetFileName(int id);
        BrilalinFileInfo GetFileNameSize(int id);
        #endregion
        decimal GetCurrentBalanceForUser(int userId);
        List<BalanceReportItem> GetBalanceReport();
        /// <summary>
        /// daysPastDue sets how many days overdue an invoice must be to be returned.
        /// </summary>
        List<EcInvoice> GetPastDueInvoices(int daysPastDue);
        EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId);
        /// <summary>
        /// Each PDF method returns the document as a byte array rather than writing it anywhere.
        /// </summary>
        byte[] GetInvoicePdf(int invoiceId, int userId);
        byte[] GetAccountStatementPdf(int userId, int subscriptionId);
        byte[] GetPaymentReceiptPdf(int transactionId, int userId);
        /// <summary>
        /// startDayOfBillingPeriod fixes which day of billingMonth the statement period starts on.
        /// </summary>
        AccountStatement GetAccountStatement(int userId, int billingYear, int billingMonth, int startDayOfBillingPeriod);
        /// <summary>
        /// Returns one statement per user under the package, keyed by UserInfo.
        /// </summary>
        Dictionary<UserInfo, AccountStatement> GetAccountstatements(int packageId, int billingYear, int billingMonth, int startDayOfBillingPeriod);

        /// <summary>
        /// Uses a single onDate instead of year, month and start day, pairing each user with a view
        /// model.
        /// </summary>
        List<Tuple<UserInfo, AccountStatementViewModel>> GetAccountStatementsSimple(int packageId,
            DateTime onDate);

        /// <summary>
        /// Takes no arguments, so which accounts it acts on is decided inside the call.
        /// </summary>
        void Suspend();
        #region TaxJar
        bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address);
        /// <summary>
        /// Returns a TaxJarAddress, so the verified address can differ from the one passed in.
        /// </summary>
        TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address);
        TaxJarCategory[] GetTaxJarCategories(int userId);

        #endregion

        bool AllowChangeQuantity(int userId, int subscriptionId);
        /// <summary>
        /// Returns the IDs of hosting plans where the named boolean quota is enabled.
        /// </summary>
        int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName);
    }
}
