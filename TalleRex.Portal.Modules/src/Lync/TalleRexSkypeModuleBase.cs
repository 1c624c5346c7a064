/*
 * Sets the page title, breadcrumb key and title icon to Skype or Lync wording and images,
 * depending on whether the current package is Skype. Derived pages get this by inheriting the
 * class. The work runs during Init on the first request only, and each control is searched for
 * anywhere on the page and skipped when absent.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.Lync
{
    public class TalleRexSkypeModuleBase : TalleRexModuleBase
    {
        /// <summary>
        /// Subscribing in the constructor makes the handler run during Init of every derived
        /// control, without each one wiring it up.
        /// </summary>
        public TalleRexSkypeModuleBase()
        {
            Init += new EventHandler(TalleRexSkypeModuleBase_Init);
        }

        public void TalleRexSkypeModuleBase_Init(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                bool Skype = SkypeHelper.isSkype(PanelSecurity.PackageId);

                IUserSpaceBreadcrumb breadcrumb = Utils.FindControlRecursive(Page, "breadcrumb") as IUserSpaceBreadcrumb;
                Localize locTitle = Utils.FindControlRecursive(Page, "locTitle") as Localize;

                string pageNameKey = (Skype) ? "Text.SkypePageName" : "Text.LyncPageName";

                if (breadcrumb != null) breadcrumb.PAGE_NANE_KEY = pageNameKey;
                if (locTitle != null) locTitle.Text = GetLocalizedString(pageNameKey);

                Image imgTitle = Utils.FindControlRecursive(Page, "imgTitle") as Image;
                if (imgTitle != null) imgTitle.ImageUrl = PortalUtils.GetThemedIcon((Skype) ? "images/skype48.png" : "images/lync48.png");
            }
        }

    }
}
