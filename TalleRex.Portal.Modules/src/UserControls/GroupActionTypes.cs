/*
 * Group actions: None at 0 by position, then syncing, unsyncing and Location numbered 1 to 3.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.UserControls
{
    public enum GroupActionTypes
	{
        None,
        SyncGroup = 1,
        UnsyncGroup = 2,
        Location = 3
    }
}
