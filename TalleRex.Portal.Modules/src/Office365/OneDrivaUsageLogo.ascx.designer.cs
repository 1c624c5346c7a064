namespace TalleRex.Portal.Office365
{
    public partial class OneDrivaUsageLogo
    {
        protected global::System.Web.UI.WebControls.Image imageLoading;

        protected global::System.Web.UI.HtmlControls.HtmlImage imageBlank;

        protected global::System.Web.UI.HtmlControls.HtmlImage imageOneDrive;

        protected global::System.Web.UI.HtmlControls.HtmlImage imageOneDriveWarning;

        protected global::System.Web.UI.HtmlControls.HtmlImage imageOneDriveError;
    }
}
