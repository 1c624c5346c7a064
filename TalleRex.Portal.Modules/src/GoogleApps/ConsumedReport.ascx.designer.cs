namespace TalleRex.Portal.GoogleApps
{
    public partial class ConsumedReport
    {
        protected global::System.Web.UI.WebControls.Localize locTitle;
        protected global::System.Web.UI.WebControls.Literal litOrganizationName;
        protected global::System.Web.UI.WebControls.Localize locPeriod;
        protected global::System.Web.UI.WebControls.Literal litMonth;
    }
}
