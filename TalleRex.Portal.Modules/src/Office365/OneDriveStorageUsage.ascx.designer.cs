namespace TalleRex.Portal.Office365
{
    public partial class OneDriveStorageUsage
    {
        protected global::System.Web.UI.WebControls.Image Image1;

        protected global::System.Web.UI.WebControls.Localize locTitle;

        protected global::TalleRex.Portal.UserControls.SimpleMessageBox messageBox;

        protected CollapsiblePanel secOneDrivesReport;

        protected global::System.Web.UI.WebControls.Panel OneDrivesReport;

        protected global::System.Web.UI.WebControls.GridView gvOneDrives;

        protected global::System.Web.UI.WebControls.Localize locOneDrives;

        protected global::System.Web.UI.WebControls.Label lblTotalOneDrives;

        protected global::System.Web.UI.WebControls.Localize locTotalOneDrivesSize;

        protected global::System.Web.UI.WebControls.Label lblTotalOneDrivesSize;

        protected global::System.Web.UI.WebControls.Localize locAverageOneDriveSize;

        protected global::System.Web.UI.WebControls.Label lblAverageOneDriveSize;

        protected global::System.Web.UI.WebControls.Localize locTotalItemsNumber;

        protected global::System.Web.UI.WebControls.Label lblTotalItemsNumber;
    }
}
