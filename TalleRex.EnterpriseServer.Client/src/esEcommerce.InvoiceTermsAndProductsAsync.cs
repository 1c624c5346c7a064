/*
 * Exposes billing-address, invoice-term and product operations of a remote ecommerce service as
 * awaitable methods on a partial proxy class. Each method passes its arguments to the inherited
 * InvokeTaskAsync under the remote operation's name as a string, so each name must match the
 * server's exactly. Methods that return data take element zero of the returned object array and
 * cast it to the expected type. The others only await completion. No state is kept here beyond
 * what the base proxy holds.
 */
using System;
using System.CodeDom.Compiler;
using System.Threading.Tasks;
using System.Web.Services;
using System.Xml.Serialization;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer
{
public partial class esEcommerce : TalleRex.Core.Web.ServiceProxy , IesEcommerceContract {
	    /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress> GetEcSubscriptionBillingAddressAsync(int userId, int subscriptionId)
        {
            // Arguments are passed in userId then subscriptionId order. If element zero of the
            // result is not an EcSubscriptionBillingAddress, the cast throws InvalidCastException.
            return (TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress)(await InvokeTaskAsync("GetEcSubscriptionBillingAddress", userId, subscriptionId))[0];
        }

        /// <remarks/>
        public async Task CreateEcSubscriptionBillingAddressAsync(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
        {
            // The address is wrapped in a one-element array so it travels as a single argument.
            // Any returned array is discarded.
            await InvokeTaskAsync("CreateEcSubscriptionBillingAddress", new object[] { address });
        }

        /// <remarks/>
        public async Task UpdateEcSubscriptionBillingAddressAsync(TalleRex.EnterpriseServer.Base.Ecommerce.EcSubscriptionBillingAddress address)
        {
            await InvokeTaskAsync("UpdateEcSubscriptionBillingAddress", new object[] { address });
        }

        /// <remarks/>
        public async Task CreateEcInvoiceTermAsync(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
        {
            await InvokeTaskAsync("CreateEcInvoiceTerm", new object[] { term });
        }

        /// <remarks/>
        public async Task UpdateEcInvoiceTermAsync(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
        {
            await InvokeTaskAsync("UpdateEcInvoiceTerm", new object[] { term });
        }

        /// <remarks/>
        public async Task SetEcDefaultInvoiceTermAsync(int id)
        {
            // Only the id is sent and nothing comes back, so a caller wanting the current terms
            // must fetch them again afterwards.
            await InvokeTaskAsync("SetEcDefaultInvoiceTerm", new object[] { id });
        }

        /// <remarks/>
        public async Task DeleteEcInvoiceTermAsync(int id)
        {
            await InvokeTaskAsync("DeleteEcInvoiceTerm", new object[] { id });
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[]> GetEcInvoiceTermsAsync()
        {
            // An empty array is sent because the operation takes no arguments. Element zero is
            // cast to an InvoiceTerm array, not a single term.
            return (TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[])(await InvokeTaskAsync("GetEcInvoiceTerms", new object[0]))[0];
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> GetEcInvoiceTermAsync(int id)
        {
            return (TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm)(await InvokeTaskAsync("GetEcInvoiceTerm", id))[0];
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm> GetEcUserInvoiceTermAsync(int userId)
        {
            // Unlike GetEcInvoiceTermAsync, the id passed here is the userId, not a term id.
            return (TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm)(await InvokeTaskAsync("GetEcUserInvoiceTerm", userId))[0];
        }

        /// <remarks/>
        public async Task CreateEcProductAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Product product)
        {
            await InvokeTaskAsync("CreateEcProduct", new object[] { product });
        }

        /// <remarks/>
        public async Task UpdateEcProductAsync(TalleRex.EnterpriseServer.Base.Ecommerce.Product product)
        {
            await InvokeTaskAsync("UpdateEcProduct", new object[] { product });
        }

        /// <remarks/>
        public async Task DeleteEcProductAsync(int planId)
        {
            await InvokeTaskAsync("DeleteEcProduct", new object[] { planId });
        }

        /// <remarks/>
        public async Task<TalleRex.EnterpriseServer.Base.Ecommerce.Product> GetEcProductAsync(int planId)
        {
            // This uses the same pattern as GetEcInvoiceTermAsync: the id is sent alone, and
            // element zero of the result is cast to Product.
            return (TalleRex.EnterpriseServer.Base.Ecommerce.Product)(await InvokeTaskAsync("GetEcProduct", planId))[0];
        }
}
}
