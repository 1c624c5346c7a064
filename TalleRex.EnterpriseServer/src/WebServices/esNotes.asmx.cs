/*
 * Publishes note operations over both ASMX and WCF, each tagged with the HTTP verb that REST
 * callers must use, and forwards every call unchanged to NotesController. No state is kept between
 * calls and nothing is checked here, so any rules on ids, paging or tags sit behind the
 * controller. Notes offer a paged list, add, read by id, two update forms, delete and an
 * authorization flag. This class has no enable, disable, history or value operations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using Microsoft.Web.Services3;
using TalleRex.Core.Web.Security;
using TalleRex.EnterpriseServer.Base.Constants;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Summary description for esNotes
    /// </summary>
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [PolicyAttribute("ServerPolicy")]
    public class esNotes : System.Web.Services.WebService
    {
        [WebGet]
        [WebMethod]
        [OperationContract]
        public NotesPaged GetNotesPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId)
        {
            
            // Unlike the certificate and password lists, this one takes no showDeleted argument.
            // The eight arguments go on in the order they arrive.
            return NotesController.GetNotesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId);
        }

        [WebInvoke(Method = "POST")]
        [OperationContract]
        [WebMethod]
        public int AddNote(string note, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy)
        {
            // The note text is the first argument. tagTypes and linkedItemType are forwarded as
            // given, and the int result from the controller is returned as is.
            return NotesController.AddNote(note, isPrivate, userId, tagTypes, linkedItemType, createdDate, updatedDate, createdBy, updatedBy);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteNote(int id)
        {            
            NotesController.DeleteNote(id);            
        }

        [WebMethod]
        [OperationContract]
        [WebGet]
        public Note GetNoteById(int id)
        {
            return NotesController.GetNoteById(id);
        }

        
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateNote(int noteId,string note, bool isPrivate, int userId,DateTime createdDate, DateTime updatedDate, int updatedBy)
        {                     
            // Takes userId and both dates but no tags, so tag changes need UpdateNoteWithTags.
            // userId and updatedBy are both int, so a swap would still compile.
            NotesController.UpdateNote(noteId, note, isPrivate, userId, createdDate, updatedDate, updatedBy);            
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateNoteWithTags(int noteId, string note, bool isPrivate, TagItemModel[] selectedTags, int updatedBy)
        {
            // selectedTags is passed exactly as received, so an empty or null array reaches the
            // controller unchanged.
            NotesController.UpdateNoteWithTags(noteId, note, isPrivate, selectedTags, updatedBy);
        }

        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            // Sets one required value for all of the ids in a single controller call.
            NotesController.SetRequiresAuthorization(ids, required);
        }
    }
}
