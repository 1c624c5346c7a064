using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using System;
using System.Collections.Generic;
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
	///A controller for handling requests related to 'passwords'.
	///</summary>
	[GeneratedCode("TalleRex","2.0.0.2586")]
	[ToolboxItem(false), DesignerCategory("")]
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("esPasswords")]	
	[DebuggerStepThrough]
	public class esPasswordsController : ApiController
	{
		esPasswords _service = new esPasswords();

		
		///<summary>
		///Gets the passwords paged.
		///</summary>
		///<param name="userId" example="1">Id of a user that owns a password.</param>
		///<param name="filterColumn" default="1">Name of a password owner.</param>
		///<param name="filterValue" default="aspnet_regiis">Part of password owner name.</param>
		///<param name="sortColumn" default="1">Sort the collection by this column.</param>
		///<param name="startRow" default="1">Start row index.</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch.</param>
		///<param name="tagType" default="1">Tag type.</param>
		///<param name="tagTypeId" default="1">TagTypeId.</param>
		///<param name="showDeleted" default="1">ShowDeleted</param>
		///<returns>PasswordsPaged</returns>		
		[Route("GetPasswordsPaged")]
		[HttpPost]		
		
        public PasswordsPaged GetPasswordsPaged([FromBody]GetPasswordsPagedArgs body)
		{


			
			PasswordsPaged result = this._service.GetPasswordsPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.tagType, body.tagTypeId, body.showDeleted);

			
			return result;
		}


		///<summary>
		///Adds the password.
		///</summary>
		///<param name="description" example="item description"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="userId" example="1">Id of the user that created a password.</param>
		///<param name="tagTypes">Array of TagTypes.</param>
		///<param name="linkedItemType">Specifies the type of the linked item.</param>
		///<param name="createdDate" example="1/1/1/ 00:00:00">Created date</param>
		///<param name="updatedDate" example="1/1/1/ 00:00:00">Updated date.</param>
		///<param name="createdBy" example="1">User that created a password.</param>
		///<param name="updatedBy" example="1">User that updated a password.</param>
		///<param name="value" example="password">Value field.</param>
		///<returns>Int32</returns>		
		[Route("AddPassword")]
		[HttpPost]		
		
        public Int32 AddPassword([FromBody]AddPasswordArgs body)
		{


			
			Int32 result = this._service.AddPassword(body.description, body.isPrivate, body.userId, body.tagTypes, body.linkedItemType, body.createdDate, body.updatedDate, body.createdBy, body.updatedBy, body.value);

			
			return result;
		}


		///<summary>
		///Deletes the password.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>		
		[Route("DeletePassword/{id}")]
		[HttpDelete]		
		
        public void DeletePassword(Int32 id)
		{


			
			this._service.DeletePassword(id);

        }


		///<summary>
		///Disables the password.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>		
		[Route("DisablePassword/{id}")]
		[HttpGet]		
		
        public void DisablePassword(Int32 id)
		{


			
			this._service.DisablePassword(id);

        }


		///<summary>
		///Enables the password.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>		
		[Route("EnablePassword/{id}")]
		[HttpGet]		
		
        public void EnablePassword(Int32 id)
		{


			
			this._service.EnablePassword(id);

        }


		///<summary>
		///Gets the password by id.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>
		///<returns>Password</returns>		
		[Route("GetPasswordById/{id}")]
		[HttpGet]		
		
        public Password GetPasswordById(Int32 id)
		{


			
			Password result = this._service.GetPasswordById(id);

			
			return result;
		}


		///<summary>
		///Gets the passwords history.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>
		///<returns>PasswordHistory[]</returns>		
		[Route("GetPasswordsHistory/{id}")]
		[HttpGet]		
		
        public PasswordHistory[] GetPasswordsHistory(Int32 id)
		{


			
			PasswordHistory[] result = this._service.GetPasswordsHistory(id);

			
			return result;
		}


		///<summary>
		///Updates the password.
		///</summary>
		///<param name="passwordId" example="1">Id of a password.</param>
		///<param name="description" example="item description"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="userId" example="1">Id of the user that created a password.</param>
		///<param name="createdDate" example="1/1/1/ 00:00:00">Created date</param>
		///<param name="updatedDate" example="1/1/1/ 00:00:00">Updated date.</param>
		///<param name="updatedBy" example="1">User that updated a password.</param>
		///<param name="value" example="password">Value field.</param>		
		[Route("UpdatePassword")]
		[HttpPost]		
		
        public void UpdatePassword([FromBody]UpdatePasswordArgs body)
		{


			
			this._service.UpdatePassword(body.passwordId, body.description, body.isPrivate, body.userId, body.createdDate, body.updatedDate, body.updatedBy, body.value);

        }


		///<summary>
		///Updates the password with tags.
		///</summary>
		///<param name="passwordId" example="1">Id of a password.</param>
		///<param name="description" example="item description"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="selectedTags">Array of TagTypes.</param>
		///<param name="updatedBy" example="1">User that updated a password.</param>
		///<param name="value" example="password">Value field.</param>		
		[Route("UpdatePasswordWithTags")]
		[HttpPost]		
		
        public void UpdatePasswordWithTags([FromBody]UpdatePasswordWithTagsArgs body)
		{


			
			this._service.UpdatePasswordWithTags(body.passwordId, body.description, body.isPrivate, body.selectedTags, body.updatedBy, body.value);

        }


		///<summary>
		///Gets the passwords log paged.
		///</summary>
		///<param name="noteId" example="1">Id of a password.</param>
		///<param name="filterColumn" default="1">Name of a password owner.</param>
		///<param name="filterValue" default="aspnet_regiis">Part of password owner name.</param>
		///<param name="sortColumn" default="1">Sort the collection by this column.</param>
		///<param name="startRow" default="1">Start row index.</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch.</param>
		///<returns>PasswordsLogPaged</returns>		
		[Route("GetPasswordsLogPaged")]
		[HttpPost]		
		
        public PasswordsLogPaged GetPasswordsLogPaged([FromBody]GetPasswordsLogPagedArgs body)
		{


			
			PasswordsLogPaged result = this._service.GetPasswordsLogPaged(body.noteId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);

			
			return result;
		}


		///<summary>
		///Gets the password by id.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>
		///<returns>String</returns>		
		[Route("GetPasswordValueById/{id}")]
		[HttpGet]		
		
        public System.String GetPasswordValueById(Int32 id)
		{


			
			System.String result = this._service.GetPasswordValueById(id);

			
			return result;
		}


		///<summary>
		///Gets the passwod byte by version.
		///</summary>
		///<param name="id" example="1">Id of a password.</param>
		///<param name="version">Version.</param>
		///<returns>String</returns>		
		[Route("GetPasswordValueByIdVersion/{id}")]
		[HttpPost]		
		
        public System.String GetPasswordValueByIdVersion(Int32 id, [FromBody]System.String version)
		{


			
			System.String result = this._service.GetPasswordValueByIdVersion(id, version);

			
			return result;
		}


		///<summary>
		///Sets the requires authorization.
		///</summary>
		///<param name="ids">Array of password ids.</param>
		///<param name="required">Required field.</param>		
		[Route("SetRequiresAuthorization/{required}")]
		[HttpPatch]		
		
        public void SetRequiresAuthorization([FromBody]List<Int32> ids, Boolean required)
		{


			
			this._service.SetRequiresAuthorization(ids, required);

        }


		///<summary>
		///Gets the password id.
		///</summary>
		///<param name="itemId" example="1">Item id.</param>
		///<param name="accountId" example="1">Item account id.</param>
		///<param name="customerId" example="1">Customer id.</param>
		///<returns>Int32</returns>		
		[Route("GetPasswordId/{itemId}/{accountId}/{customerId}")]
		[HttpGet]		
		
        public Int32 GetPasswordId(Int32 itemId, Int32 accountId, Int32 customerId)
		{


			
			Int32 result = this._service.GetPasswordId(itemId, accountId, customerId);

			
			return result;
		}


		///<summary>
		///Gets the passwords paged.
		///</summary>
		///<returns>PasswordsPaged</returns>		
		[FromBody]
        public class GetPasswordsPagedArgs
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
		///Adds the password.
		///</summary>
		///<returns>Int32</returns>		
		[FromBody]
        public class AddPasswordArgs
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

			///<example>password</example>
            public System.String value{get;set;}

		}


		///<summary>
		///Updates the password.
		///</summary>
		[FromBody]
        public class UpdatePasswordArgs
        {

			///<example>1</example>
            public Int32 passwordId;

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

			///<example>password</example>
            public System.String value{get;set;}

		}


		///<summary>
		///Updates the password with tags.
		///</summary>
		[FromBody]
        public class UpdatePasswordWithTagsArgs
        {

			///<example>1</example>
            public Int32 passwordId;

			///<example>item description</example>
            public String description{get;set;}

			///<example>true</example>
            public Boolean isPrivate;

            public TagItemModel[] selectedTags{get;set;}

			///<example>1</example>
            public Int32 updatedBy;

			///<example>password</example>
            public System.String value{get;set;}

		}


		///<summary>
		///Gets the passwords log paged.
		///</summary>
		///<returns>PasswordsLogPaged</returns>		
		[FromBody]
        public class GetPasswordsLogPagedArgs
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
