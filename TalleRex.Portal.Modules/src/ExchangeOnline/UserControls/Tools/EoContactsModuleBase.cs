/*
 * Points save-and-exit at the contacts listing. Page_Load builds an EoContactsUrlHelper, and
 * RedirectUrl asks it for the listing URL.
 */
using System;
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    public class EoContactsModuleBase :ExchangeOnlineModuleBase
    {
        protected EoContactsUrlHelper _urlHelper;

        protected virtual new void Page_Load(object sender, EventArgs e)
        {
            _urlHelper = new EoContactsUrlHelper(this);
        }
        protected override bool Save()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the helper that Page_Load set, so it needs that step first.
        /// </summary>
        public override string RedirectUrl { get { return _urlHelper.GetListingUrl(); } }
    }
}
