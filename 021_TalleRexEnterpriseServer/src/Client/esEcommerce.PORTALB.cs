using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esEcommerce calls of the portal's billing screens (product categories, invoice terms): each posts its
    /// arguments, by name, to the enterprise server's action of that name.
    /// </summary>
    public partial class esEcommerce
    {
        public ProductCategory GetEcProductCategory(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ProductCategory, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategory"), new { id }));
            return response.EnsureSuccessWithData();
        }

        public ProductCategory[] GetEcProductCategories(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ProductCategory[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategories"), new { userId }));
            return response.EnsureSuccessWithData();
        }

        public InvoiceTerm[] GetEcInvoiceTerms()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<InvoiceTerm[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerms"), new { }));
            return response.EnsureSuccessWithData();
        }

        public InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcUserInvoiceTerm"), new { userId }));
            return response.EnsureSuccessWithData();
        }
    }
}
