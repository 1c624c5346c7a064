using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;

using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.AutoDiscovery.WebServices
{
	/// <summary>
	/// Web service class for "AutoDiscovery".
	/// </summary>
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586"), 
    System.Diagnostics.DebuggerStepThroughAttribute(),
    System.ComponentModel.DesignerCategoryAttribute(""),
    System.ComponentModel.ToolboxItem(false), 
    System.Web.Http.RoutePrefix("AutoDiscovery")]
    public class AutoDiscoveryController : ApiController
    {
		AutoDiscovery _service = new AutoDiscovery();

		[Route("IsInstalled/{providerName}")]
		[System.Web.Http.HttpGet()]
		public BoolResult IsInstalled(string providerName)
		{
			return _service.IsInstalled(providerName);
		}

		[System.Web.Http.HttpGet()]
		[Route("GetServerVersion")]
		public string GetServerVersion()
		{
			return _service.GetServerVersion();
		}

		[Route("GetServerInfo")]
		[System.Web.Http.HttpGet()]
		public ServerConnectionInfoInstance GetServerInfo()
		{
			return _service.GetServerInfo();
		}

		[System.Web.Http.HttpGet()]
		[Route("GetServerSID")]
		public string GetServerSID()
		{
			return _service.GetServerSID();
		}

		[System.Web.Http.HttpGet()]
		[Route("GetServerGuid")]
		public Guid? GetServerGuid()
		{
			return _service.GetServerGuid();
		}

		[System.Web.Http.HttpGet()]
		[Route("IsAzure")]
		public bool IsAzure()
		{
			return _service.IsAzure();
		}

    }
}
