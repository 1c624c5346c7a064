namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineTextBoxList
    {
        protected global::System.Web.UI.WebControls.Repeater Rep;
    }
}
