/*
 * Tells whether a portal module control shows its view mode or its edit mode.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace TalleRex.WebPortal
{
	public enum ModuleControlType
	{
		View,
		Edit
	}
}
