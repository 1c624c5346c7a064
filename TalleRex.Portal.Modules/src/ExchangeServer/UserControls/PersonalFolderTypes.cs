/*
 * Personal folder actions with None at 0 and the others at 11 and 12, so values are not
 * consecutive.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public enum PersonalFolderTypes
    {
        None = 0,
        SetDriveMap = 11,
        MakeShared = 12
    }
}
