/*
 * Exposes cloud agreement and domain access token operations as both ASMX web methods and WCF
 * operations. Each method forwards its argument to a shared controller instance or a static server
 * method and returns the resulting bytes, keeping no state of its own.
 */
using System;
using System.Web.Services;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer.Base.o365;

namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// ASP.NET compatibility is required, so a WCF host without it enabled fails to activate the
	/// service.
	/// </summary>
	[WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
	[Microsoft.Web.Services3.Policy("CommonPolicy")]
	[ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
	
	public class esMicrosoftOnlineServicesOpen : WebService
	{		
		#region Microsoft Cloud Agreement SDK
		/// <summary>
		/// WebGet lets clients call this with HTTP GET, passing the acceptance id in the query
		/// string.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public byte[] GetMSCloudAgreementForm(string acceptanceId)
		{
			return Singleton<MicrosoftCloudAgreementController>.Inst.GetMSCloudAgreementForm(acceptanceId);
		}

		[WebMethod, OperationContract, WebGet]
		public byte[] GetCloudAgreementPdf(string id)
		{
			// Only the id comes from the caller; the first argument is always 0.
			return Singleton<MicrosoftCloudAgreementController>.Inst.GetCloudAgreementPdf(0, id);
		}

		/// <summary>
		/// POST is used because the acceptance object travels in the request body.
		/// </summary>
		[WebMethod, OperationContract, WebInvoke(Method = "POST")]
		public byte[] AcceptCloudAgreement(CloudAgreementAcceptance acceptance)
		{
			return Singleton<MicrosoftCloudAgreementController>.Inst.AcceptCloudAgreement(acceptance);
		}
		#endregion

		/// <summary>
		/// Unlike the methods above, this calls a static method rather than the controller
		/// singleton.
		/// </summary>
		[WebMethod, OperationContract, WebGet]
		public byte[] PressDomainAccessTokenLink(Guid id)
		{
			return ServerController.PressDomainAccessTokenLink(id);
		}
	}
}
