/*
 * Actions on users, with None at the default 0 and DeleteUser numbered explicitly as 1.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.Portal.VPS2016.UserControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.UserControls
{
    public enum RDSUserActionTypes
    {
        None,
        DeleteUser = 1
    }
}
