using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Http;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.Core.Web;
using TalleRex.Providers.Ecommerce;
using System.ComponentModel;
using System.Diagnostics;

namespace TalleRex.EnterpriseServer.WebServices
{
	[SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    [RoutePrefix("esEcommerce")]
    [DesignerCategory("")]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    public class esEcommerceController : System.Web.Http.ApiController
    {
		private esEcommerce _service = new esEcommerce();

        /// <summary>
        /// Ecommerce service exists.
        /// </summary>
        [Route("EcServiceExists")]
        [HttpGet]
        public bool EcServiceExists()
        {
            return _service.EcServiceExists();
        }

        [FromBody]
        public class VerifySettingsArgs
        {
            public string apiLoginId { get; set; }
            public string apiTransactionKey { get; set; }
            public string environment { get; set; }
        }

        [HttpPost]
        [Route("VerifySettings")]
        public bool VerifySettings([FromBody] VerifySettingsArgs body)
        {
            return _service.VerifySettings(body.apiLoginId, body.apiTransactionKey, body.environment);
        }

        [Route("IsEcommerceOwner/{userId}")]
        [HttpGet]
        public bool IsEcommerceOwner(int userId)
        {
            return _service.IsEcommerceOwner(userId);
        }

		[HttpGet]
        [Route("GetHostingPlanIdsWithEnabledBooleanQuota/{quotaName}")]
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            return _service.GetHostingPlanIdsWithEnabledBooleanQuota(quotaName);
        }
        
        [Route("CreateCustomerProfile/{existingId}")]
        [HttpPost]
        public void CreateCustomerProfile([FromBody] CustomerProfile customerProfile, string existingId)
        {
            _service.CreateCustomerProfile(customerProfile, existingId);
        }

        [HttpPatch]
        [Route("UpdateCustomerProfile")]
        public void UpdateCustomerProfile([FromBody] CustomerProfile customerProfile)
        {
            _service.UpdateCustomerProfile(customerProfile);
        }

        [HttpDelete]
        [Route("DeleteCustomerProfile/{userid}")]
        public void DeleteCustomerProfile(int userid)
        {
            _service.DeleteCustomerProfile(userid);
        }

        [Route("GetCustomerProfile/{userId}")]
        [HttpGet]
        public CustomerProfile GetCustomerProfile(int userId)
        {
            return _service.GetCustomerProfile(userId);
        }

		[HttpGet]
        [Route("GetFreeCustomerProfiles/{userId}")]
        public CustomerProfile[] GetFreeCustomerProfiles(int userId)
        {
            return _service.GetFreeCustomerProfiles(userId);
        }

        [Route("AllowUpdateCustomerProfile/{userId}")]
        [HttpGet]
        public bool AllowUpdateCustomerProfile(int userId)
        {
            return _service.AllowUpdateCustomerProfile(userId);
        }

        [Route("IsEcommerceCustomer/{userId}")]
        [HttpGet]
        public bool IsEcommerceCustomer(int userId)
        {
            return _service.IsEcommerceCustomer(userId);
        }
        
		[HttpPost]
        [Route("CreateEcProductCategory")]
        public void CreateEcProductCategory([FromBody] ProductCategory category)
        {
            _service.CreateEcProductCategory(category);
        }
        
		[Route("UpdateEcProductCategory")]
        [HttpPatch]
        public void UpdateEcProductCategory([FromBody] ProductCategory category)
        {
            _service.UpdateEcProductCategory(category);
        }

        [Route("DeleteEcProductCategory/{id}")]
        [HttpDelete]
        public void DeleteEcProductCategory(int id)
        {
            _service.DeleteEcProductCategory(id);
        }

        [Route("GetEcProductCategory/{id}")]
        [HttpGet]
        public ProductCategory GetEcProductCategory(int id)
        {
            return _service.GetEcProductCategory(id);
        }

		[Route("GetEcProductCategories/{userId}")]
        [HttpGet]
        public ProductCategory[] GetEcProductCategories(int userId)
        {
            return _service.GetEcProductCategories(userId);
        }

		[Route("GetEcSubscriptionBillingAddress/{userId}/{subscriptionId}")]
        [HttpGet]
        public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId)
        {
            return _service.GetEcSubscriptionBillingAddress(userId, subscriptionId);
        }
        
