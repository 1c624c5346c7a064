using System;
using System.Web;
using System.Web.Http;
using System.ComponentModel;
using System.CodeDom.Compiler;
using TalleRex.Core.Web;
using TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.WebServices
{
	[ToolboxItem(false)]
	[DesignerCategory("")]
	[RoutePrefix("esMicrosoftOnlineServicesOpen")]
	[SecurityPolicy("CommonPolicy")]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThrough()]
	public class esMicrosoftOnlineServicesOpenController : ApiController
	{
		private esMicrosoftOnlineServicesOpen _service = new esMicrosoftOnlineServicesOpen();

		[Route("GetMSCloudAgreementForm/{acceptanceId}")]
		[HttpGet()]
		public byte[] GetMSCloudAgreementForm(string acceptanceId)
		{
			return _service.GetMSCloudAgreementForm(acceptanceId);
		}

		[Route("GetCloudAgreementPdf/{id}")]
		[HttpGet()]
		public byte[] GetCloudAgreementPdf(string id)
		{
			return _service.GetCloudAgreementPdf(id);
		}

		[Route("AcceptCloudAgreement")]
		[HttpPost()]
		public byte[] AcceptCloudAgreement([FromBody()] CloudAgreementAcceptance acceptance)
		{
			return _service.AcceptCloudAgreement(acceptance);
		}

		[Route("PressDomainAccessTokenLink/{id}")]
		[HttpGet()]
		public byte[] PressDomainAccessTokenLink(Guid id)
		{
			return _service.PressDomainAccessTokenLink(id);
		}
	} // class esMicrosoftOnlineServicesOpenController
} // namespace
