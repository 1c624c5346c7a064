/*
 * Page_Load stores an EoRetentionPolicyUrlHelper, and RedirectUrl returns that helper's listing
 * URL as the save-and-exit target.
 */
using System;
using TalleRex.Portal.Code.Helpers.Urls;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    public class EoRetentionPolicyModuleBase : ExchangeOnlineModuleBase
    {
        protected EoRetentionPolicyUrlHelper _urlHelper;

        protected virtual new void Page_Load(object sender, EventArgs e)
        {
            _urlHelper = new EoRetentionPolicyUrlHelper(this);
        }
        protected override bool Save()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Depends on Page_Load having set _urlHelper.
        /// </summary>
        public override string RedirectUrl { get { return _urlHelper.GetListingUrl(); } }
    }
}
