namespace TalleRex.Portal.SkinControls
{
	public partial class CynedexCKEditor
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl PanelHeader;
		protected global::System.Web.UI.WebControls.TextBox txtNotes;
	}
}
