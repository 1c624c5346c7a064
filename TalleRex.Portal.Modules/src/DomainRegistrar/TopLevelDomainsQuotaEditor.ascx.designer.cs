namespace TalleRex.Portal.DomainRegistrar
{
	public partial class TopLevelDomainsQuotaEditor
	{
		protected global::System.Web.UI.WebControls.CheckBoxList cxlDomains;
	}
}
