/*
 * Shared folder permission actions; SetPermissions is 1 while its read-only and read-write forms
 * are 11 and 12, so numbers are not consecutive.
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
	public enum SharedFolderTypes
    {
        None = 0,
        SetPermissions = 1,
        SetPermissionsReadOnly = 11,
        SetPermissionsReadWrite = 12
    }
}
