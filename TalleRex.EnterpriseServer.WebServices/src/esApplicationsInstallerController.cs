/*
 * Exposes application-installer operations under esApplicationsInstaller, forwarding each call to
 * one esApplicationsInstaller object and returning its result. InstallApplication takes a whole
 * InstallationInfo from the body, and the other actions take package and application ids from URL
 * segments. Access needs are declared per action with MethodAccess on the
 * SpaceApplicationsInstaller area, Read or Write.
 */
namespace TalleRex.EnterpriseServer.WebServices {
	using System.Web.Services;
	using TalleRex.Providers;
	using TalleRex.Common;
	using System.Collections.Generic;
	using System.Web;
	using System.ComponentModel;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    using System.Web.Http;
	using TalleRex.EnterpriseServer;
	using TalleRex.Providers.WebAppGallery;
	
	[ToolboxItem(false)]
	[DesignerCategory("")]
	[System.Diagnostics.DebuggerStepThrough()]
	[SecurityPolicy("ServerPolicy")]
    [RoutePrefix("esApplicationsInstaller")]
    [global::System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
	public class esApplicationsInstallerController : ApiController {
		/// <summary>
		/// Created along with each per-request controller instance.
		/// </summary>
		private esApplicationsInstaller _service = new esApplicationsInstaller();

        [MethodAccess("SpaceApplicationsInstaller", RoleAccessType.Write)]
        [Route("InstallApplication")]
        [HttpPost]
		public  int InstallApplication([FromBody]TalleRex.EnterpriseServer.InstallationInfo inst) {
			return _service.InstallApplication(inst);
		}

        /// <summary>
        /// This action and GetCategories carry no MethodAccess attribute, unlike the others here.
        /// categoryId is bound as a single path segment, so a value containing a slash will not
        /// match this route.
        /// </summary>
        [Route("GetApplications/{packageId}/{categoryId}")]
        [HttpGet]
		public  List<TalleRex.EnterpriseServer.ApplicationInfo> GetApplications(int packageId, string categoryId) {
			return _service.GetApplications(packageId,categoryId);
		}

        [Route("GetCategories")]
        [HttpGet]
		public  List<TalleRex.EnterpriseServer.ApplicationCategory> GetCategories() {
			return _service.GetCategories();
		}

        [MethodAccess("SpaceApplicationsInstaller", RoleAccessType.Read)]
        [Route("GetApplication/{packageId}/{applicationId}")]
        [HttpGet]
		public  TalleRex.EnterpriseServer.ApplicationInfo GetApplication(int packageId, string applicationId) {
			return _service.GetApplication(packageId,applicationId);
		}

        /// <summary>
        /// A Write-level action reached by GET, with packageId and webAppId taken from the path;
        /// the returned GalleryWebAppStatus comes straight from the service.
        /// </summary>
        [MethodAccess("SpaceApplicationsInstaller", RoleAccessType.Write)]
        [Route("RequestGalleryWebAppInstall/{packageId}/{webAppId}")]
        [HttpGet]
		public  GalleryWebAppStatus RequestGalleryWebAppInstall(int packageId, string webAppId) {
			return _service.RequestGalleryWebAppInstall(packageId,webAppId);
		}
	}
}
