/*
 * Flags of IP versions to validate; V4AndV6 sets both bits, value 3, and 0 names no mode.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TalleRex.EnterpriseServer;
namespace TalleRex.Portal.UserControls
{
    [Flags]
    public enum IPValidationMode
    {
        V4 = 1,
        V6 = 2,
        V4AndV6 = V4 | V6
    }
}
