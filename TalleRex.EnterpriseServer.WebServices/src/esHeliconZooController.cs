using System.Web;
using System.Web.Http;
using System.ComponentModel;
using TalleRex.Providers.FTP;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HeliconZoo;
using TalleRex.Core.Web;


namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Summary description for esHeliconZoo
	/// </summary>
	[RoutePrefix("esHeliconZoo")]
	[ToolboxItem(false)]
	[SecurityPolicy("ServerPolicy")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("")]
	public class esHeliconZooController : ApiController
	{
        private esHeliconZoo _service = new esHeliconZoo();

        [Route("GetEngines/{serviceId}")]
        [HttpGet]
        public TalleRex.Providers.HeliconZoo.HeliconZooEngine[] GetEngines(int serviceId)
        {
            return this._service.GetEngines(
                serviceId
            );
        }

        [Route("SetEngines/{serviceId}")]
        [HttpPatch]
        public void SetEngines(int serviceId, [FromBody] TalleRex.Providers.HeliconZoo.HeliconZooEngine[] userEngines)
        {
            this._service.SetEngines(
                serviceId,
                userEngines
            );
        }

        [Route("IsEnginesEnabled/{serviceId}")]
        [HttpGet]
        public bool IsEnginesEnabled(int serviceId)
        {
            return this._service.IsEnginesEnabled(
                serviceId
            );
        }

        [Route("SwithEnginesEnabled/{serviceId}/{enabled}")]
        [HttpGet]
        public void SwithEnginesEnabled(int serviceId, bool enabled)
        {
            this._service.SwithEnginesEnabled(
                serviceId,
                enabled
            );
        }

        [Route("GetAllowedHeliconZooQuotasForPackage/{packageId}")]
        [HttpGet]
        public ShortHeliconZooEngine[] GetAllowedHeliconZooQuotasForPackage(int packageId)
        {
            return this._service.GetAllowedHeliconZooQuotasForPackage(
                packageId
            );
        }

        [Route("GetEnabledEnginesForSite/{siteId}/{packageId}")]
        [HttpGet]
        public string[] GetEnabledEnginesForSite(string siteId, int packageId)
        {
            return this._service.GetEnabledEnginesForSite(
                siteId,
                packageId
            );
        }

        [Route("SetEnabledEnginesForSite/{siteId}/{packageId}")]
        [HttpPatch]
        public void SetEnabledEnginesForSite(string siteId, int packageId, [FromBody] string[] engines)
        {
            this._service.SetEnabledEnginesForSite(
                siteId,
                packageId,
                engines
            );
        }

        [Route("IsWebCosoleEnabled/{serviceId}")]
        [HttpGet]
        public bool IsWebCosoleEnabled(int serviceId)
        {
            return this._service.IsWebCosoleEnabled(
                serviceId
            );
        }

        [Route("SetWebCosoleEnabled/{serviceId}/{enabled}")]
        [HttpPatch]
        public void SetWebCosoleEnabled(int serviceId, bool enabled)
        {
            this._service.SetWebCosoleEnabled(
                serviceId,
                enabled
            );
        }
	}

}
