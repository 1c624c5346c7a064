using System;
using System.Web;
using System.ComponentModel;
using TalleRex.Providers;
using TalleRex.Providers.SharePoint;
using TalleRex.EnterpriseServer.Base.OS;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.Providers.OS;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Core.Web;
using System.Web.Http;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using System.Web.Http.Description;
using System.Net.Http;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace TalleRex.EnterpriseServer.WebServices
{	
	///<summary>
	///A controller for handling requests related to 'sharePointOnline'.
	///</summary>
	[GeneratedCode("TalleRex","2.0.0.2586")]
	[ToolboxItem(false), DesignerCategory("")]
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("esSharePointOnline")]	
	[DebuggerStepThrough]
	public class esSharePointOnlineController : ApiController
	{
		esSharePointOnline _service = new esSharePointOnline();

		
		///<summary>
		///Checks the access to default site.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>Boolean</returns>		
		[Route("CheckAccessToDefaultSite/{itemId}")]
		[HttpGet]		
		
        public Boolean CheckAccessToDefaultSite(Int32 itemId)
		{


			
			Boolean result = this._service.CheckAccessToDefaultSite(itemId);

			
			return result;
		}


		///<summary>
		///Gets the share point online site collections paged.
		///</summary>
		///<param name="packageId" example="1">Space id.</param>
		///<param name="organizationId" example="1">Org id.</param>
		///<param name="filterColumn" default="1">Name of  certificate owner</param>
		///<param name="filterValue" default="aspnet_regiis">Part of certificate owner name</param>
		///<param name="sortColumn" default="1">Sort the collection by this column</param>
		///<param name="startRow" default="1">Start row index</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch</param>
		///<returns>SharePointOnlineSiteCollectionListPaged</returns>		
		[Route("GetSharePointOnlineSiteCollectionsPaged")]
		[HttpPost]		
		
        public SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged([FromBody]GetSharePointOnlineSiteCollectionsPagedArgs body)
		{


			
			SharePointOnlineSiteCollectionListPaged result = this._service.GetSharePointOnlineSiteCollectionsPaged(body.packageId, body.organizationId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);

			
			return result;
		}


		///<summary>
		///Gets the share point online site collection.
		///</summary>
		///<param name="itemId" example="1">Space item id.</param>
		///<param name="siteId" example="1">Site Collection id.</param>
		///<returns>SharePointOnlineSiteCollection</returns>		
		[Route("GetSharePointOnlineSiteCollection/{itemId}/{siteId}")]
		[MethodAccess("SpaceExchangeServer", "sharepoint_online_sitecollections", RoleAccessType.View)]
		[HttpGet]		
		
        public SharePointOnlineSiteCollection GetSharePointOnlineSiteCollection(Int32 itemId, Int32 siteId)
		{


			
			SharePointOnlineSiteCollection result = this._service.GetSharePointOnlineSiteCollection(itemId, siteId);

			
			return result;
		}


		///<summary>
		///Adds the share point online site collection.
		///</summary>
		///<param name="itemId" example="1">Space item id.</param>
		///<param name="siteProps">Site properties.</param>
		///<returns>Int32</returns>		
		[MethodAccess("SpaceExchangeServer", "sharepoint_online_sitecollections", RoleAccessType.Update)]
		[Route("AddSharePointOnlineSiteCollection/{itemId}")]
		[HttpPost]		
		
        public Int32 AddSharePointOnlineSiteCollection(Int32 itemId, [FromBody]SharePointOnlineSiteCollection siteProps)
		{


			
			Int32 result = this._service.AddSharePointOnlineSiteCollection(itemId, siteProps);

			
			return result;
		}


		///<summary>
		///Removes the share point online site collection.
		///</summary>
		///<param name="itemId" example="1">Space item id.</param>
		///<param name="siteProps">Site properties.</param>
		///<returns>Int32</returns>		
		[Route("RemoveSharePointOnlineSiteCollection/{itemId}")]
		[MethodAccess("SpaceExchangeServer", "sharepoint_online_sitecollections", RoleAccessType.Delete)]
		[HttpDelete]		
		
        public Int32 RemoveSharePointOnlineSiteCollection(Int32 itemId, [FromBody]SharePointOnlineSiteCollection siteProps)
		{


			
			Int32 result = this._service.RemoveSharePointOnlineSiteCollection(itemId, siteProps);

			
			return result;
		}


		///<summary>
		///Gets the company administrators.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>SpoUser[]</returns>		
		[Route("GetCompanyAdministrators/{itemId}")]
		[HttpGet]		
		
        public SpoUser[] GetCompanyAdministrators(Int32 itemId)
		{


			
			SpoUser[] result = this._service.GetCompanyAdministrators(itemId);

			
			return result;
		}


		///<summary>
		///Gets the share point online supported languages.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>Int32[]</returns>		
		[Route("GetSharePointOnlineSupportedLanguages/{itemId}")]
		[HttpGet]		
		
        public Int32[] GetSharePointOnlineSupportedLanguages(Int32 itemId)
		{


			
			Int32[] result = this._service.GetSharePointOnlineSupportedLanguages(itemId);

			
			return result;
		}


		///<summary>
		///Gets all share point online site collections.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>SharePointOnlineSiteCollection[]</returns>		
		[Route("GetAllSharePointOnlineSiteCollections/{itemId}")]
		[HttpGet]		
		
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(Int32 itemId)
		{


			
			SharePointOnlineSiteCollection[] result = this._service.GetAllSharePointOnlineSiteCollections(itemId);

			
			return result;
		}


		///<summary>
		///Sets the share ppoint online storage settings.
		///</summary>
		///<param name="itemId" example="1">Space Item Id.</param>
		///<param name="maxStorage" example="1">Max storage size in MB.</param>
		///<param name="warningStorage" example="1">Warning storage size in MB.</param>
		///<param name="applyToSiteCollections" example="true">If true storage settings will be applied for all site collections.</param>
		///<returns>Int32</returns>		
		[Route("SetSharePpointOnlineStorageSettings")]
		[HttpPost]		
		
        public Int32 SetSharePpointOnlineStorageSettings([FromBody]SetSharePpointOnlineStorageSettingsArgs body)
		{


			
			Int32 result = this._service.SetSharePpointOnlineStorageSettings(body.itemId, body.maxStorage, body.warningStorage, body.applyToSiteCollections);

			
			return result;
		}


		///<summary>
		///Gets the share point online sites disk space.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>GetSharePointOnlineSitesDiskSpaceResult</returns>		
		[Route("GetSharePointOnlineSitesDiskSpace/{itemId}")]
		[HttpGet]		
		
        public GetSharePointOnlineSitesDiskSpaceResult GetSharePointOnlineSitesDiskSpace(Int32 itemId)
		{

            GetSharePointOnlineSitesDiskSpaceResult args = new GetSharePointOnlineSitesDiskSpaceResult();

			SharePointOnlineSiteDiskSpace[] result = this._service.GetSharePointOnlineSitesDiskSpace(itemId, out args.errorCode);

			args.Result = result;

			return args;
		}


		///<summary>
		///Updates the quotas.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<param name="siteCollectionId" example="1">Storage space id.</param>
		///<param name="maxStorage" example="1">Max storage in MB.</param>
		///<param name="warningStorage" example="1">Warning storage in MB.</param>		
		[Route("UpdateQuotas")]
		[HttpPost]		
		
        public void UpdateQuotas([FromBody]UpdateQuotasArgs body)
		{


			
			this._service.UpdateQuotas(body.itemId, body.siteCollectionId, body.maxStorage, body.warningStorage);

        }


		///<summary>
		///Gets the available usage.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>Double</returns>		
		[Route("GetAvailableUsage/{itemId}")]
		[HttpGet]		
		
        public Double GetAvailableUsage(Int32 itemId)
		{


			
			Double result = this._service.GetAvailableUsage(itemId);

			
			return result;
		}


		///<summary>
		///Gets the tenant storage quota.
		///</summary>
		///<param name="itemId" example="1">Organization id.</param>
		///<returns>Double</returns>		
		[Route("GetTenantStorageQuota/{itemId}")]
		[HttpGet]		
		
        public Double GetTenantStorageQuota(Int32 itemId)
		{


			
			Double result = this._service.GetTenantStorageQuota(itemId);

			
			return result;
		}


		///<summary>
		///Gets the share point online site collections paged.
		///</summary>
		///<returns>SharePointOnlineSiteCollectionListPaged</returns>		
		[FromBody]
        public class GetSharePointOnlineSiteCollectionsPagedArgs
        {

			///<example>1</example>
            public Int32 packageId;

			///<example>1</example>
            public Int32 organizationId;

			///<example>1</example>
			///
			///<default>1</default>	
            public String filterColumn{get;set;}


			///<example>aspnet_regiis</example>
			///
			///<default>1</default>	
            public String filterValue{get;set;}

			///<example>1</example>
			///
			///<default>1</default>	
            public String sortColumn{get;set;}

			///<example>1</example>
			///
			///<default>1</default>	
            public Int32 startRow;

			///<example>10</example>
			///
			///<default>10</default>	
            public Int32 maximumRows;

		}


		///<summary>
		///Sets the share ppoint online storage settings.
		///</summary>
		///<returns>Int32</returns>		
		[FromBody]
        public class SetSharePpointOnlineStorageSettingsArgs
        {

			///<example>1</example>
            public Int32 itemId;

			///<example>1</example>
            public Int32 maxStorage;

			///<example>1</example>
            public Int32 warningStorage;

			///<example>true</example>
            public Boolean applyToSiteCollections;
		}


		///<summary>
		///Gets the share point online sites disk space.
		///</summary>

        public struct GetSharePointOnlineSitesDiskSpaceResult
        {

            public SharePointOnlineSiteDiskSpace[] Result;		

            public Int32 errorCode;
		}


		///<summary>
		///Updates the quotas.
		///</summary>
		[FromBody]
        public class UpdateQuotasArgs
        {

			///<example>1</example>
            public Int32 itemId;

			///<example>1</example>
            public Int32 siteCollectionId;

			///<example>1</example>
            public Int32 maxStorage;

			///<example>1</example>
            public Int32 warningStorage;

		}

	}

}
