/*
 * Code-behind for a single license row that hands its child controls to a containing page through
 * read-only properties and turns its drop-down change and delete-link click into public events the
 * page can subscribe to.
 */
using System;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.Helpers;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.Office365
{
    public partial class ChangeLicenseLine : System.Web.UI.UserControl
    {
        /// <summary>
        /// When true, a selection change in the drop-down raises no LicenseAdded event; it is a
        /// public field so the host can switch it.
        /// </summary>
        public bool DisableOnChangeEvent = false;
        public Label LicenseName
        {
            get { return lblLicenseName; }
        }

        public HiddenField LicenseOfferId
        {
            get { return HdLicenseOfferId; }
        }

        public System.Web.UI.Control ExternalLicenseLabel
        {
            get { return externalLicense; }
        }

        /// <summary>
        /// Unlike the other accessors this one also has a setter, which replaces the designer-bound
        /// drop-down field itself.
        /// </summary>
        public SkinControls.BootstrapDropDownList Licenses
        {
            get { return ddlLicenses; }
            set { ddlLicenses = value; }
        }

        public SkinControls.SimpleCheckBox RemoveCheckBox
        {
            get { return chbRemove; }
        }

        public System.Web.UI.Control DeleteNewLicense
        {
            get { return spanDeleteNewLicense; }
        }

        public event EventHandler LicenseAdded;
        public event EventHandler DeleteNewLicenseClick;         

        protected void Page_Init(object sender, EventArgs e)
        {
            
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            LicenseAdded += new EventHandler(License_OnAdded);
            DeleteNewLicenseClick += new EventHandler(NewLicenseDelete_OnClick);
        }

        void NewLicenseDelete_OnClick(object sender, EventArgs e)
        {
            
        }

        void License_OnAdded(object sender, EventArgs e)
        {
          
        }

        protected void ddlLicenses_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The null check skips raising when nothing is subscribed; the sender and arguments of
            // the control event are passed on unchanged.
            if (!DisableOnChangeEvent)
            {
                if (LicenseAdded != null)
                    LicenseAdded(sender, e);
            }
        }

        /// <summary>
        /// Raised on every click of the delete link, with no flag to suppress it as there is for
        /// the selection change.
        /// </summary>
        protected void lnkDeleteNewLicense_OnClick(object sender, EventArgs e)
        {
            if (DeleteNewLicenseClick != null)
                DeleteNewLicenseClick(sender, e);
        }
    }
}
