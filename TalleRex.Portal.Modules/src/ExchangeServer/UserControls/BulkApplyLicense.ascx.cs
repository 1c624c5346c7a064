/*
 * Shows a pop-up for choosing an Office 365 license for a group of users. SetOffers stores the
 * given licenses and fills the dropdown with the organization's offers that still have quota and
 * are not among them. SetSelectedUsers keeps the user ids in an instance field. The Assign button
 * hides the panel in the browser and shows a progress dialog; on postback it only opens the
 * results pop-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class BulkApplyLicense : UserControl
    {
        /// <summary>
        /// These are instance fields, so they hold values only during the request in which the
        /// setters run.
        /// </summary>
        private List<int> userIds = null;
        private List<O365UserLicense> offers = null;

        public string PopupControlId
        {
            get { return SelectLicensePanel.ID; }
        }

        public void SetOffers(List<O365UserLicense> offers)
        {
            this.offers = offers;
            InitDdlLicenses(offers);
        }

        public void SetSelectedUsers(List<int> userIds)
        {
            this.userIds = userIds;
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            WriteScriptBlock();
        }

        private void InitDdlLicenses(IEnumerable<O365UserLicense> usedLicenses)
        {
            // Offer values drop the "Mos.O." prefix and texts drop ", seats"; for example, a quota
            // name "Mos.O.Plan" becomes the value "Plan".
            var avlLicenses = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID).O365Offers
                .Where(x => !x.QuotaExhausted).Select(z => new { Value = z.QuotaName.Replace("Mos.O.", ""), Text = z.QuotaDescription.Replace(", seats", "") })
                .ToList();

            // An offer is left out when any given license's lower-cased OfferId equals its
            // stripped value.
            avlLicenses = avlLicenses.Where(x => usedLicenses.All(z => z.OfferId.ToLowerInvariant() != x.Value)).ToList();

            // A placeholder entry with an empty value goes on top.
            avlLicenses.Insert(0, new { Value = "", Text = "Select from List" });

            ddNewLicense.DataSource = avlLicenses;
            ddNewLicense.DataValueField = "Value";
            ddNewLicense.DataTextField = "Text";
            ddNewLicense.DataBind();

            btnAssign.Enabled = ddNewLicense.Items.Count > 0;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The handler returns the result of ShowProgressDialog, so whether the postback
            // proceeds depends on it. The panel's ClientID is read here, at render time.
            btnAssign.Attributes["onclick"] =
                String.Format("HidePopup({0});return ShowProgressDialog('Assigning license...');", SelectLicensePanel.ClientID);
            base.OnPreRender(e);
        }
        
        private void WriteScriptBlock()
        {
            // Registered once per page under this key. It defines HidePopup, which hides the
            // element passed to it.
            String key = "BulkAssignLicenseScript";
            if (!Page.ClientScript.IsClientScriptBlockRegistered(key))
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("<script language='javascript' type='text/javascript'>");
                sb.AppendLine("function HidePopup(control){");
                sb.AppendLine("control.style.display = 'none'");
                sb.AppendLine("}");
                sb.AppendLine("</script>");

                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key, sb.ToString());
            }
        }

        protected void btnAssign_Click(object sender, EventArgs e)
        {
            AssignResultsModal.Show();
        }
    }
}
