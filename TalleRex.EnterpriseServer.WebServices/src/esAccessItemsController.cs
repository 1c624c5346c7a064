/*
 * Exposes access-item operations over HTTP under the esAccessItems route prefix; each action
 * forwards its route values or body fields unchanged to the one esAccessItems object in _service
 * and returns whatever that call returns. Lookups and single-id deletes read their inputs from URL
 * segments. Operations with many inputs take one nested args class as the JSON body, and the
 * action unpacks it into positional arguments. No action checks its inputs, so all validation
 * rests with the service.
 */
namespace TalleRex.EnterpriseServer.WebServices {
	using System;
	using System.Web.Services;
	using TalleRex.Providers;
	using TalleRex.Common;
	using System.Collections.Generic;
	using System.Web;
	using System.ComponentModel;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    using System.Web.Http;
	using TalleRex.EnterpriseServer;
	using TalleRex.EnterpriseServer.Base.Documentation.Access;
	using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
	using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
	using TalleRex.EnterpriseServer.Base.Documentation.Tags;
	using TalleRex.EnterpriseServer.Code;
	
	[ToolboxItem(false)]
	[DesignerCategory("")]
	[System.Diagnostics.DebuggerStepThrough()]
	[SecurityPolicy("ServerPolicy")]
    [RoutePrefix("esAccessItems")]
    [global::System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
	public class esAccessItemsController : ApiController {
		/// <summary>
		/// The service object is created with the controller, and Web API builds a new controller
		/// for each request by default, so each request works with its own esAccessItems instance.
		/// </summary>
		private esAccessItems _service = new esAccessItems();

        [Route("GetAccessItemById/{id}")]
        [HttpGet]
		public  TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem GetAccessItemById(int id) {
			return _service.GetAccessItemById(id);
		}

        /// <summary>
        /// linkedItemTypeInt is bound and passed on as a plain int, while the delete route below
        /// binds a LinkedItemType enum in the same position; a path value such as 3 reaches the
        /// service unchanged.
        /// </summary>
        [Route("GetAccessItemsByLinkedItemIdAndLinkedItemType/{linkedItemId}/{linkedItemTypeInt}")]
        [HttpGet]
		public  List<TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem> GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt) {
			return _service.GetAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId,linkedItemTypeInt);
		}

        [Route("DeleteAccessItem/{id}")]
        [HttpDelete]
		public  void DeleteAccessItem(int id) {
			_service.DeleteAccessItem(id);
		}

