using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The product category the portal's category editor saves is the fuller Base.Ecommerce copy (with its user,
    /// image and description): posted as the body of the same routes as the older copy.
    /// </summary>
    public partial class esEcommerce : ServiceProxy
    {
        public void CreateEcProductCategory(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/CreateEcProductCategory"), category, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }

        public void UpdateEcProductCategory(TalleRex.EnterpriseServer.Base.Ecommerce.ProductCategory category)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esEcommerce/UpdateEcProductCategory"), category, needAuthentication: true));
            if (!response.IsSuccess)
                throw response.GetException();
        }
    }
}
