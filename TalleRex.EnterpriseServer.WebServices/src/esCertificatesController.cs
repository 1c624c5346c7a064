using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

using System;
using System.Collections.Generic;

using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Core.Web;
using System.Web.Http;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ComponentModel.DataAnnotations;
using System.Web.Http.Description;
using System.Net.Http;
using System.Xml.Serialization;


namespace TalleRex.EnterpriseServer.WebServices
{	
	///<summary>
	///A controller for handling requests related to 'certificates'.
	///</summary>
	[GeneratedCode("TalleRex","2.0.0.2586")]
	[ToolboxItem(false), DesignerCategory("")]
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("esCertificates")]	
	[DebuggerStepThrough]
	public class esCertificatesController : ApiController
	{
		esCertificates _service = new esCertificates();

		
		///<summary>
		///Gets the certificates paged.
		///</summary>
		///<param name="userId" example="1">Id of a user that owns a certificate.</param>
		///<param name="filterColumn" default="1">Name of a certificate owner.</param>
		///<param name="filterValue" default="aspnet_regiis">Part of certificate owner name.</param>
		///<param name="sortColumn" default="1">Sort the collection by this column.</param>
		///<param name="startRow" default="1">Start row index.</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch.</param>
		///<param name="tagType" default="1">Tag type.</param>
		///<param name="tagTypeId" default="1">TagTypeId.</param>
		///<param name="showDeleted" default="1">ShowDeleted</param>
		///<returns>CertificatesPaged</returns>		
		[Route("GetCertificatesPaged")]
		[HttpPost]		
		
        public CertificatesPaged GetCertificatesPaged([FromBody]GetCertificatesPagedArgs body)
		{


			
			CertificatesPaged result = this._service.GetCertificatesPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.tagType, body.tagTypeId, body.showDeleted);

			
			return result;
		}


		///<summary>
		///Adds the certificate.
		///</summary>
		///<param name="description" example="item description"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="userId" example="1">Id of the user that created a certificate.</param>
		///<param name="tagTypes">Array of TagTypes.</param>
		///<param name="linkedItemType">Specifies the type of the linked item.</param>
		///<param name="createdDate" example="1/1/1/ 00:00:00">Created date</param>
		///<param name="updatedDate" example="1/1/1/ 00:00:00">Updated date.</param>
		///<param name="createdBy" example="1">User that created a certificate.</param>
		///<param name="updatedBy" example="1">User that updated a certificate.</param>
		///<param name="cert">Certificate bytes.</param>
		///<param name="password" example="password">Certificate password.</param>
		///<returns>Int32</returns>		
		[Route("AddCertificate")]
		[HttpPost]		
		
        public Int32 AddCertificate([FromBody]AddCertificateArgs body)
		{


			
			Int32 result = this._service.AddCertificate(body.description, body.isPrivate, body.userId, body.tagTypes, body.linkedItemType, body.createdDate, body.updatedDate, body.createdBy, body.updatedBy, body.cert, body.password);

			
			return result;
		}


		///<summary>
		///Deletes the certificate.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>		
		[Route("DeleteCertificate/{id}")]
		[HttpDelete]		
		
        public void DeleteCertificate(Int32 id)
		{


			
			this._service.DeleteCertificate(id);

        }


		///<summary>
		///Disables the certificate.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>		
		[Route("DisableCertificate/{id}")]
		[HttpGet]		
		
        public void DisableCertificate(Int32 id)
		{


			
			this._service.DisableCertificate(id);

        }


		///<summary>
		///Enables the certificate.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>		
		[Route("EnableCertificate/{id}")]
		[HttpGet]		
		
        public void EnableCertificate(Int32 id)
		{


			
			this._service.EnableCertificate(id);

        }


		///<summary>
		///Gets the certificate by id.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>
		///<returns>Certificate</returns>		
		[Route("GetCertificateById/{id}")]
		[HttpGet]		
		
        public Certificate GetCertificateById(Int32 id)
		{


			
			Certificate result = this._service.GetCertificateById(id);

			
			return result;
		}


		///<summary>
		///Gets the certificates history.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>
		///<returns>CertificateHistory[]</returns>		
		[Route("GetCertificatesHistory/{id}")]
		[HttpGet]		
		
        public CertificateHistory[] GetCertificatesHistory(Int32 id)
		{


			
			CertificateHistory[] result = this._service.GetCertificatesHistory(id);

			
			return result;
		}


		///<summary>
		///Updates the certificate.
		///</summary>
		///<param name="certificateId" example="1">Id of a certificate.</param>
		///<param name="description" example="item description"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="userId" example="1">Id of the user that created a certificate.</param>
		///<param name="createdDate" example="1/1/1/ 00:00:00">Created date</param>
		///<param name="updatedDate" example="1/1/1/ 00:00:00">Updated date.</param>
		///<param name="updatedBy" example="1">User that updated a certificate.</param>
		///<param name="cert">Certificate bytes.</param>
		///<param name="password" example="password">Certificate password.</param>
		[Route("UpdateCertificate")]
		[HttpPost]		
		
        public void UpdateCertificate([FromBody]UpdateCertificateArgs body)
		{


			
			this._service.UpdateCertificate(body.certificateId, body.description, body.isPrivate, body.userId, body.createdDate, body.updatedDate, body.updatedBy, body.cert, body.password);

        }


		///<summary>
		///Updates the certificate with tags.
		///</summary>
		///<param name="certificateId" example="1">Id of a certificate.</param>
		///<param name="description" example="item description"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="selectedTags">Array of TagTypes.</param>
		///<param name="updatedBy" example="1">User that updated a certificate.</param>
		///<param name="cert">Certificate bytes.</param>
		///<param name="password" example="password">Certificate password.</param>		
		[Route("UpdateCertificateWithTags")]
		[HttpPost]		
		
        public void UpdateCertificateWithTags([FromBody]UpdateCertificateWithTagsArgs body)
		{


			
			this._service.UpdateCertificateWithTags(body.certificateId, body.description, body.isPrivate, body.selectedTags, body.updatedBy, body.cert, body.password);

        }


		///<summary>
		///Gets the certificates log paged.
		///</summary>
		///<param name="noteId" example="1">Id of a certificate.</param>
		///<param name="filterColumn" default="1">Name of a certificate owner.</param>
		///<param name="filterValue" default="aspnet_regiis">Part of certificate owner name.</param>
		///<param name="sortColumn" default="1">Sort the collection by this column.</param>
		///<param name="startRow" default="1">Start row index.</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch.</param>
		///<returns>CertificatesLogPaged</returns>		
		[Route("GetCertificatesLogPaged")]
		[HttpPost]		
		
        public CertificatesLogPaged GetCertificatesLogPaged([FromBody]GetCertificatesLogPagedArgs body)
		{


			
			CertificatesLogPaged result = this._service.GetCertificatesLogPaged(body.noteId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);

			
			return result;
		}


		///<summary>
		///Gets the certificate byte.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>
		///<returns>Byte[]</returns>		
		[Route("GetCertificateValueById/{id}")]
		[HttpGet]		
		
        public byte[] GetCertificateValueById(Int32 id)
		{


			
			byte[] result = this._service.GetCertificateValueById(id);

			
			return result;
		}


		///<summary>
		///Gets the password by id.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>
		///<returns>String</returns>		
		[Route("GetPasswordValueById/{id}")]
		[HttpGet]		
		
        public System.String GetPasswordValueById(Int32 id)
		{


			
			System.String result = this._service.GetPasswordValueById(id);

			
			return result;
		}


		///<summary>
		///Gets the certificate byte by version.
		///</summary>
		///<param name="id" example="1">Id of a certificate.</param>
		///<param name="version">Version.</param>
		///<returns>Byte[]</returns>		
		[Route("GetCertificateValueByIdVersion/{id}")]
		[HttpPost]		
		
        public byte[] GetCertificateValueByIdVersion(Int32 id, [FromBody]System.String version)
		{


			
			byte[] result = this._service.GetCertificateValueByIdVersion(id, version);

			
			return result;
		}


		///<summary>
		///Sets the requires authorization.
		///</summary>
		///<param name="ids">Array of certificate ids.</param>
		///<param name="required">Required field.</param>		
		[Route("SetRequiresAuthorization/{required}")]
		[HttpPatch]		
		
        public void SetRequiresAuthorization([FromBody]List<Int32> ids, Boolean required)
		{


			
			this._service.SetRequiresAuthorization(ids, required);

        }


		///<summary>
		///Gets the certificates paged.
		///</summary>
		///<returns>CertificatesPaged</returns>		
		[FromBody]
        public class GetCertificatesPagedArgs
        {

			///<example>1</example>
            public Int32 userId;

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

			///<example>1</example>
			///
			///<default>1</default>	
            public Int32 tagType;

			///<example>1</example>
			///
			///<default>1</default>	
            public Int32 tagTypeId;

			///<example>1</example>
			///
			///<default>1</default>	
            public Boolean showDeleted;

		}


		///<summary>
		///Adds the certificate.
		///</summary>
		///<returns>Int32</returns>		
		[FromBody]
        public class AddCertificateArgs
        {

			///<example>item description</example>
            public String description{get;set;}

			///<example>true</example>
            public Boolean isPrivate;

			///<example>1</example>
            public Int32 userId;

            public TagItemModel[] tagTypes{get;set;}

            public LinkedItemType linkedItemType{get;set;}

			///<example>1/1/1/ 00:00:00</example>
			///
			///<default>0001-01-01 00:00:00</default>
            public DateTime createdDate;

			///<example>1/1/1/ 00:00:00</example>
			///
			///<default>0001-01-01 00:00:00</default>
            public DateTime updatedDate;

			///<example>1</example>
            public Int32 createdBy;

			///<example>1</example>
            public Int32 updatedBy;

			///<example>128, 83, 49, 46, 49, 46</example>
            public byte[] cert{get;set;}

			///<example>password</example>
            public String password{get;set;}

		}


		///<summary>
		///Updates the certificate.
		///</summary>
		[FromBody]
        public class UpdateCertificateArgs
        {

			///<example>1</example>
            public Int32 certificateId;

			///<example>item description</example>
            public String description{get;set;}

			///<example>true</example>
            public Boolean isPrivate;

			///<example>1</example>
            public Int32 userId;

			///<example>1/1/1/ 00:00:00</example>
			///
			///<default>0001-01-01 00:00:00</default>
            public DateTime createdDate;

			///<example>1/1/1/ 00:00:00</example>
			///
			///<default>0001-01-01 00:00:00</default>
            public DateTime updatedDate;

			///<example>1</example>
            public Int32 updatedBy;

			///<example>128, 83, 49, 46, 49, 46</example>
            public byte[] cert{get;set;}

			///<example>password</example>
            public String password{get;set;}

		}


		///<summary>
		///Updates the certificate with tags.
		///</summary>
		[FromBody]
        public class UpdateCertificateWithTagsArgs
        {

			///<example>1</example>
            public Int32 certificateId;

			///<example>item description</example>
            public String description{get;set;}

			///<example>true</example>
            public Boolean isPrivate;

            public TagItemModel[] selectedTags{get;set;}

			///<example>1</example>
            public Int32 updatedBy;

			///<example>128, 83, 49, 46, 49, 46</example>
            public byte[] cert{get;set;}

			///<example>password</example>
            public String password{get;set;}

		}


		///<summary>
		///Gets the certificates log paged.
		///</summary>
		///<returns>CertificatesLogPaged</returns>		
		[FromBody]
        public class GetCertificatesLogPagedArgs
        {

			///<example>1</example>
            public Int32 noteId;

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

	}

}