        /// <summary>
        /// The LinkedItemType segment is converted by Web API from either the enum member name or
        /// its numeric value.
        /// </summary>
        [Route("DeleteAccessItemsByLinkedItemIdAndLinkedItemType/{linkedItemId}/{linkedItemType}/{userId}")]
        [HttpDelete]
		public  void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType, int userId) {
			_service.DeleteAccessItemsByLinkedItemIdAndLinkedItemType(linkedItemId,linkedItemType,userId);
		}

		/// <summary>
		/// [FromBody] on the class makes any action parameter of this type bind from the request
		/// body; the default JSON formatter fills public fields and auto-properties alike, so the
		/// mix here behaves the same and only the names must match the JSON keys.
		/// </summary>
		[FromBody]
		public class AddAccessItemArgs {
			public AccessStatus accessStatus { get; set; }
			public AccessItemModel[] accessUsers { get; set; }
			public LinkedItemType linkedItemType { get; set; }
			public int linkedItemId;
			public DateTime createdDate;
			public string comment { get; set; }
			public int updatedBy;
			public DateTime updatedDate;
			public DateTime? settedAccessAvailable;
			public int? viewAvaialbleHours;
		}

        [Route("AddAccessItem")]
        [HttpPost]
		public  void AddAccessItem([FromBody]AddAccessItemArgs body) {
			_service.AddAccessItem(body.accessStatus,body.accessUsers,body.linkedItemType,body.linkedItemId,body.createdDate,body.comment,body.updatedBy,body.updatedDate,body.settedAccessAvailable,body.viewAvaialbleHours);
		}

		/// <summary>
		/// It has the same members as AddAccessItemArgs; only the service method that receives them
		/// differs.
		/// </summary>
		[FromBody]
		public class AddAccessItemIfNotExistsArgs {
			public AccessStatus accessStatus { get; set; }
			public AccessItemModel[] accessUsers { get; set; }
			public LinkedItemType linkedItemType { get; set; }
			public int linkedItemId;
			public DateTime createdDate;
			public string comment { get; set; }
			public int updatedBy;
			public DateTime updatedDate;
			public DateTime? settedAccessAvailable;
			public int? viewAvaialbleHours;
		}

        [Route("AddAccessItemIfNotExists")]
        [HttpPost]
		public  void AddAccessItemIfNotExists([FromBody]AddAccessItemIfNotExistsArgs body) {
			_service.AddAccessItemIfNotExists(body.accessStatus,body.accessUsers,body.linkedItemType,body.linkedItemId,body.createdDate,body.comment,body.updatedBy,body.updatedDate,body.settedAccessAvailable,body.viewAvaialbleHours);
		}

		[FromBody]
		public class DeleteAccessItemByUserIdArgs {
			public int updatedBy;
			public AccessItemModel[] accessUsers { get; set; }
			public LinkedItemType linkedItemType { get; set; }
			public int linkedItemId;
		}

        /// <summary>
        /// It uses POST rather than DELETE because the body must carry the accessUsers array.
        /// </summary>
        [Route("DeleteAccessItemByUserId")]
        [HttpPost]
		public  void DeleteAccessItemByUserId([FromBody]DeleteAccessItemByUserIdArgs body) {
			_service.DeleteAccessItemByUserId(body.updatedBy,body.accessUsers,body.linkedItemType,body.linkedItemId);
		}

		[FromBody]
		public class UpdateAccessItemArgs {
			public int id;
			public LinkedItemType linkedItemType { get; set; }
			public int linkedItemId;
			public DateTime createdDate;
			public AccessStatus accessStatus { get; set; }
			public int accessUserId;
			public string comment { get; set; }
			public int updatedBy;
			public DateTime updatedDate;
			public DateTime? settedAccessAvailable;
			public int? viewAvaialbleHours;
		}

        [Route("UpdateAccessItem")]
        [HttpPost]
		public  void UpdateAccessItem([FromBody]UpdateAccessItemArgs body) {
			_service.UpdateAccessItem(body.id,body.linkedItemType,body.linkedItemId,body.createdDate,body.accessStatus,body.accessUserId,body.comment,body.updatedBy,body.updatedDate,body.settedAccessAvailable,body.viewAvaialbleHours);
		}

		[FromBody]
		public class RequestAccessArgs {
			public int id;
			public LinkedItemType linkedItemType { get; set; }
			public int requestAccessUserId;
			public int selectedUserId;
			public int currentUserId;
			public AccessStatus accessStatus { get; set; }
			public string confirmPageUrl { get; set; }
			public DateTime updatedDate;
		}

        [Route("RequestAccess")]
        [HttpPost]
		public  void RequestAccess([FromBody]RequestAccessArgs body) {
			// confirmPageUrl is forwarded exactly as the client sent it, with no check here.
			_service.RequestAccess(body.id,body.linkedItemType,body.requestAccessUserId,body.selectedUserId,body.currentUserId,body.accessStatus,body.confirmPageUrl,body.updatedDate);
		}

		[FromBody]
		public class AlbumRequestAccessArgs {
			public int albumId;
			public int requestAccessUserId;
			public int selectedUserId;
			public int currentUserId;
			public AccessStatus accessStatus { get; set; }
			public string confirmPageUrl { get; set; }
			public DateTime updatedDate;
		}

        [Route("AlbumRequestAccess")]
        [HttpPost]
		public  void AlbumRequestAccess([FromBody]AlbumRequestAccessArgs body) {
			_service.AlbumRequestAccess(body.albumId,body.requestAccessUserId,body.selectedUserId,body.currentUserId,body.accessStatus,body.confirmPageUrl,body.updatedDate);
		}

		[FromBody]
		public class GetInfoForConfirmationArgs {
			public int accessItemId;
			public int requestAccessUserId;
			public int currentUserId;
			public LinkedItemType linkedItemType { get; set; }
		}

        /// <summary>
        /// A read that still uses POST, because its four inputs come in a body.
        /// </summary>
        [Route("GetInfoForConfirmation")]
        [HttpPost]
		public  TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmModel GetInfoForConfirmation([FromBody]GetInfoForConfirmationArgs body) {
			return _service.GetInfoForConfirmation(body.accessItemId,body.requestAccessUserId,body.currentUserId,body.linkedItemType);
		}

		[FromBody]
		public class ConfirmRequestArgs {
			public int accessItemId;
			public int currentUserId;
			public int requestAccessUserId;
			public ConfirmAccessRequestItem confirmAccessRequestItem { get; set; }
			public LinkedItemType linkedItemType { get; set; }
			public string comment { get; set; }
			public string viewItemUrl { get; set; }
			public DateTime updatedDate;
			public DateTime? settedAccessAvailable;
			public int? viewAvaialbleHours;
			/// <summary>
			/// The initializer keeps addToLog true when the JSON omits it, because the formatter
			/// only sets members present in the body; CanViewItemArgs.addToLog has no initializer
			/// and defaults to false when omitted.
			/// </summary>
			[OptionalField]
			[DefaultFieldValue(true)]
			public bool addToLog = true;
		}

        [Route("ConfirmRequest")]
        [HttpPost]
		public  void ConfirmRequest([FromBody]ConfirmRequestArgs body) {
			_service.ConfirmRequest(body.accessItemId,body.currentUserId,body.requestAccessUserId,body.confirmAccessRequestItem,body.linkedItemType,body.comment,body.viewItemUrl,body.updatedDate,body.settedAccessAvailable,body.viewAvaialbleHours,body.addToLog);
		}

		[FromBody]
		public class CanViewItemArgs {
			public int currentUserId;
			public TagType tagType { get; set; }
			public int tagTypeId;
			public int linkedItemId;
			public int viewAvailableHours;
			public bool addToLog;
			public LinkedItemType linkedItemType { get; set; }
		}

        [Route("CanViewItem")]
        [HttpPost]
		public  bool CanViewItem([FromBody]CanViewItemArgs body) {
			// The service takes linkedItemType before addToLog, the reverse of their order in
			// CanViewItemArgs. Binding goes by name, so the class order has no effect, but this
			// call must keep the service's order.
			return _service.CanViewItem(body.currentUserId,body.tagType,body.tagTypeId,body.linkedItemId,body.viewAvailableHours,body.linkedItemType,body.addToLog);
		}

        /// <summary>
        /// The service's list of ids is returned as a JSON array, and an empty list serializes as
        /// [].
        /// </summary>
        [Route("GetAuthorizers/{itemUserId}")]
        [HttpGet]
		public  List<int> GetAuthorizers(int itemUserId) {
			return _service.GetAuthorizers(itemUserId);
		}
		
	}
}
