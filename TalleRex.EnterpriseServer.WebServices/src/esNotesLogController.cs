using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using System;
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
	///A controller for handling requests related to 'notesLog'.
	///</summary>
	[GeneratedCode("TalleRex","2.0.0.2586")]
	[ToolboxItem(false), DesignerCategory("")]
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("esNotesLog")]	
	[DebuggerStepThrough]
	public class esNotesLogController : ApiController
	{
		esNotesLog _service = new esNotesLog();

		
		///<summary>
		///Gets the notes log paged.
		///</summary>
		///<param name="noteId" example="1">Id of a note.</param>
		///<param name="filterColumn" default="1">Name of a note owner.</param>
		///<param name="filterValue" default="aspnet_regiis">Part of note owner name.</param>
		///<param name="sortColumn" default="1">Sort the collection by this column.</param>
		///<param name="startRow" default="1">Start row index.</param>
		///<param name="maximumRows" default="10">Maximum rows to fetch.</param>
		///<returns>NotesLogPaged</returns>		
		[Route("GetNotesLogPaged")]
		[HttpPost]		
		
        public NotesLogPaged GetNotesLogPaged([FromBody]GetNotesLogPagedArgs body)
		{


			
			NotesLogPaged result = this._service.GetNotesLogPaged(body.noteId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);

			
			return result;
		}


		///<summary>
		///Gets the notes log paged.
		///</summary>
		///<returns>NotesLogPaged</returns>		
		[FromBody]
        public class GetNotesLogPagedArgs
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
