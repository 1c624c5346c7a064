namespace TalleRex.Portal
{
    public partial class Recaptcha
    {
        protected global::System.Web.UI.WebControls.Panel panRecaptcha;
        protected global::TalleRex.Portal.UserControls.SimpleMessageBox MessageBox;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRecaptcha;
    }
}
