/*
 * Exposes the application installer operations as ASMX and WCF endpoints. Each method forwards
 * directly to WebApplicationsInstaller or WebAppGalleryController. ServerPolicy makes
 * Authentication.OnIsPublic treat the service as non-public. The MethodAccess attributes are what
 * PeerRolesSecurityModule reads to restrict peers.
 */
using System.Web.Services;

using Microsoft.Web.Services3;
using TalleRex.EnterpriseServer;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Web.Services3.Messaging;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Http;
using TalleRex.Providers.WebAppGallery;

namespace TalleRex.EnterpriseServer.WebServices
{
	[Policy("ServerPolicy")]
	[System.Web.Services.WebServiceAttribute(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	[System.Web.Services.WebServiceBindingAttribute(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
	[ToolboxItem(false)]
    public class esApplicationsInstaller : System.Web.Services.WebService
    {
		#region Applictions Installer

		/// <summary>
		/// Peers need ManageWrite on SpaceApplicationsInstaller. The InstallationInfo arrives in
		/// the request body, and the int result comes straight from the installer.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebInvoke(Method = "POST")]
		[HttpPost]
		[MethodAccess("SpaceApplicationsInstaller", RoleAccessType.ManageWrite)]
		public int InstallApplication([FromBody] InstallationInfo inst)
		{
			return WebApplicationsInstaller.InstallApplication(inst);
		}

		/// <summary>
		/// Get applications list
		/// </summary>
		/// <param name="packageId">Package Id</param>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<ApplicationInfo> GetApplications(int packageId, string categoryId)
		{
			// This method has no MethodAccess attribute, so the peer-role check lets every peer
			// through; GetCategories is the same.
			return WebApplicationsInstaller.GetApplications(packageId, categoryId);
		}

		/// <summary>
		/// Get application categories list
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		public List<ApplicationCategory> GetCategories()
		{
			return WebApplicationsInstaller.GetCategories();
		}

		/// <summary>
		/// Gets application manifest
		/// </summary>
		/// <param name="packageId">Package ID</param>
		/// <param name="applicationId">Application ID</param>
		/// <returns>Application manifest</returns>
		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("SpaceApplicationsInstaller", RoleAccessType.Read)]
		public ApplicationInfo GetApplication(int packageId, string applicationId)
		{
			// Peers need only Read here, unlike the install and gallery methods.
			return WebApplicationsInstaller.GetApplication(packageId, applicationId);
		}

		/// <summary>
		/// The method only returns the status that GetGalleryApplicationStatus reports for the
		/// package and web app id, yet peers need ManageWrite to call it.
		/// </summary>
		[WebMethod]
		[OperationContract]
		[WebGet]
		[MethodAccess("SpaceApplicationsInstaller", RoleAccessType.ManageWrite)]
		public GalleryWebAppStatus RequestGalleryWebAppInstall(int packageId, string webAppId)
		{
			return WebAppGalleryController.GetGalleryApplicationStatus(packageId, webAppId);
		}
		#endregion
	}
}
