using TalleRex.EnterpriseServer.Base.Documentation.Notes;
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
	///A controller for handling requests related to 'notes'.
	///</summary>
	[GeneratedCode("TalleRex","2.0.0.2586")]
	[ToolboxItem(false), DesignerCategory("")]
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("esNotes")]	
	[DebuggerStepThrough]
	public class esNotesController : ApiController
	{
		esNotes _service = new esNotes();

		
		///<summary>
		///Gets the notes paged.
		///</summary>
		///<param name="userId" example="1">Id of a user that owns a note.</param>
		///<param name="filterColumn" default="1">Name of a note owner.</param>
		///<param name="filterValue" default="aspnet_regiis">Part of note owner name.</param>
		///<param name="sortColumn" default="1">Sort the collection by this column.</param>
		///<param name="startRow" default="1">Start row index.</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch.</param>
		///<param name="tagType" default="1">Tag type.</param>
		///<param name="tagTypeId" default="1">TagTypeId.</param>
		///<returns>NotesPaged</returns>		
		[Route("GetNotesPaged")]
		[HttpPost]		
		
        public NotesPaged GetNotesPaged([FromBody]GetNotesPagedArgs body)
		{


			
			NotesPaged result = this._service.GetNotesPaged(body.userId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.tagType, body.tagTypeId);

			
			return result;
		}


		///<summary>
		///Adds the note.
		///</summary>
		///<param name="note" example="item note"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="userId" example="1">Id of the user that created a note.</param>
		///<param name="tagTypes">Array of TagTypes.</param>
		///<param name="linkedItemType">Specifies the type of the linked item.</param>
		///<param name="createdDate" example="1/1/1/ 00:00:00">Created date</param>
		///<param name="updatedDate" example="1/1/1/ 00:00:00">Updated date.</param>
		///<param name="createdBy" example="1">User that created a note.</param>
		///<param name="updatedBy" example="1">User that updated a note.</param>
		///<returns>Int32</returns>		
		[Route("AddNote")]
		[HttpPost]		
		
        public Int32 AddNote([FromBody]AddNoteArgs body)
		{


			
			Int32 result = this._service.AddNote(body.note, body.isPrivate, body.userId, body.tagTypes, body.linkedItemType, body.createdDate, body.updatedDate, body.createdBy, body.updatedBy);

			
			return result;
		}


		///<summary>
		///Deletes the note.
		///</summary>
		///<param name="id" example="1">Id of a note.</param>		
		[Route("DeleteNote/{id}")]
		[HttpDelete]		
		
        public void DeleteNote(Int32 id)
		{


			
			this._service.DeleteNote(id);

        }


		///<summary>
		///Gets the note by id.
		///</summary>
		///<param name="id" example="1">Id of a note.</param>
		///<returns>Note</returns>		
		[Route("GetNoteById/{id}")]
		[HttpGet]		
		
        public Note GetNoteById(Int32 id)
		{


			
			Note result = this._service.GetNoteById(id);

			
			return result;
		}


		///<summary>
		///Updates the note.
		///</summary>
		///<param name="noteId" example="1">Id of a note.</param>
		///<param name="note" example="item note"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="userId" example="1">Id of the user that created a note.</param>
		///<param name="createdDate" example="1/1/1/ 00:00:00">Created date</param>
		///<param name="updatedDate" example="1/1/1/ 00:00:00">Updated date.</param>
		///<param name="updatedBy" example="1">User that updated a note.</param>		
		[Route("UpdateNote")]
		[HttpPost]		
		
        public void UpdateNote([FromBody]UpdateNoteArgs body)
		{


			
			this._service.UpdateNote(body.noteId, body.note, body.isPrivate, body.userId, body.createdDate, body.updatedDate, body.updatedBy);

        }


		///<summary>
		///Updates the note with tags.
		///</summary>
		///<param name="noteId" example="1">Id of a note.</param>
		///<param name="note" example="item note"></param>
		///<param name="isPrivate" example="true">Privacy field for private or public.</param>
		///<param name="selectedTags">Array of TagTypes.</param>
		///<param name="updatedBy" example="1">User that updated a note.</param>		
		[Route("UpdateNoteWithTags")]
		[HttpPost]		
		
        public void UpdateNoteWithTags([FromBody]UpdateNoteWithTagsArgs body)
		{


			
			this._service.UpdateNoteWithTags(body.noteId, body.note, body.isPrivate, body.selectedTags, body.updatedBy);

        }


		///<summary>
		///Sets the requires authorization.
		///</summary>
		///<param name="ids">Array of note ids.</param>
		///<param name="required">Required field.</param>		
		[Route("SetRequiresAuthorization/{required}")]
		[HttpPatch]		
		
        public void SetRequiresAuthorization([FromBody]List<Int32> ids, Boolean required)
		{


			
			this._service.SetRequiresAuthorization(ids, required);

        }


		///<summary>
		///Gets the notes paged.
		///</summary>
		///<returns>NotesPaged</returns>		
		[FromBody]
        public class GetNotesPagedArgs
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

		}


		///<summary>
		///Adds the note.
		///</summary>
		///<returns>Int32</returns>		
		[FromBody]
        public class AddNoteArgs
        {

			///<example>item note</example>
            public String note{get;set;}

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

		}


		///<summary>
		///Updates the note.
		///</summary>
		[FromBody]
        public class UpdateNoteArgs
        {

			///<example>1</example>
            public Int32 noteId;

			///<example>item note</example>
            public String note{get;set;}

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

		}


		///<summary>
		///Updates the note with tags.
		///</summary>
		[FromBody]
        public class UpdateNoteWithTagsArgs
        {

			///<example>1</example>
            public Int32 noteId;

			///<example>item note</example>
            public String note{get;set;}

			///<example>true</example>
            public Boolean isPrivate;

            public TagItemModel[] selectedTags{get;set;}

			///<example>1</example>
            public Int32 updatedBy;

		}

	}

}
