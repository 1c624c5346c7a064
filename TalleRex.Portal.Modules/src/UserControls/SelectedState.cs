/*
 * Selection filter states numbered 0 to 2 by position, so All is the default.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.UserControls
{
	public enum SelectedState
	{
		All,
		Selected,
		Unselected
	}
}
