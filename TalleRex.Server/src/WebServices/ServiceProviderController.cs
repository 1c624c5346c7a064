using System;
using System.ComponentModel;
using System.Web;
using System.Web.Http;
using TalleRex.Providers;
using TalleRex.Core;
using TalleRex.Core.Web;

namespace TalleRex.Providers.WebServices
{
	[ToolboxItem(false)]
    [RoutePrefix("ServiceProvider")]
    [SecurityPolicy("ServerPolicy")]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThrough]
    [DesignerCategory("")]
	public class ServiceProviderController : ApiController
	{
		private ServiceProvider _service = new ServiceProvider();

        [Route("Install"), HttpGet]
        public string[] Install()
        {
             return _service.Install();
		}

        [Route("GetProviderDefaultSettings"), HttpGet]
        public SettingPair[] GetProviderDefaultSettings()
        {
             return _service.GetProviderDefaultSettings();
		}

        [Route("Uninstall"), HttpGet]
        public void Uninstall()
        {
			_service.Uninstall();
		}

        [Route("IsInstalled"), HttpGet]
        public bool IsInstalled()
        {
			return _service.IsInstalled();
		}

        [FromBody]
        public class ChangeServiceItemsStateArgs
        {
            public SoapServiceProviderItem[] items { get; set; }
            public bool enabled;
        }

        [Route("ChangeServiceItemsState"), HttpPost]
         public void ChangeServiceItemsState([FromBody] ChangeServiceItemsStateArgs body)
        {
            _service.ChangeServiceItemsState(body.items, body.enabled);
		}

       
        [Route("DeleteServiceItems"), HttpPost]
        public void DeleteServiceItems([FromBody] SoapServiceProviderItem[] items)
        {
			_service.DeleteServiceItems(items);
		}

        [Route("GetServiceItemsDiskSpace"), HttpPost]
        public ServiceProviderItemDiskSpace[] GetServiceItemsDiskSpace([FromBody] SoapServiceProviderItem[] items)
        {
             return _service.GetServiceItemsDiskSpace(items);
		}

        [FromBody]
        public  class GetServiceItemsBandwidthArgs
        {
            public SoapServiceProviderItem[] items { get; set; }
            public DateTime since;
        }

        
        [Route("GetServiceItemsBandwidth"), HttpPost]
        public ServiceProviderItemBandwidth[] GetServiceItemsBandwidth([FromBody] GetServiceItemsBandwidthArgs body)
        {
             return _service.GetServiceItemsBandwidth(body.items, body.since);
		}
      
        [Route("AllInstalled"), HttpGet]
        public InstalledProvider[] AllInstalled()
        {
			return _service.AllInstalled();
		}

        [Route("CurrentVersion"), HttpGet]
        public TalleRexVersion CurrentVersion()
        {
			return _service.CurrentVersion();
		}

        [Route("LatestVersion/{servers?}"), HttpGet]
        public TalleRexVersion LatestVersion(ServerTypes servers = ServerTypes.All)
        {
            return _service.LatestVersion(servers);
        }

        [Route("UpgradeServer/{servers?}"), HttpGet]
        public void UpgradeServer(ServerTypes servers = ServerTypes.All)
        {
            _service.UpgradeServer(servers);
        }
        

        [Route("GetInstallationLog"), HttpGet]
        public string GetInstallationLog()
        {
			return _service.GetInstallationLog();
		}
	}
}