		[HttpPost]
        [Route("CreateEcSubscriptionBillingAddress")]
        public void CreateEcSubscriptionBillingAddress([FromBody] EcSubscriptionBillingAddress address)
        {
            _service.CreateEcSubscriptionBillingAddress(address);
        }

		[HttpPatch]
        [Route("UpdateEcSubscriptionBillingAddress")]
        public void UpdateEcSubscriptionBillingAddress([FromBody] EcSubscriptionBillingAddress address)
        {
            _service.UpdateEcSubscriptionBillingAddress(address);
        }

		[HttpPost]
        [Route("CreateEcInvoiceTerm")]
        public void CreateEcInvoiceTerm([FromBody] InvoiceTerm term)
        {
            _service.CreateEcInvoiceTerm(term);
        }
        
		[HttpPatch]
        [Route("UpdateEcInvoiceTerm")]
        public void UpdateEcInvoiceTerm([FromBody] InvoiceTerm term)
        {
            _service.UpdateEcInvoiceTerm(term);
        }

        [Route("SetEcDefaultInvoiceTerm/{id}")]
        [HttpPatch]
        public void SetEcDefaultInvoiceTerm(int id)
        {
            _service.SetEcDefaultInvoiceTerm(id);
        }

        [Route("DeleteEcInvoiceTerm/{id}")]
        [HttpDelete]
        public void DeleteEcInvoiceTerm(int id)
        {
            _service.DeleteEcInvoiceTerm(id);
        }

		[HttpGet]
        [Route("GetEcInvoiceTerms")]
        public InvoiceTerm[] GetEcInvoiceTerms()
        {
            return _service.GetEcInvoiceTerms();
        }

        [Route("GetEcInvoiceTerm/{id}")]
        [HttpGet]
        public InvoiceTerm GetEcInvoiceTerm(int id)
        {
            return _service.GetEcInvoiceTerm(id);
        }

