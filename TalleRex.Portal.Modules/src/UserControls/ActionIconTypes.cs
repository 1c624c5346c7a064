/*
 * Action icon kinds numbered 1 to 3, with no member at the default 0.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Serialization;

namespace TalleRex.Portal.UserControls
{
    public enum ActionIconTypes
	{
		Add = 1,
		Edit = 2,
		List = 3
	}
}
