/*
 * Declares the billing operations: customer profiles and payment profiles, product categories,
 * products with prices and addons, and subscriptions with billing addresses, surcharges, refunds,
 * cancellations and balances. It also covers transactions with attached files, invoice terms,
 * past-due invoices, PDF invoices, statements and receipts, and TaxJar nexus addresses, categories
 * and address checks. Money amounts use decimal. Most members take a userId first.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Providers.Ecommerce;
using TalleRex.Providers.OfflinePayment;


namespace TalleRex.EnterpriseServer
{
    public interface IEcommerceController
	{
        //common
        bool EcServiceExists();
        /// <summary>
        /// Takes the credentials and environment as plain arguments rather than looking them up by
        /// an id.
        /// </summary>
        bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment);

        //logic for sharing customer profiles: routings are in the initial UI related projects
        void CreateCustomerProfile(CustomerProfile customerProfile, string existingId);
        
        void UpdateCustomerProfile(CustomerProfile customerProfile);
       
        void DeleteCustomerProfile(int userid);

        CustomerProfile GetCustomerProfile(int userId);

        CustomerProfile[] GetFreeCustomerProfiles(int userId);

        bool IsEcommerceOwner(int userId);

        bool AllowUpdateCustomerProfile(int userId);

        bool IsEcommerceCustomer(int userid);

        //offline payment profiles
        EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id);
        
        EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId);

        /// <summary>
        /// Apart from AddFile, this is the only create method here that returns an int; the others
        /// return void.
        /// </summary>
        int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile);

        void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile);

        void DeleteCustomerPaymentProfile(int userId, int id);

        PaymentProfileType[] GetPaymentProfileTypes(int userid);

        PaymentProfileType GetDefaultPaymentProfileType(int userid);

        /// <summary>
        /// Pairs with GetPaymentProfileTransactionsDataSourceCount, which takes the same user and
        /// profile ids without the sort and page arguments, so a grid can show one page and the
        /// total.
        /// </summary>
        System.Data.DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows);

        int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId);

        System.Data.DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId);

        decimal GetPaymentProfileBalance(int userid, int paymenProfileId);

        void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment);

        /// <summary>
        /// Unlike ProcessPaymentProfilePayment, paymentProfileId may be null here, and attachmentId
        /// takes an array of int file ids, the type AddFile returns.
        /// </summary>
        void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId);

        void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId);
        
        
        //product categories
        void CreateEcProductCategory(ProductCategory category);
        void UpdateEcProductCategory(ProductCategory category);
        void DeleteEcProductCategory(int id);
        ProductCategory GetEcProductCategory(int id);
        ProductCategory[] GetEcProductCategories(int userId);

        /// <summary>
        /// The read is keyed by userId and subscriptionId, while create and update take only the
        /// address object.
        /// </summary>
        EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId);
        void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address);
        void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address);

        //TaxJar Nexus address
        void CreateEcNexusAddress(TaxJarAddress address);
        void UpdateEcNexusAddress(TaxJarAddress address);
        void DeleteEcNexusAddress(int id);
        TaxJarAddress[] GetEcNexusAddresses();
        TaxJarAddress GetEcNexusAddress(int id);

        // invoice terms
        void CreateEcInvoiceTerm(InvoiceTerm term);
        void UpdateEcInvoiceTerm(InvoiceTerm term);
        void DeleteEcInvoiceTerm(int id);
        void SetEcDefaultInvoiceTerm(int id);
        InvoiceTerm[] GetEcInvoiceTerms();
        InvoiceTerm GetEcInvoiceTerm(int id);
        InvoiceTerm GetEcUserInvoiceTerm(int userId);

        //products (plans)
        void CreateEcProduct(Product product);
        void UpdateEcProduct(Product product);
        void DeleteEcProduct(int planId);
        Product GetEcProduct(int planId);
        Product[] GetCustomerProducts(int userId, bool isAddon);
        Product[] GetAddonProducts(int planId, bool includeDomains);
        /// <summary>
        /// includeArchivedPrices widens the result beyond the current prices.
        /// </summary>
        ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices);
        ProductPrice GetProductPrice(int priceId);

        //subscriptions
        bool IsSameBillingDates(int userid);
        Subscription GetEcSubscription(int userId, int id);
        Subscription[] GetEcSubscriptionsByUserId(int userId);
        Subscription[] GetEcSubscriptionAddons(int userId, int parentId);
        System.Data.DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled);
        PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid);
        PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId);
        void DeleteEcSubscription(int userId, int subscriptionId);
        /// <summary>
        /// quantity is nullable, so an update can leave it unspecified.
        /// </summary>
        void UpdateEcSubscription(Subscription subscription, int? quantity);
        decimal GetSubscriptionBalance(int userId, int id);
        decimal GetSubscriptionRevenue(int userId, int id, bool whole);
        void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly);
        /// <summary>
        /// GetReactivationSurcharge takes the same subscription, priceId and nextBillingAt as this
        /// method.
        /// </summary>
        void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt);
        void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment);
        string GetEcSubscriptionCaption(int userId, int id);
        decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt);
        /// <summary>
        /// Takes the same Subscription and nullable quantity as UpdateEcSubscription.
        /// </summary>
        decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity);
        void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId);
        /// <summary>
        /// invoiceAmount spreads the amount across EcInvoicePayments entries, and attachmentId
        /// lists int file ids.
        /// </summary>
        void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, List<EcInvoicePayments> invoiceAmount, string comment, 
            int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode);

        /// <summary>
        /// GetNewSubscriptionPrice, GetNewSubscriptionSurcharge and NewSubscription share most
        /// arguments. The last two add nextBillingAt and packageId. The two price queries take a
        /// TaxJarAddress, while NewSubscription takes an EcSubscriptionBillingAddress and a
        /// nullable paymentProfileId.
        /// </summary>
        TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, 
            EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address);

        TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, 
            DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address);

        void NewSubscription (int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, 
            DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address); 
        EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId);
        SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userId, int subscriptionId);
        SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userId);

        //transactions
        System.Data.DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow,
            int maximumRows, bool openInvoices);
        int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices);
        System.Data.DataTable GetTransactionsRow(int userId, int transactionId);
        TransactionDetails GetEcTransactionDetails(int userId, string id);
        /// <summary>
        /// AddFile returns an int, and GetFile, GetFileName and GetFileNameSize each look a file up
        /// by an int id.
        /// </summary>
        int AddFile(BrilalinFileInfo file);
        BrilalinFileInfo GetFile(int id);
        string GetFileName(int id);
        BrilalinFileInfo GetFileNameSize(int id);

        //balance report
        decimal GetCurrentBalanceForUser(int userId);
        System.Collections.Generic.List<BalanceReportItem> GetBalanceReport();

        // invoices
        List<EcInvoice> GetPastDueInvoices(int daysPastDue);

        // invoice images
        byte[] GetInvoicePdf(int invoiceId, int userId);
        byte[] GetAccountStatementPdf(int userId, int subscriptionId);
        byte[] GetPaymentReceiptPdf(int transactionId, int userId);

        //taxjar
        bool IsTaxJarEnabled();
        bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address);
        TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address);
        TaxJarCategory[] GetTaxJarCategories(int userId);

        int GetPackageAddonPrivateDomainsQuantity(int packageAddonId);

        //Overridden product's prices
        decimal? GetOverriddenPriceValue(int userId, int subscriptionId,
            ProductPriceValueType valueType);
        void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType);
        bool AllowChangeOverriddenPrice();
    }
}
