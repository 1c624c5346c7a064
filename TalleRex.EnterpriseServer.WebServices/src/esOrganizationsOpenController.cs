using System;

using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using System.Web.Http;
using System.Web.Http.Description;
using System.Net.Http;
using System.Xml.Serialization;
using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{	
	///<summary>
	///A controller for handling requests related to 'organizationsOpen'.
	///</summary>
	[GeneratedCode("TalleRex","2.0.0.2586")]
	[ToolboxItem(false), DesignerCategory("")]
	[SecurityPolicy("CommonPolicy")]
	[RoutePrefix("esOrganizationsOpen")]	
	[DebuggerStepThrough]
	public class esOrganizationsOpenController : ApiController
	{
		esOrganizationsOpen _service = new esOrganizationsOpen();

		
		///<summary>
		///Gets the organization O365 settings.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>OrganizationO365Settings</returns>		
		[Route("GetOrganizationO365Settings/{itemId}")]
		[HttpGet]		
		
        public OrganizationO365Settings GetOrganizationO365Settings(Int32 itemId)
		{


			
			OrganizationO365Settings result = this._service.GetOrganizationO365Settings(itemId);

			
			return result;
		}

	}

}
