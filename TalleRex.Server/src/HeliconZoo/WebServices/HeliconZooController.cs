using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Http;

using System.CodeDom.Compiler;

using TalleRex.Core.Web;
using TalleRex.Providers.HeliconZoo;

namespace TalleRex.Providers.HeliconZoo.WebServices
{
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("HeliconZoo")]
	[ToolboxItem(false)]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[DebuggerStepThrough]
	[DesignerCategory("")]
	public class HeliconZooController : ApiController
	{
		private HeliconZoo _service = new HeliconZoo();

		[HttpGet]
		[Route("GetEngines")]
		public HeliconZooEngine[] GetEngines()
		{
			return _service.GetEngines();
		}

		[HttpPost]
		[Route("SetEngines")]
		public void SetEngines([FromBody]HeliconZooEngine[] userEngines)
		{
			_service.SetEngines(userEngines);
		}
		
		[HttpGet]
		[Route("IsEnginesEnabled")]
		public Boolean IsEnginesEnabled()
		{
			return _service.IsEnginesEnabled();
		}
		
		[HttpGet]
		[Route("SwithEnginesEnabled/{enabled}")]
		public void SwithEnginesEnabled(Boolean enabled)
		{
			_service.SwithEnginesEnabled(enabled);
		}
		
		[HttpGet]
		[Route("GetEnabledEnginesForSite/{siteId}")]
		public String[] GetEnabledEnginesForSite(String siteId)
		{
			return _service.GetEnabledEnginesForSite(siteId);
		}

		[FromBody]
		public class SetEnabledEnginesForSiteArgs
		{
			public String siteId { get; set; }
			public String[] engineNames { get; set; }
		}

		[HttpPost]
		[Route("SetEnabledEnginesForSite")]
		public void SetEnabledEnginesForSite([FromBody]SetEnabledEnginesForSiteArgs body)
		{
			_service.SetEnabledEnginesForSite(body.siteId, body.engineNames);
		}
		
		[HttpGet]
		[Route("IsWebCosoleEnabled")]
		public Boolean IsWebCosoleEnabled()
		{
			return _service.IsWebCosoleEnabled();
		}
		
		[HttpPatch]
		[Route("SetWebCosoleEnabled/{enabled}")]
		public void SetWebCosoleEnabled(Boolean enabled)
		{
			_service.SetWebCosoleEnabled(enabled);
		}
	}
}