		[HttpGet]
        [Route("GetEcUserInvoiceTerm/{userId}")]
        public InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            return _service.GetEcUserInvoiceTerm(userId);
        }
        
		[HttpPost]
        [Route("CreateEcProduct")]
        public void CreateEcProduct([FromBody] Product product)
        {
            _service.CreateEcProduct(product);
        }
        
		[HttpPatch]
        [Route("UpdateEcProduct")]
        public void UpdateEcProduct([FromBody] Product product)
        {
            _service.UpdateEcProduct(product);
        }

        [Route("DeleteEcProduct/{planId}")]
        [HttpDelete]
        public void DeleteEcProduct(int planId)
        {
            _service.DeleteEcProduct(planId);
        }

		[HttpGet]
        [Route("GetEcProduct/{planId}")]
        public Product GetEcProduct(int planId)
        {
            return _service.GetEcProduct(planId);
        }

		[HttpGet]
        [Route("GetEcProductWitArchivedPrices/{planId}")]
        public Product GetEcProductWitArchivedPrices(int planId)
        {
            return _service.GetEcProductWitArchivedPrices(planId);
        }

        [Route("GetCustomerProducts/{userId}/{isAddon}")]
        [HttpGet]
        public Product[] GetCustomerProducts(int userId, bool isAddon)
        {
            return _service.GetCustomerProducts(userId, isAddon);
        }

		[Route("GetAddonProducts/{planId}/{includeDomains}")]
        [HttpGet]
        public Product[] GetAddonProducts(int planId, bool includeDomains)
        {
            return _service.GetAddonProducts(planId, includeDomains);
        }

		[Route("IsDomainProduct/{planId}")]
        [HttpGet]
        public bool IsDomainProduct(int planId)
        {
            return _service.IsDomainProduct(planId);
        }

		[HttpGet]
        [Route("GetProductPrices/{planId}/{includeArchivedPrices}")]
        public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
        {
            return _service.GetProductPrices(planId, includeArchivedPrices);
        }

		[HttpGet]
        [Route("GetProductPrice/{priceid}")]
        public ProductPrice GetProductPrice(int priceid)
        {
            return _service.GetProductPrice(priceid);
        }

		[Route("GetCustomerPaymentProfile/{userId}/{id}")]
        [HttpGet]
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id)
        {
            return _service.GetCustomerPaymentProfile(userId, id);
        }

        [Route("GetCustomerPaymentProfiles/{userId}")]
        [HttpGet]
        public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId)
        {
            return _service.GetCustomerPaymentProfiles(userId);
        }

        [Route("CreateCustomerPaymentProfile/{userId}")]
        [HttpPost]
        public int CreateCustomerPaymentProfile(int userId, [FromBody] EsCustomerPaymentProfile customerPaymentProfile)
        {
            return _service.CreateCustomerPaymentProfile(userId, customerPaymentProfile);
        }

		[Route("UpdateCustomerPaymentProfile/{userId}")]
        [HttpPatch]
        public void UpdateCustomerPaymentProfile(int userId, [FromBody] EsCustomerPaymentProfile customerPaymentProfile)
        {
            _service.UpdateCustomerPaymentProfile(userId, customerPaymentProfile);
        }

        [HttpDelete]
        [Route("DeleteCustomerPaymentProfile/{userId}/{id}")]
        public void DeleteCustomerPaymentProfile(int userId, int id)
        {
            _service.DeleteCustomerPaymentProfile(userId, id);
        }

		[HttpGet]
        [Route("GetPaymentProfileTypes/{userid}")]
        public PaymentProfileType[] GetPaymentProfileTypes(int userid)
        {
            return _service.GetPaymentProfileTypes(userid);
        }

		[HttpGet]
        [Route("GetDefaultPaymentProfileType/{userid}")]
        public PaymentProfileType GetDefaultPaymentProfileType(int userid)
        {
            return _service.GetDefaultPaymentProfileType(userid);
        }

        [FromBody]
        public class GetPaymentProfileTransactionsDataSourceArgs
        {
            public int userId;
            public int paymenProfileId;
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [HttpPost]
        [Route("GetPaymentProfileTransactionsDataSource")]
        public DataTable GetPaymentProfileTransactionsDataSource([FromBody] GetPaymentProfileTransactionsDataSourceArgs body)
        {
            return _service.GetPaymentProfileTransactionsDataSource(body.userId, body.paymenProfileId, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetPaymentProfileTransactionsDataSourceCount/{userId}/{paymenProfileId}")]
        [HttpGet]
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId)
        {
            return _service.GetPaymentProfileTransactionsDataSourceCount(userId, paymenProfileId);
        }

		[HttpGet]
        [Route("GetPaymentProfileTransactionsRow/{userId}/{transactionId}")]
        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            return _service.GetPaymentProfileTransactionsRow(userId, transactionId);
        }

		[HttpGet]
        [Route("GetPaymentProfileBalance/{userid}/{paymenProfileId}")]
        public decimal GetPaymentProfileBalance(int userid, int paymenProfileId)
        {
            return _service.GetPaymentProfileBalance(userid, paymenProfileId);
        }

        [FromBody]
        public class ProcessPaymentProfilePaymentArgs
        {
            public int userId;
            public int id;
            public string comment { get; set; }
            public int paymentProfileId;
            public decimal amount;
        }

        [HttpPost]
        [Route("ProcessPaymentProfilePayment")]
        public void ProcessPaymentProfilePayment([FromBody] ProcessPaymentProfilePaymentArgs body)
        {
            _service.ProcessPaymentProfilePayment(body.userId, body.id, body.paymentProfileId, body.amount, body.comment);
        }

        [FromBody]
        public class ProcessPaymentProfileOfflinePaymentArgs
        {
            public int userId;
            public int id;
            public int? paymentProfileId;
            public decimal amount;
            public string comment { get; set; }
            public int[] attachmentId { get; set; }
        }

        [HttpPost]
        [Route("ProcessPaymentProfileOfflinePayment")]
        public void ProcessPaymentProfileOfflinePayment([FromBody] ProcessPaymentProfileOfflinePaymentArgs body)
        {
            _service.ProcessPaymentProfileOfflinePayment(body.userId, body.id, body.paymentProfileId, body.amount, body.comment, body.attachmentId);
        }

        [FromBody]
        public class AdjustPaymentProfileBalanceArgs
        {
            public int userId;
            public int id;
            public decimal amount;
            public string comment { get; set; }
            public int[] attachmentId { get; set; }
        }

        [HttpPost]
        [Route("AdjustPaymentProfileBalance")]
        public void AdjustPaymentProfileBalance([FromBody] AdjustPaymentProfileBalanceArgs body)
        {
            _service.AdjustPaymentProfileBalance(body.userId, body.id, body.amount, body.comment, body.attachmentId);
        }

		[Route("IsSameBillingDates/{userid}")]
        [HttpGet]
        public bool IsSameBillingDates(int userid)
        {
            return _service.IsSameBillingDates(userid);
        }

		[HttpGet]
        [Route("GetSubscriptionsDataSource/{userId}/{parentId}/{canceled}")]
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
        {
            return _service.GetSubscriptionsDataSource(userId, parentId, canceled);
        }

		[HttpGet]
        [Route("GetEcSubscription/{userId}/{id}")]
        public Subscription GetEcSubscription(int userId, int id)
        {
            return _service.GetEcSubscription(userId, id);
        }

        [Route("GetEcSubscriptionsByUserId/{userId}")]
        [HttpGet]
        public Subscription[] GetEcSubscriptionsByUserId(int userId)
        {
            return _service.GetEcSubscriptionsByUserId(userId);
        }

		[Route("GetEcSubscriptionAddons/{userId}/{parentId}")]
        [HttpGet]
        public Subscription[] GetEcSubscriptionAddons(int userId, int parentId)
        {
            return _service.GetEcSubscriptionAddons(userId, parentId);
        }

		[HttpGet]
        [Route("GetEcSubscriptionIdByPackageId/{packageId}")]
        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            return _service.GetEcSubscriptionIdByPackageId(packageId);
        }

        [Route("GetEcSubscriptionCaption/{userId}/{id}")]
        [HttpGet]
        public string GetEcSubscriptionCaption(int userId, int id)
        {
            return _service.GetEcSubscriptionCaption(userId, id);
        }

		[Route("GetPackagesWithoutSubscriptions/{userId}/{planid}")]
        [HttpGet]
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            return _service.GetPackagesWithoutSubscriptions(userId, planid);
        }

		[HttpGet]
        [Route("GetPackageAddonsWithoutSubscriptions/{packageId}/{planId}")]
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return _service.GetPackageAddonsWithoutSubscriptions(packageId, planId);
        }

		[HttpGet]
        [Route("GetPackageAddonsWithSubscriptions/{packageId}/{planId}")]
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return _service.GetPackageAddonsWithSubscriptions(packageId, planId);
        }

		[HttpDelete]
        [Route("DeleteEcSubscription/{userId}/{id}")]
        public void DeleteEcSubscription(int userId, int id)
        {
            _service.DeleteEcSubscription(userId, id);
        }

		[Route("UpdateEcSubscription/{quantity}")]
        [HttpPatch]
        public void UpdateEcSubscription([FromBody] Subscription subscription, int? quantity)
        {
            _service.UpdateEcSubscription(subscription, quantity);
        }

		[HttpGet]
        [Route("GetSubscriptionBalance/{userId}/{id}")]
        public decimal GetSubscriptionBalance(int userId, int id)
        {
            return _service.GetSubscriptionBalance(userId, id);
        }

		[Route("GetSubscriptionRevenue/{userId}/{id}/{whole}")]
        [HttpGet]
        public decimal GetSubscriptionRevenue(int userId, int id, bool whole)
        {
            return _service.GetSubscriptionRevenue(userId, id, whole);
        }

        [FromBody]
        public class GetReactivationSurchargeArgs
        {
            public int userId;
            public int subscriptionId;
            public int priceId;
            public DateTime nextBillingAt;
        }

		[HttpPost]
        [Route("GetReactivationSurcharge")]
        public decimal GetReactivationSurcharge([FromBody] GetReactivationSurchargeArgs body)
        {
            return _service.GetReactivationSurcharge(body.userId, body.subscriptionId, body.priceId, body.nextBillingAt);
        }

		[HttpPost]
        [Route("GetSubscriptionSurcharge/{quantity}")]
        public decimal GetSubscriptionSurcharge([FromBody] Subscription subscription, int? quantity)
        {
            return _service.GetSubscriptionSurcharge(subscription, quantity);
        }

        [FromBody]
        public class CancelEcSubscriptionArgs
        {
            public int userId;
            public int id;
            public bool atEndOfPeriod;
            public bool immediatly;
        }

        [HttpPost]
        [Route("CancelEcSubscription")]
        public void CancelEcSubscription([FromBody] CancelEcSubscriptionArgs body)
        {
            _service.CancelEcSubscription(body.userId, body.id, body.atEndOfPeriod, body.immediatly);
        }

        [FromBody]
        public class ReactivateEcSubscriptionArgs
        {
            public int userId;
            public int id;
            public int priceId;
            public int paymentProfileId;
            public int? quantity;
            public DateTime nextBillingAt;
        }

        [HttpPost]
        [Route("ReactivateEcSubscription")]
        public void ReactivateEcSubscription([FromBody] ReactivateEcSubscriptionArgs body)
        {
            _service.ReactivateEcSubscription(body.userId, body.id, body.priceId, body.paymentProfileId, body.quantity, body.nextBillingAt);
        }

        [FromBody]
        public class ProcessEcSubscriptionRefundArgs
        {
            public int userId;
            public int id;
            public string comment { get; set; }
            public int? paymentProfileId;
            public decimal amount;
        }

        [HttpPost]
        [Route("ProcessEcSubscriptionRefund")]
        public void ProcessEcSubscriptionRefund([FromBody] ProcessEcSubscriptionRefundArgs body)
        {
            _service.ProcessEcSubscriptionRefund(body.userId, body.id, body.paymentProfileId, body.amount, body.comment);
        }

        [FromBody]
        public class ProcessEcSubscriptionOfflinePaymentArgs
        {
            public int userId;
            public int id;
            public int? paymentProfileId;
            public decimal amount;
            public List<EcInvoicePayments> invoiceAmount { get; set; }
            public string comment { get; set; }
            public int[] attachmentId { get; set; }
            public EsTransactionType transactionType { get; set; }
            public string checkNumber { get; set; }
            public bool offlineMode;
        }

		[HttpPost]
        [Route("ProcessEcSubscriptionOfflinePayment")]
        public void ProcessEcSubscriptionOfflinePayment([FromBody] ProcessEcSubscriptionOfflinePaymentArgs body)
        {
            _service.ProcessEcSubscriptionOfflinePayment(body.userId, body.id, body.paymentProfileId, body.amount, body.invoiceAmount, body.comment, body.attachmentId, body.transactionType, body.checkNumber, body.offlineMode);
        }

        [FromBody]
        public class AdjustSubscriptionBalanceArgs
        {
            public int userId;
            public int id;
            public decimal amount;
            public string comment { get; set; }
            public int[] attachmentId { get; set; }
        }

        [HttpPost]
        [Route("AdjustSubscriptionBalance")]
        public void AdjustSubscriptionBalance([FromBody] AdjustSubscriptionBalanceArgs body)
        {
            _service.AdjustSubscriptionBalance(body.userId, body.id, body.amount, body.comment, body.attachmentId);
        }

        [FromBody]
        public class GetNewSubscriptionPriceArgs
        {
            public int userId;
            public int planId;
            public int priceId;
            public ProductOverriddenPrice overridenPrice;
            public EcAddonInfo[] addons { get; set; }
            public int? subscriptionId;
            public TaxJarAddress address;
        }

        [HttpPost]
        [Route("GetNewSubscriptionPrice")]
        public TaxJarOrderPrice GetNewSubscriptionPrice([FromBody] GetNewSubscriptionPriceArgs body)
        {
            return _service.GetNewSubscriptionPrice(body.userId, body.planId, body.priceId, body.overridenPrice, body.addons, body.subscriptionId, body.address);
        }

        [FromBody]
        public class GetNewSubscriptionSurchargeArgs
        {
            public int userId;
            public int planId;
            public int priceId;
            public ProductOverriddenPrice overridenPrice;
            public DateTime nextBillingAt;
            public EcAddonInfo[] addons { get; set; }
            public int packageId;
            public int? subscriptionId;
            public TaxJarAddress address;
        }

		[HttpPost]
        [Route("GetNewSubscriptionSurcharge")]
        public TaxJarOrderPrice GetNewSubscriptionSurcharge([FromBody] GetNewSubscriptionSurchargeArgs body)
        {
            return _service.GetNewSubscriptionSurcharge(body.userId, body.planId, body.priceId, body.overridenPrice, body.nextBillingAt, body.packageId, body.addons, body.subscriptionId, body.address);
        }

        [FromBody]
        public class NewSubscriptionArgs
        {
            public int userId;
            public int planId;
            public int priceId;
            public ProductOverriddenPrice overriddenPrice;
            public EcAddonInfo[] addons { get; set; }
            public int? paymentProfileId;
            public DateTime nextBillingAt;
            public int packageId;
            public int? subscriptionId;
            public EcSubscriptionBillingAddress address;
        }

        [HttpPost]
        [Route("NewSubscription")]
        public void NewSubscription([FromBody] NewSubscriptionArgs body)
        {
            _service.NewSubscription(body.userId, body.planId, body.priceId, body.overriddenPrice, body.paymentProfileId, body.nextBillingAt, body.packageId, body.addons, body.subscriptionId, body.address);
        }

		[HttpGet]
        [Route("GetSubscriptionNotPaidInvoices/{userId}/{subscriptionId}")]
        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            return _service.GetSubscriptionNotPaidInvoices(userId, subscriptionId);
        }

		[Route("GetSubscriptionBriefInfo/{userid}/{subscriptionId}")]
        [HttpGet]
        public SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userid, int subscriptionId)
        {
            return _service.GetSubscriptionBriefInfo(userid, subscriptionId);
        }

		[Route("GetSubscriptionsBriefInfo/{userid}")]
        [HttpGet]
        public SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userid)
        {
            return _service.GetSubscriptionsBriefInfo(userid);
        }

		[Route("AllowChangeQuantity/{userId}/{subscriptionId}")]
        [HttpGet]
        public bool AllowChangeQuantity(int userId, int subscriptionId)
        {
            return _service.AllowChangeQuantity(userId, subscriptionId);
        }

        [FromBody]
        public class GetTransactionsDataSourceArgs
        {
            public int userId;
            public int? subscriptionId;
            public int startRow;
            public string sortColumn { get; set; }
            public int maximumRows;
            public bool openInvoices;
        }

        [HttpPost]
        [Route("GetTransactionsDataSource")]
        public DataTable GetTransactionsDataSource([FromBody] GetTransactionsDataSourceArgs body)
        {
            return _service.GetTransactionsDataSource(body.userId, body.subscriptionId, body.sortColumn, body.startRow, body.maximumRows, body.openInvoices);
        }

        [HttpGet]
        [Route("GetTransactionsDataSourceCount/{userId}/{subscriptionId}/{openInvoices}")]
        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            return _service.GetTransactionsDataSourceCount(userId, subscriptionId, openInvoices);
        }

		[Route("GetTransactionsRow/{userId}/{transactionId}")]
        [HttpGet]
        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            return _service.GetTransactionsRow(userId, transactionId);
        }

        [Route("GetEcTransactionDetails/{userId}/{id}")]
        [HttpGet]
        public TransactionDetails GetEcTransactionDetails(int userId, string id)
        {
            return _service.GetEcTransactionDetails(userId, id);
        }
        
		[HttpPost]
        [Route("AddFile")]
        public int AddFile([FromBody] BrilalinFileInfo file)
        {
            return _service.AddFile(file);
        }

		[HttpGet]
        [Route("GetFile/{id}")]
        public BrilalinFileInfo GetFile(int id)
        {
            return _service.GetFile(id);
        }

		[HttpGet]
        [Route("GetFileName/{id}")]
        public string GetFileName(int id)
        {
            return _service.GetFileName(id);
        }

		[Route("GetFileNameSize/{id}")]
        [HttpGet]
        public BrilalinFileInfo GetFileNameSize(int id)
        {
            return _service.GetFileNameSize(id);
        }

		[HttpGet]
        [Route("GetCurrentBalanceForUser/{userId}")]
        public decimal GetCurrentBalanceForUser(int userId)
        {
            return _service.GetCurrentBalanceForUser(userId);
        }

		[HttpGet]
        [Route("GetBalanceReport")]
        public List<BalanceReportItem> GetBalanceReport()
        {
            return _service.GetBalanceReport();
        }

		[HttpGet]
        [Route("GetPastDueInvoices/{daysPastDue}")]
        public List<EcInvoice> GetPastDueInvoices(int daysPastDue)
        {
            return _service.GetPastDueInvoices(daysPastDue);
        }

		[HttpGet]
        [Route("GetInvoicePdf/{invoiceId}/{userId}")]
        public byte[] GetInvoicePdf(int invoiceId, int userId)
        {
            return _service.GetInvoicePdf(invoiceId, userId);
        }

		[HttpGet]
        [Route("GetAccountStatementPdf/{userId}/{subscriptionId}")]
        public byte[] GetAccountStatementPdf(int userId, int subscriptionId)
        {
            return _service.GetAccountStatementPdf(userId, subscriptionId);
        }

		[Route("GetPaymentReceiptPdf/{transactionId}/{userId}")]
        [HttpGet]
        public byte[] GetPaymentReceiptPdf(int transactionId, int userId)
        {
            return _service.GetPaymentReceiptPdf(transactionId, userId);
        }

		[HttpGet]
        [Route("IsTaxJarEnabled")]
        public bool IsTaxJarEnabled()
        {
            return _service.IsTaxJarEnabled();
        }

        [FromBody]
        public class VerifyTaxJarSettingsArgs
        {
            public string apiToken { get; set; }
            public TaxJarAddress address;
        }

		[HttpPost]
        [Route("VerifyTaxJarSettings")]
        public bool VerifyTaxJarSettings([FromBody] VerifyTaxJarSettingsArgs body)
        {
            return _service.VerifyTaxJarSettings(body.apiToken, body.address);
        }

		[HttpPost]
        [Route("VerifyTaxJarAddress/{userId}")]
        public TaxJarAddress VerifyTaxJarAddress(int userId, [FromBody] TaxJarAddress address)
        {
            return _service.VerifyTaxJarAddress(userId, address);
        }

		[HttpGet]
        [Route("GetTaxJarCategories/{userId}")]
        public TaxJarCategory[] GetTaxJarCategories(int userId)
        {
            return _service.GetTaxJarCategories(userId);
        }

		[HttpGet]
        [Route("GetPackageAddonPrivateDomainsQuantity/{packageAddonId}")]
        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
        {
            return _service.GetPackageAddonPrivateDomainsQuantity(packageAddonId);
        }
        
		[HttpPost]
        [Route("CreateEcNexusAddress")]
        public void CreateEcNexusAddress([FromBody] TaxJarAddress address)
        {
            _service.CreateEcNexusAddress(address);
        }
        
		[HttpPatch]
        [Route("UpdateEcNexusAddress")]
        public void UpdateEcNexusAddress([FromBody] TaxJarAddress address)
        {
            _service.UpdateEcNexusAddress(address);
        }

        [HttpDelete]
        [Route("DeleteEcNexusAddress/{id}")]
        public void DeleteEcNexusAddress(int id)
        {
            _service.DeleteEcNexusAddress(id);
        }

        [Route("GetEcNexusAddresses")]
        [HttpGet]
        public TaxJarAddress[] GetEcNexusAddresses()
        {
            return _service.GetEcNexusAddresses();
        }

        [Route("GetEcNexusAddress/{id}")]
        [HttpGet]
        public TaxJarAddress GetEcNexusAddress(int id)
        {
            return _service.GetEcNexusAddress(id);
        }

		[Route("GetOverriddenPriceValue/{userId}/{subscriptionId}/{valueType}")]
        [HttpGet]
        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType)
        {
            return _service.GetOverriddenPriceValue(userId, subscriptionId, valueType);
        }

		[HttpGet]
        [Route("GetOverriddenPrice/{userId}/{subscriptionId}")]
        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            return _service.GetOverriddenPrice(userId, subscriptionId);
        }

		[FromBody]
        public class SetOverriddenPriceValueArgs
        {
            public int userId;
            public int subscriptionId;
            public decimal? price;
            public ProductPriceValueType valueType { get; set; }
        }

        [HttpPost]
        [Route("SetOverriddenPriceValue")]
        public void SetOverriddenPriceValue([FromBody] SetOverriddenPriceValueArgs body)
        {
            _service.SetOverriddenPriceValue(body.userId, body.subscriptionId, body.price, body.valueType);
        }

        [HttpGet]
        [Route("AllowChangeOverriddenPrice")]
        public bool AllowChangeOverriddenPrice()
        {
            return _service.AllowChangeOverriddenPrice();
        }
    }
}
