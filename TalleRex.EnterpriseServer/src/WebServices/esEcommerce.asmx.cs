/*
 * Publishes the e-commerce back end as one web service that both ASP.NET ASMX (SOAP) and WCF can
 * host, and the WCF side also gets HTTP verb mappings. Each public method passes its arguments, in
 * the same order, to the EcommerceController read from
 * Code.Common.Singleton<EcommerceController>.Inst, and returns that result untouched. The class
 * declares no fields and has no logic of its own, so any checks, defaults and persistence belong
 * to the controller. The operations cover customer profiles, catalog and invoice terms, payment
 * profiles and balances, subscriptions and their pricing, transactions, files, reports, tax
 * settings and overridden prices.
 */
using System;
using System.Web.Services;
using Microsoft.Web.Services3;
using System.Web.Services.Protocols;
using System.Collections.Generic;
using System.ComponentModel;

using TalleRex.EnterpriseServer;
using System.Data;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using TalleRex.Providers.Ecommerce;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// The class carries two hosting models at once. WebService and WebServiceBinding serve ASMX,
    /// PolicyAttribute applies the WSE 3.0 policy named "ServerPolicy", and ServiceContract serves
    /// WCF. The ASMX and WCF namespaces are set to the same string, so clients of either stack see
    /// matching XML element names, and a change to one must be made to both.
    /// AspNetCompatibilityRequirements Required means WCF refuses to activate the service unless
    /// the host enables ASP.NET compatibility mode. Basic Profile 1.1 conformance means ASMX
    /// rejects overloaded operations that share a message name. The class also implements
    /// IEcommerceController, so a signature change here must be made there too.
    /// </summary>
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [PolicyAttribute("ServerPolicy")]
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ToolboxItem(false)]
    public class esEcommerce : WebService, IEcommerceController
    {
        #region Application

        /// <summary>
        /// Every operation carries both WebMethod (ASMX) and OperationContract (WCF). A method
        /// missing either attribute is exposed on only one endpoint. WebGet without a UriTemplate
        /// makes WCF read parameters from the query string by their C# names, so renaming a
        /// parameter changes the wire contract for REST and SOAP callers alike.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool EcServiceExists()
        {
            // Inst is read on every call and not stored in a field. ASMX creates a new service
            // object per request, so keeping no state here means nothing has to survive between
            // requests. The true/false answer comes straight from the controller.
            return Code.Common.Singleton<EcommerceController>.Inst.EcServiceExists();
        }

        /// <summary>
        /// The three strings reach the controller as received, with no trimming or null handling
        /// here. An exception from the controller comes back to the caller as a SOAP or WCF fault,
        /// because this wrapper catches nothing.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.VerifySettings(apiLoginId, apiTransactionKey, environment);
        }

        #endregion Application

        #region Users

        /// <summary>
        /// The same userId convention recurs through the service. The wrapper never checks that the
        /// id exists, so an unknown id is handled, or rejected, only by the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool IsEcommerceOwner(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.IsEcommerceOwner(userId);
        }

        /// <summary>
        /// quotaName is passed through as a plain string. Whether an unmatched name gives an empty
        /// array or null depends on the controller, and that shape is what callers receive.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetHostingPlanIdsWithEnabledBooleanQuota(quotaName);
        }

        /// <summary>
        /// A POST with two parameters, the profile object and the existingId string, both forwarded
        /// unchanged. The method returns void, so the caller gets no identifier back and has to
        /// read the result through one of the Get methods.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateCustomerProfile(CustomerProfile customerProfile, string existingId)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CreateCustomerProfile(customerProfile, existingId);
        }

        /// <summary>
        /// A PATCH that hands the whole CustomerProfile object to the controller. How much of the
        /// profile is replaced is decided there, not here.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateCustomerProfile(CustomerProfile customerProfile)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateCustomerProfile(customerProfile);
        }

        /// <summary>
        /// The parameter is spelled userid here, unlike userId in its neighbours. Under
        /// WebGet/WebInvoke and SOAP the parameter name is the wire name, so it must stay as it is
        /// unless every client changes too.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteCustomerProfile(int userid)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteCustomerProfile(userid);
        }

        /// <summary>
        /// Returns the controller's CustomerProfile as is. A null result reaches SOAP clients as an
        /// empty or nil element and WCF clients as null.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public CustomerProfile GetCustomerProfile(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetCustomerProfile(userId);
        }

        /// <summary>
        /// Returns an array of profiles for the given user, serialized as an XML array under SOAP.
        /// Which profiles count as free is decided by the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public CustomerProfile[] GetFreeCustomerProfiles(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetFreeCustomerProfiles(userId);
        }

        /// <summary>
        /// A boolean gate that callers can check before calling UpdateCustomerProfile. Nothing here
        /// makes UpdateCustomerProfile consult it, so the check only matters if the caller makes
        /// it.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool AllowUpdateCustomerProfile(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.AllowUpdateCustomerProfile(userId);
        }

        /// <summary>
        /// Another boolean query passed straight through by user id, next to IsEcommerceOwner.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool IsEcommerceCustomer(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.IsEcommerceCustomer(userId);
        }
        #endregion Users

        #region Products

        #region Category

        /// <summary>
        /// Category writes follow a POST/PATCH/DELETE pattern keyed by the object or its int id.
        /// Create returns void, so the caller never receives the new category id from this call.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateEcProductCategory(ProductCategory category)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CreateEcProductCategory(category);
        }

        /// <summary>
        /// The whole category object goes to the controller. It chooses the record to update,
        /// presumably from an id inside the object, since no separate id parameter is passed.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateEcProductCategory(ProductCategory category)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateEcProductCategory(category);
        }

        /// <summary>
        /// The int id is forwarded untouched. A missing id or a category still in use is handled in
        /// the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteEcProductCategory(int id)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteEcProductCategory(id);
        }

        /// <summary>
        /// Reads a single category by the same id that Delete and Update work with.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public ProductCategory GetEcProductCategory(int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcProductCategory(id);
        }

        /// <summary>
        /// Lists categories for a user, not globally. This differs from GetEcInvoiceTerms, which
        /// takes no user id.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public ProductCategory[] GetEcProductCategories(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcProductCategories(userId);
        }

        #endregion

        /// <summary>
        /// The billing address is looked up by both userId and subscriptionId. The Create and
        /// Update calls below take only the address object, so the link to a subscription has to
        /// travel inside that object.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int subscriptionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcSubscriptionBillingAddress(userId, subscriptionId);
        }

        /// <summary>
        /// A POST carrying just the address object. The call returns void, so the caller reads the
        /// address back through the Get method above.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CreateEcSubscriptionBillingAddress(address);
        }

        /// <summary>
        /// A PATCH with the full address object, passed through unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateEcSubscriptionBillingAddress(address);
        }

        #region Invoice Terms

        /// <summary>
        /// Invoice term operations are global. None of them take a user id, apart from
        /// GetEcUserInvoiceTerm, which resolves the term for one user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateEcInvoiceTerm(InvoiceTerm term)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CreateEcInvoiceTerm(term);
        }

        /// <summary>
        /// Forwards the whole term object for update.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateEcInvoiceTerm(InvoiceTerm term)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateEcInvoiceTerm(term);
        }

        /// <summary>
        /// A PATCH that sends only an id. The controller alone decides how the previous default is
        /// cleared.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetEcDefaultInvoiceTerm(int id)
        {
            Code.Common.Singleton<EcommerceController>.Inst.SetEcDefaultInvoiceTerm(id);
        }

        /// <summary>
        /// Deletes a term by id. Whether the default term or a term in use may be deleted is up to
        /// the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteEcInvoiceTerm(int id)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteEcInvoiceTerm(id);
        }

        /// <summary>
        /// No parameters, so the WebGet URL needs no query string. It returns every term the
        /// controller yields.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public InvoiceTerm[] GetEcInvoiceTerms()
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcInvoiceTerms();
        }

        /// <summary>
        /// Looks up a single term by the id used by Delete and SetEcDefaultInvoiceTerm.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public InvoiceTerm GetEcInvoiceTerm(int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcInvoiceTerm(id);
        }

        /// <summary>
        /// Returns the term that applies to the given user, as decided by the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcUserInvoiceTerm(userId);
        }

        #endregion

        #region Update products

        /// <summary>
        /// Products are written as whole objects but deleted and read by planId, so a plan id and a
        /// product identify the same record in these calls.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateEcProduct(Product product)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CreateEcProduct(product);
        }

        /// <summary>
        /// PATCH with the full Product object, passed through unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateEcProduct(Product product)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateEcProduct(product);
        }

        /// <summary>
        /// Deletes a product by its planId. The controller decides what happens to subscriptions
        /// that still refer to it.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteEcProduct(int planId)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteEcProduct(planId);
        }

        /// <summary>
        /// Reads a product by planId. Compare GetEcProductWitArchivedPrices, which keeps its name
        /// as spelled because the name is part of the contract.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Product GetEcProduct(int planId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcProduct(planId);
        }

        /// <summary>
        /// The same lookup as GetEcProduct, but routed to a controller method that includes
        /// archived prices as well.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Product GetEcProductWitArchivedPrices(int planId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcProductWitArchivedPrices(planId);
        }
        #endregion

        /// <summary>
        /// isAddon is a plain bool in the query string. It picks which of the user's products the
        /// controller returns.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Product[] GetCustomerProducts(int userId, bool isAddon)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetCustomerProducts(userId, isAddon);
        }

        /// <summary>
        /// includeDomains is passed through so the controller can include or leave out domain
        /// products from the add-on list for the plan.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Product[] GetAddonProducts(int planId, bool includeDomains)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetAddonProducts(planId, includeDomains);
        }

        /// <summary>
        /// A yes/no check by planId, passed through unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool IsDomainProduct(int planId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.IsDomainProduct(planId);
        }

        /// <summary>
        /// includeArchivedPrices has the same meaning as the separate GetEcProductWitArchivedPrices
        /// operation, but for the price list only.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetProductPrices(planId, includeArchivedPrices);
        }

        
        /// <summary>
        /// The parameter name priceid is lowercase. As a query string key under WebGet it must keep
        /// that exact spelling.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public ProductPrice GetProductPrice(int priceid)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetProductPrice(priceid);
        }


        #endregion Products

        #region Payments

        /// <summary>
        /// Payment profile reads take both userId and the profile id. The controller receives both,
        /// so it can tie the profile to its owner.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetCustomerPaymentProfile(userId, id);
        }

        /// <summary>
        /// Lists every payment profile the controller returns for the user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetCustomerPaymentProfiles(userId);
        }

        /// <summary>
        /// Unlike most Create calls here, this one returns an int straight from the controller, so
        /// the caller can keep it, presumably as the new profile's id. It is not checked here.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.CreateCustomerPaymentProfile(userId, customerPaymentProfile);
        }

        /// <summary>
        /// A PATCH with userId and the profile object. Both reach the controller together, and the
        /// wrapper does not check that they belong together.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateCustomerPaymentProfile(userId, customerPaymentProfile);
        }

        /// <summary>
        /// A DELETE by userId and profile id, forwarded unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteCustomerPaymentProfile(int userId, int id)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteCustomerPaymentProfile(userId, id);
        }

        /// <summary>
        /// Lists the payment profile types available to the given user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public PaymentProfileType[] GetPaymentProfileTypes(int userid)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPaymentProfileTypes(userid);
        }

        /// <summary>
        /// Returns a single profile type for the user, next to the list above.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public PaymentProfileType GetDefaultPaymentProfileType(int userid)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetDefaultPaymentProfileType(userid);
        }
        #region Ballance

        /// <summary>
        /// Returns one page of transactions as a DataTable. The parameter paymenProfileId keeps its
        /// spelling because it is a wire name. A DataTable needs a TableName to serialize over ASMX
        /// and WCF, so the controller has to supply one. sortColumn, startRow and maximumRows go
        /// through unchecked.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPaymentProfileTransactionsDataSource(userId, paymenProfileId, sortColumn, startRow, maximumRows);
        }


        /// <summary>
        /// Takes the same userId and paymenProfileId filters as the data source method but no
        /// sorting or paging. A caller that pages should pass identical filter values to both calls
        /// so the total matches the rows.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPaymentProfileTransactionsDataSourceCount(userId, paymenProfileId);
        }

        /// <summary>
        /// Returns a DataTable for a single transaction. The same TableName rule applies as for the
        /// paged data source.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPaymentProfileTransactionsRow(userId, transactionId);
        }

        /// <summary>
        /// Returns a decimal balance for the profile. The userid and paymenProfileId spellings are
        /// wire names.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public decimal GetPaymentProfileBalance(int userid, int paymenProfileId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPaymentProfileBalance(userid, paymenProfileId);
        }


        /// <summary>
        /// Forwards the payment request with its amount and comment unchanged. The amount keeps its
        /// decimal precision from the wire to the controller, and the method returns nothing, so
        /// success is known only from the absence of a fault.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment)
        {
            Code.Common.Singleton<EcommerceController>.Inst.ProcessPaymentProfilePayment(userId, id, paymentProfileId, amount, comment);
        }

        /// <summary>
        /// Here paymentProfileId is nullable, and null is passed through without a default being
        /// added. attachmentId is an array of ids, likely from AddFile, and may be null or empty,
        /// which is left to the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            Code.Common.Singleton<EcommerceController>.Inst.ProcessPaymentProfileOfflinePayment(userId, id, paymentProfileId, amount, comment, attachmentId);
        }


        /// <summary>
        /// Adjusts the balance by a signed decimal amount, with a comment and attachment ids. The
        /// wrapper does not check the sign or range of the amount.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            Code.Common.Singleton<EcommerceController>.Inst.AdjustPaymentProfileBalance(userId, id, amount, comment, attachmentId);
        }

        /// <summary>
        /// A boolean query by user, passed through unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool IsSameBillingDates(int userid)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.IsSameBillingDates(userid);
        }
        #endregion Ballance
        #endregion Payments

        #region Subscriptions
        /// <summary>
        /// parentId is nullable and canceled filters by state. Both go to the controller as
        /// received, and the result is a DataTable that needs a TableName to serialize.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionsDataSource(userId, parentId, canceled);
        }

        /// <summary>
        /// Subscription reads pair userId with the subscription id, as in the payment profile
        /// calls.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Subscription GetEcSubscription(int userId, int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcSubscription(userId, id);
        }

        /// <summary>
        /// Returns all subscriptions the controller finds for the user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Subscription[] GetEcSubscriptionsByUserId(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcSubscriptionsByUserId(userId);
        }

        /// <summary>
        /// Add-ons are found by their parent subscription id within the user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public Subscription[] GetEcSubscriptionAddons(int userId, int parentId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcSubscriptionAddons(userId, parentId);
        }
       
        /// <summary>
        /// Returns int?, so a package with no subscription can come back as null rather than a
        /// sentinel number.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcSubscriptionIdByPackageId(packageId);
        }

        /// <summary>
        /// Returns a display string for the subscription as built by the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public string GetEcSubscriptionCaption(int userId, int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcSubscriptionCaption(userId, id);
        }

        /// <summary>
        /// Lists packages under the plan that have no subscription yet, scoped to the user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPackagesWithoutSubscriptions(userId, planid);
        }

        /// <summary>
        /// This method and the next take the same packageId and planId and split the package's
        /// add-ons into those without and those with subscriptions.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPackageAddonsWithoutSubscriptions(packageId, planId);
        }

        /// <summary>
        /// The counterpart to the method above, for add-ons that already have subscriptions.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPackageAddonsWithSubscriptions(packageId, planId);
        }

        /// <summary>
        /// A DELETE by userId and subscription id, forwarded unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteEcSubscription(int userId, int id)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteEcSubscription(userId, id);
        }

        /// <summary>
        /// quantity is nullable and passed separately from the Subscription object. Null reaches
        /// the controller as is, and the wrapper does not read the quantity from the object.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateEcSubscription(Subscription subscription, int? quantity)
        {
            Code.Common.Singleton<EcommerceController>.Inst.UpdateEcSubscription(subscription, quantity);
        }
        
        /// <summary>
        /// Returns the decimal balance the controller computes for the subscription.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public decimal GetSubscriptionBalance(int userId, int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionBalance(userId, id);
        }
        
        /// <summary>
        /// whole is a bool, forwarded as is, that selects which revenue figure the controller
        /// computes.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public decimal GetSubscriptionRevenue(int userId, int id, bool whole)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionRevenue(userId, id, whole);
        }
      
        /// <summary>
        /// nextBillingAt is a DateTime taken from the query string under WebGet. The time zone and
        /// format depend on the caller's serialization, and the value reaches the controller
        /// unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetReactivationSurcharge(userId, subscriptionId, priceId, nextBillingAt);
        }
        
        /// <summary>
        /// Although this only computes a value, it uses POST because it takes a Subscription
        /// object, and WebGet query strings carry only simple types.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionSurcharge(subscription, quantity);
        }

        /// <summary>
        /// atEndOfPeriod and immediatly, a wire name that must keep its spelling, are two separate
        /// flags sent to the controller. The wrapper does not check how the two combine.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CancelEcSubscription(userId, id, atEndOfPeriod, immediatly);
        }

        /// <summary>
        /// The six arguments include ints next to each other (id, priceId, paymentProfileId), so a
        /// reordering mistake in this forwarding call would still compile. The order must match the
        /// controller signature exactly.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt)
        {
            Code.Common.Singleton<EcommerceController>.Inst.ReactivateEcSubscription(userId, id, priceId, paymentProfileId, quantity, nextBillingAt);
        }

        /// <summary>
        /// A nullable paymentProfileId lets the refund go ahead without a profile. Null is passed
        /// through and handled in the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment)
        {
            Code.Common.Singleton<EcommerceController>.Inst.ProcessEcSubscriptionRefund(userId, id, paymentProfileId, amount, comment);
        }

        /// <summary>
        /// The longest parameter list here, with ten values forwarded in the same order. Several
        /// share types (int, int?, string), so the compiler cannot catch a swap. invoiceAmount
        /// splits the payment across invoices and checkNumber and offlineMode pass through
        /// unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, List<EcInvoicePayments> invoiceAmount, String comment, int[] attachmentId, EsTransactionType transactionType, string checkNumber, bool offlineMode)
        {
            Code.Common.Singleton<EcommerceController>.Inst.ProcessEcSubscriptionOfflinePayment(userId, id, paymentProfileId, amount, invoiceAmount, comment, attachmentId, transactionType, checkNumber, offlineMode);
        }

        /// <summary>
        /// Mirrors AdjustPaymentProfileBalance, but works on a subscription's balance and not on a
        /// payment profile's.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            Code.Common.Singleton<EcommerceController>.Inst.AdjustSubscriptionBalance(userId, id, amount, comment, attachmentId);
        }

        /// <summary>
        /// Quotes a price without creating anything. It uses POST because the overridden price,
        /// add-on array and address are complex types that a query string cannot carry. The address
        /// here is a TaxJarAddress, while NewSubscription takes an EcSubscriptionBillingAddress.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetNewSubscriptionPrice(userId, planId, priceId, overridenPrice, addons, subscriptionId, address);
        }

        /// <summary>
        /// Extends GetNewSubscriptionPrice with nextBillingAt and packageId. Keep the argument
        /// order the same as NewSubscription's so that a caller can quote and then create with
        /// matching values.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress address)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetNewSubscriptionSurcharge(userId, planId, priceId, overridenPrice, nextBillingAt, packageId, addons, subscriptionId, address);
        }

        /// <summary>
        /// Creates the subscription from the same inputs used for the quote calls, plus
        /// paymentProfileId. The nullable paymentProfileId and subscriptionId reach the controller
        /// as null when left out, and the method returns void, so the new subscription is found
        /// afterwards through the read calls.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address)
        {
            Code.Common.Singleton<EcommerceController>.Inst.NewSubscription(userId, planId, priceId, overriddenPrice, paymentProfileId, nextBillingAt, packageId, addons, subscriptionId, address);
        }

        /// <summary>
        /// Returns the extended invoice records the controller reports as not paid for the
        /// subscription.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionNotPaidInvoices(userId, subscriptionId);
        }

        /// <summary>
        /// This method and the next both return SubscriptionsBriefInfo, for one subscription or for
        /// all of the user's subscriptions.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userid, int subscriptionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionBriefInfo(userid, subscriptionId);
        }

        /// <summary>
        /// The user-wide version of the brief info call above.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userid)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetSubscriptionsBriefInfo(userid);
        }
        
        /// <summary>
        /// A boolean gate for quantity changes. UpdateEcSubscription does not consult it here.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool AllowChangeQuantity(int userId, int subscriptionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.AllowChangeQuantity(userId, subscriptionId);
        }

        #endregion

        #region Transactions

        /// <summary>
        /// subscriptionId is nullable, and openInvoices narrows the rows. Pair this call with
        /// GetTransactionsDataSourceCount using the same userId, subscriptionId and openInvoices
        /// values so that paging totals line up.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetTransactionsDataSource(userId, subscriptionId, sortColumn, startRow, maximumRows, openInvoices);
        }

        /// <summary>
        /// Takes the same filters as the data source above, without sortColumn, startRow and
        /// maximumRows.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetTransactionsDataSourceCount(userId, subscriptionId, openInvoices);
        }

        /// <summary>
        /// Returns a single transaction as a DataTable, keyed by an int id.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetTransactionsRow(userId, transactionId);
        }

        /// <summary>
        /// The transaction id here is a string, unlike the int used by GetTransactionsRow. Callers
        /// must send it in the form the controller expects.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public TransactionDetails GetEcTransactionDetails(int userId, string id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcTransactionDetails(userId, id);
        }

        #endregion

        #region Files

        /// <summary>
        /// Returns an int from the controller, presumably the new file's id, which can then go into
        /// the attachmentId arrays of the payment and adjustment calls.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public int AddFile(BrilalinFileInfo file)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.AddFile(file);
        }

        /// <summary>
        /// Returns the full file info for the id.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public BrilalinFileInfo GetFile(int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetFile(id);
        }

        /// <summary>
        /// Returns only the file name string for the id.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public string GetFileName(int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetFileName(id);
        }

        /// <summary>
        /// Returns a BrilalinFileInfo, like GetFile, but from a controller method named for name
        /// and size.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public BrilalinFileInfo GetFileNameSize(int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetFileNameSize(id);
        }
        #endregion

        #region Reports
        /// <summary>
        /// Returns a decimal balance for one user, with no subscription or profile filter.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public decimal GetCurrentBalanceForUser(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetCurrentBalanceForUser(userId);
        }

        /// <summary>
        /// No parameters. The List return type is serialized as an XML array for SOAP clients.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public List<BalanceReportItem> GetBalanceReport()
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetBalanceReport();
        }

        /// <summary>
        /// daysPastDue is a plain int passed unchanged. The controller decides how negative or zero
        /// values are treated.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public List<EcInvoice> GetPastDueInvoices(int daysPastDue)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPastDueInvoices(daysPastDue);
        }

        /// <summary>
        /// The PDF comes back as a byte array, base64-encoded in the SOAP message. The argument
        /// order is invoiceId then userId, the reverse of GetAccountStatementPdf, so positional
        /// callers must take care.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public byte[] GetInvoicePdf(int invoiceId, int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetInvoicePdf(invoiceId, userId);
        }

        /// <summary>
        /// The order here is userId first, then subscriptionId.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public byte[] GetAccountStatementPdf(int userId, int subscriptionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetAccountStatementPdf(userId, subscriptionId);
        }

        /// <summary>
        /// Like GetInvoicePdf, this puts the record id before userId.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public byte[] GetPaymentReceiptPdf(int transactionId, int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPaymentReceiptPdf(transactionId, userId);
        }
        #endregion

        #region TaxJar
        /// <summary>
        /// No parameters. It reports whether tax calculation through TaxJar is switched on, as the
        /// controller determines.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool IsTaxJarEnabled()
        {
            return Code.Common.Singleton<EcommerceController>.Inst.IsTaxJarEnabled();
        }

        /// <summary>
        /// Uses POST because the address is a complex object. The token and address are both
        /// forwarded so the controller can test them together.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.VerifyTaxJarSettings(apiToken, address);
        }

        /// <summary>
        /// Returns a TaxJarAddress, which may differ from the one sent, so callers should use the
        /// returned value and not the input.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.VerifyTaxJarAddress(userId, address);
        }

        /// <summary>
        /// Returns the tax categories the controller fetches for the user.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public TaxJarCategory[] GetTaxJarCategories(int userId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetTaxJarCategories(userId);
        }

        /// <summary>
        /// Returns an int count for the package add-on id, passed straight through.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetPackageAddonPrivateDomainsQuantity(packageAddonId);
        }

        #endregion TaxJar
        #region NexusAddress
        /// <summary>
        /// Nexus addresses use the same TaxJarAddress type as the pricing calls. Create returns
        /// void, so the id has to be read back through GetEcNexusAddresses.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateEcNexusAddress(TaxJarAddress address)
        {
            Code.Common.Singleton<EcommerceController>.Inst.CreateEcNexusAddress(address);
        }

        /// <summary>
        /// PATCH with the full address object, forwarded unchanged.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateEcNexusAddress(TaxJarAddress address)
        {
            // The controller finds the record from the data inside the object, since no separate
            // id argument is passed.
            Code.Common.Singleton<EcommerceController>.Inst.UpdateEcNexusAddress(address);
        }

        /// <summary>
        /// Deletes a nexus address by int id.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteEcNexusAddress(int id)
        {
            Code.Common.Singleton<EcommerceController>.Inst.DeleteEcNexusAddress(id);
        }

        /// <summary>
        /// Returns every nexus address, with no user scoping.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public TaxJarAddress[] GetEcNexusAddresses()
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcNexusAddresses();
        }

        /// <summary>
        /// Reads one nexus address by the id used in Delete.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public TaxJarAddress GetEcNexusAddress(int id)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetEcNexusAddress(id);
        }
        #endregion NexusAddress

        #region Overridden Price
        /// <summary>
        /// Returns decimal?, so null can mean no override for that value type. valueType, an enum,
        /// is read from the query string by its name.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetOverriddenPriceValue(userId, subscriptionId, valueType);
        }

        /// <summary>
        /// Returns the whole overridden price object for the subscription, the same type that the
        /// NewSubscription family takes as input.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            return Code.Common.Singleton<EcommerceController>.Inst.GetOverriddenPrice(userId, subscriptionId);
        }

        /// <summary>
        /// price is nullable and forwarded as is. Passing null is how a caller can send an empty
        /// value for the chosen valueType, and what that does is decided by the controller.
        /// </summary>
        [WebMethod, OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
        {
            Code.Common.Singleton<EcommerceController>.Inst.SetOverriddenPriceValue(userId, subscriptionId, price, valueType);
        }

        /// <summary>
        /// A parameterless boolean gate. SetOverriddenPriceValue does not check it in this wrapper.
        /// </summary>
        [WebMethod, OperationContract]
        [WebGet]
        public bool AllowChangeOverriddenPrice()
        {
            return Code.Common.Singleton<EcommerceController>.Inst.AllowChangeOverriddenPrice();
        }
        #endregion Overridden Price
    }
}
