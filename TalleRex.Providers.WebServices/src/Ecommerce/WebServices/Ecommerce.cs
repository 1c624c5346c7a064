/*
 * Exposes e-commerce operations (customer profiles, payment profiles, transactions and TaxJar tax
 * calls) both as ASMX web methods and as WCF operations, with each operation also mapped to an
 * HTTP verb through WebGet or WebInvoke. Every public method does no work of its own: it forwards
 * its arguments unchanged to the inherited Provider, viewed as IEcommerce, and returns whatever
 * that call returns. No exception is caught here, so any provider failure reaches the caller. Each
 * method declares the "Settings" SOAP header for both stacks, so callers of either protocol send
 * the same header.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Microsoft.Web.Services3;
using TalleRex.Providers;

namespace TalleRex.Providers.Ecommerce.WebServices
{
	/// <summary>
	/// Summary description for Ecommerce
	/// </summary>
	[WebService(Namespace = "http://smbsaas/TalleRex/server/")]
	[TalleRex.Core.Web.WCF.SoapHeaders]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[Policy("ServerPolicy")]
	[ToolboxItem(false)]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[ServiceContract(Namespace = "http://smbsaas/TalleRex/server/")]
	public class Ecommerce : TalleRex.Providers.HostingServiceProviderWebService, IEcommerce
	{
		/// <summary>
		/// Casts the inherited Provider again on every access, so if Provider does not implement
		/// IEcommerce, every method fails with an InvalidCastException when it is called, not when
		/// the service is built.
		/// </summary>
		private IEcommerce EcommerceProvider { get { return (IEcommerce)this.Provider; } }

        /// <summary>
        /// Takes the gateway credentials and environment as arguments rather than from the Settings
        /// header, and returns the provider's bool as is.
        /// </summary>
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [System.ServiceModel.Web.WebGet]
        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
        {
            return EcommerceProvider.VerifySettings(apiLoginId, apiTransactionKey, environment);
        }

        /// <summary>
        /// Mapped to POST; the string returned is whatever the provider produces for the new
        /// profile, passed back unchanged.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method="POST")]
        public string CreateCustomerProfile(CustomerProfile customerProfile)
        {
            return EcommerceProvider.CreateCustomerProfile(customerProfile);
        }

        /// <summary>
        /// Mapped to PATCH and returns nothing, so the caller learns of a failed update only
        /// through an exception.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "PATCH")]
        public void UpdateCustomerProfile(CustomerProfile customerProfile)
        {
            EcommerceProvider.UpdateCustomerProfile(customerProfile);
        }

        /// <summary>
        /// Mapped to DELETE; the id is forwarded without checks, so an empty or unknown id is left
        /// to the provider.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "DELETE")]
        public void DeleteCustomerProfile(string id)
        {
            EcommerceProvider.DeleteCustomerProfile(id);
        }

        /// <summary>
        /// The excludeIds array, null included, goes to the provider untouched; any filtering
        /// happens there.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebGet]
        public CustomerProfile[] GetCustomerProfiles(string[] excludeIds)
        {
            return EcommerceProvider.GetCustomerProfiles(excludeIds);
        }

        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebGet]
        public CustomerProfile GetCustomerProfile(string id)
        {
            return EcommerceProvider.GetCustomerProfile(id);
        }

        /// <summary>
        /// Both ids are forwarded in the same order, customer profile first, then payment profile.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "DELETE")]
        public void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId)
        {
            EcommerceProvider.DeleteCustomerPaymentProfile(customerProfileId, customerPaymentProfileId);
        }

        /// <summary>
        /// The payment profile is updated under the given customer profile id; the two arguments
        /// keep their order.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "PATCH")]
        public void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile)
        {
            EcommerceProvider.UpdateCustomerPaymentProfile(customerProfileId, paymentProfile);
        }

        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        public string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile)
        {
            return EcommerceProvider.CreateCustomerPaymentProfile(customerProfileId, paymentProfile);
        }

        /// <summary>
        /// Mapped to POST; the returned string comes directly from the provider for the transaction
        /// created under the customer profile.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        public string CreateTransaction(string customerProfileId, Transaction transaction)
        {
            return EcommerceProvider.CreateTransaction(customerProfileId, transaction);
        }

        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebGet]
        public TransactionDetails GetTransactionDetails(string id)
        {
            return EcommerceProvider.GetTransactionDetails(id);
        }

        /// <summary>
        /// Checks a TaxJar token against the supplied address and returns the provider's answer
        /// without change.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebGet]
        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
        {
            return EcommerceProvider.VerifyTaxJarSettings(apiToken, address);
        }

        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [System.ServiceModel.Web.WebGet]
        public TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address)
        {
            return EcommerceProvider.VerifyTaxJarAddress(address);
        }

        /// <summary>
        /// Forwards the line items, the customer address and the nexus addresses in this order; the
        /// order of the attributes above has no effect.
        /// </summary>
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [System.ServiceModel.Web.WebGet]
        public TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems,
            TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses)
        {
            return EcommerceProvider.GetTaxForOrder(taxItems, customerAddress, nexusAddresses);
        }

        [WebMethod, SoapHeader("Settings"), OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [System.ServiceModel.Web.WebGet]
        public TaxJarCategory[] GetTaxJarCategories()
        {
            return EcommerceProvider.GetTaxJarCategories();
        }

        /// <summary>
        /// Mapped to POST and returns nothing; the invoice id, date, address, items and tax amount
        /// are all passed straight on.
        /// </summary>
        [WebMethod, SoapHeader("Settings"), OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [System.ServiceModel.Web.WebInvoke(Method="POST")]
        public void CreateTaxJarOrderTransaction(int invoiceId, DateTime invoiceDate,
            TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount)
        {
            EcommerceProvider.CreateTaxJarOrderTransaction(invoiceId, invoiceDate, customerAddress, taxItems, taxesAmount);
        }
    }
}
