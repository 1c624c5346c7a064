using System;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The upgrade-offer list of the Office 365 offer settings form (O365SettingsOffers): a check
    /// box per Office 365 offer (esMicrosoftOnlineServices/GetO365Offers); Select checks the given offer ids,
    /// GetSelectedOffers gives the checked ones.
    /// </summary>
    public class SettingsList : TalleRexControlBase
    {
        private readonly CheckBoxList chkOffers = new CheckBoxList { ID = "chkOffers" };

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(chkOffers);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack)
                BindOffers();
        }

        private void BindOffers()
        {
            if (chkOffers.Items.Count > 0)
                return;
            var offers = ES.Services.MicrosoftOnline.GetO365Offers() ?? new TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365Offer[0];
            foreach (var offer in offers.OrderBy(o => o.DisplayName))
                chkOffers.Items.Add(new ListItem(offer.DisplayName, offer.OfferId));
        }

        public void Select(string[] offerIds)
        {
            BindOffers();
            foreach (ListItem item in chkOffers.Items)
                item.Selected = offerIds != null && offerIds.Contains(item.Value, StringComparer.InvariantCultureIgnoreCase);
        }

        public string[] GetSelectedOffers()
        {
            return chkOffers.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToArray();
        }
    }
}
