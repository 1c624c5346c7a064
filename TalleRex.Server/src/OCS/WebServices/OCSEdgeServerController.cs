using System.Web.Http;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using TalleRex.Core.Web;
using TalleRex.Core;

namespace TalleRex.Providers.OCS.WebServices
{
  [ToolboxItem( false )]
  [RoutePrefix( "OCSEdgeServer" )]
  [DesignerCategory( "" )]
  [GeneratedCode( "TalleRex", "2.0.0.2586" )]
  [SecurityPolicy( "ServerPolicy" )]
  [DebuggerStepThrough]
  public class OCSEdgeServerController : ApiController
  {

    #region Private fields

    private OCSEdgeServer _service = new OCSEdgeServer();

    #endregion

    #region Methods

    [Route( "AddDomain/{domainName}" )]
    [HttpPost]
    public void AddDomain( string domainName )
    {
      _service.AddDomain( domainName );
    }

    [Route( "DeleteDomain/{domainName}" )]
    [HttpDelete]
    public void DeleteDomain( string domainName )
    {
      _service.DeleteDomain( domainName );
    }

    #endregion

  }
}
