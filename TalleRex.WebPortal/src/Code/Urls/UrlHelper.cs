/*
 * Abstract base that stores the portal control so that subclasses can build URLs and read its
 * request.
 */
using System.Web;

namespace TalleRex.WebPortal.Code.Urls
{
    public abstract class UrlHelper
    {
        protected readonly PortalControlBase _controlBase;

        protected UrlHelper(PortalControlBase controlBase)
        {
            _controlBase = controlBase;
        }
    }
}
