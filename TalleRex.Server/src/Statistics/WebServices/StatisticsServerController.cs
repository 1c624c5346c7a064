using TalleRex.Core.Web;
using TalleRex.Providers.Statistics;
using TalleRex.Providers.Statistics.WebServices;
using System.CodeDom.Compiler;
using System.Web.Http;
using System.ComponentModel;
using System.Diagnostics;
using System.Data.SqlClient;
using TalleRex.Server;

namespace TalleRex.Providers.Statistics.WebServices
{
    /// <summary>
    /// WebApi service wrapper for class <see cref="StatisticsServer"/>        
    /// </summary>
    [RoutePrefix("StatisticsServer")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    [ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    public class StatisticsServerController : ApiController
    {
        private readonly StatisticsServer _service = new StatisticsServer();
        
        /// <summary>
        /// GetServers
        /// </summary>
        [Route("GetServers")]
        [HttpGet]
        public StatsServer[] GetServers()
        {
            return _service.GetServers();            
        }
        
        
        /// <summary>
        /// GetSiteId
        /// </summary>
        [Route("GetSiteId/{siteName}")]
        [HttpGet]
        public string GetSiteId(string siteName)
        {
            return _service.GetSiteId(siteName);            
        }
        
        
        /// <summary>
        /// GetSites
        /// </summary>
        [Route("GetSites")]
        [HttpGet]
        public string[] GetSites()
        {
            return _service.GetSites();            
        }
        
        
        /// <summary>
        /// GetSite
        /// </summary>
        [HttpGet]
        [Route("GetSite/{siteId}")]
        public StatsSite GetSite(string siteId)
        {
            return _service.GetSite(siteId);            
        }
        
        
        /// <summary>
        /// AddSite
        /// </summary>
        [Route("AddSite")]
        [HttpPost]
        public string AddSite([FromBody] StatsSite site)
        {
            return _service.AddSite(site);            
        }
        
        
        /// <summary>
        /// UpdateSite
        /// </summary>
        [Route("UpdateSite")]
        [HttpPost]
        public void UpdateSite([FromBody] StatsSite site)
        {
            _service.UpdateSite(site);            
        }
        
        
        /// <summary>
        /// DeleteSite
        /// </summary>
        [HttpDelete]
        [Route("DeleteSite/{siteId}")]
        public void DeleteSite(string siteId)
        {
            _service.DeleteSite(siteId);            
        }
        
    }
}
