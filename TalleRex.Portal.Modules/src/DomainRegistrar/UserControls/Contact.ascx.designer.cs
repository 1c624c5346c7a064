namespace TalleRex.Portal.DomainRegistrar.UserControls
{
    public partial class Contact
    {
        protected global::System.Web.UI.WebControls.Label lblFirstName;
        protected global::System.Web.UI.WebControls.TextBox txtFirstName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valRequiredFirstName;
        protected global::System.Web.UI.WebControls.Label lblLastName;
        protected global::System.Web.UI.WebControls.TextBox txtLastName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator lastNameValidator;
        protected global::System.Web.UI.WebControls.Label lblMiddleName;
        protected global::System.Web.UI.WebControls.TextBox txtMiddleName;
        protected global::System.Web.UI.WebControls.Label lblOrganization;
        protected global::System.Web.UI.WebControls.TextBox txtOrganization;
        protected global::System.Web.UI.WebControls.Label lblJobTitle;
        protected global::System.Web.UI.WebControls.TextBox txtJobTitle;
        protected global::System.Web.UI.WebControls.Label lblEmail;
        protected global::TalleRex.Portal.UserControls.EmailControl txtEmail;
        protected global::TalleRex.Portal.ExchangeServer.UserControls.Locations.LocationAddress locationAddress;
    }
}
