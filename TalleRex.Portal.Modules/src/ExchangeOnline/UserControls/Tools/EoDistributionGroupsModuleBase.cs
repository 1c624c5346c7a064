/*
 * RedirectUrl builds a fresh EoDistributionGroupsUrlHelper on each read, so no Page_Load step is
 * needed before the distribution group listing URL is returned.
 */
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    public abstract class EoDistributionGroupsModuleBase : ExchangeOnlineModuleBase
    {
        public override string RedirectUrl
        {
            get
            {
                var urlHelper = new EoDistributionGroupsUrlHelper(this);
                return urlHelper.GetListingUrl();
            }
        }
    }
}
