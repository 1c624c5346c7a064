/*
 * Security subclass for Web API that adds nothing beyond the base constructor.
 */
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace TalleRex.Core.Web
{
    public class WebApiSecurity : Security
    {
      public WebApiSecurity()
            : base()
        {
        }
    }
}
