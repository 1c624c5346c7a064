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
        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory GetEcProductCategory(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory, object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategory"), new { id }));
            return response.EnsureSuccessWithData();
        }

        public TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[] GetEcProductCategories(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcProductCategories"), new { userId }));
            return response.EnsureSuccessWithData();
        }

        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[] GetEcInvoiceTerms()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerms"), new { }));
            return response.EnsureSuccessWithData();
        }

        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcUserInvoiceTerm"), new { userId }));
            return response.EnsureSuccessWithData();
        }

        public void DeleteEcProductCategory(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteEcProductCategory"), new { id }));
            response.EnsureSuccess();
        }

        public TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm GetEcInvoiceTerm(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm, object>(EnviromentHelper.GetUri("esEcommerce/GetEcInvoiceTerm"), new { id }));
            return response.EnsureSuccessWithData();
        }

        public void CreateEcInvoiceTerm(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/CreateEcInvoiceTerm"), new { term }));
            response.EnsureSuccess();
        }

        public void UpdateEcInvoiceTerm(TalleRex.EnterpriseServer.Base.Ecommerce.InvoiceTerm term)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateEcInvoiceTerm"), new { term }));
            response.EnsureSuccess();
        }

        public void SetEcDefaultInvoiceTerm(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/SetEcDefaultInvoiceTerm"), new { id }));
            response.EnsureSuccess();
        }

        public void DeleteEcInvoiceTerm(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/DeleteEcInvoiceTerm"), new { id }));
            response.EnsureSuccess();
        }
    }
}
