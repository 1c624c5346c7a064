/*
 * Two string lookups by resource key, one for the implementation's own strings and one for shared
 * ones.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using System.Web.UI.HtmlControls;
using System.Web;

namespace TalleRex.Portal.ReportingServices
{
    public interface IResourceStorage
    {
        string GetString(string resourceKey);
        string GetSharedString(string resourceKey);
    }
}
