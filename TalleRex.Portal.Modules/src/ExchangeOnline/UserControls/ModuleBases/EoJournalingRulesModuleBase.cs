/*
 * Page_Load creates an EoJournalingRuleUrlHelper for this control, and RedirectUrl returns its
 * listing URL as the save-and-exit target.
 */
using System;
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;

namespace TalleRex.Portal.ExchangeOnline.UserControls.ModuleBases
{
    public class EoJournalingRulesModuleBase : ExchangeOnlineModuleBase
    {
        protected EoJournalingRuleUrlHelper _urlHelper;

        protected virtual new void Page_Load(object sender, EventArgs e)
        {
            _urlHelper = new EoJournalingRuleUrlHelper(this);
        }
        protected override bool Save()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads _urlHelper, so it relies on Page_Load having run first.
        /// </summary>
        public override string RedirectUrl { get { return _urlHelper.GetListingUrl(); } }
    }
}
