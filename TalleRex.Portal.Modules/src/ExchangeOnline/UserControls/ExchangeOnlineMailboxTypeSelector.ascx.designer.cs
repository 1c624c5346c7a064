namespace TalleRex.Portal.ExchangeOnline.UserControls
{

    public partial class ExchangeOnlineMailboxTypeSelector
    {

        protected global::System.Web.UI.WebControls.RadioButtonList rbMailboxType;
    }
}
