namespace TalleRex.EnterpriseServer.WebServices {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Http;
    using TalleRex.Core.Web;

    
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DesignerCategoryAttribute("")]
    [ToolboxItemAttribute(false)]
    [DebuggerStepThroughAttribute]
    [System.Web.Http.RoutePrefixAttribute("esTaggedItems")]
    [SecurityPolicy("ServerPolicy")]
    public class esTaggedItemsController : ApiController {
        private esTaggedItems _service = new esTaggedItems();


        [HttpGetAttribute()]
        [RouteAttribute("GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId/{linkedItemId}/{tagType}/{tagTypeId}")]
        public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(int linkedItemId, int tagType, int tagTypeId) {
            return _service.GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(linkedItemId, tagType, tagTypeId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetTaggedItemModel/{linkedItemId}/{tagType}/{tagTypeId}")]
        public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItemModel GetTaggedItemModel(int linkedItemId, int tagType, int tagTypeId) {
            return _service.GetTaggedItemModel(linkedItemId, tagType, tagTypeId);
        }


        [HttpDeleteAttribute()]
        [RouteAttribute("DeleteTaggedItemsByLinkedItemIdAndLinkedItemType/{linkedItemId}/{linkedItemType}")]
        public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType) {
            _service.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
        }

        [FromBodyAttribute()]
        public class AddTaggedItemArgs {
            public int userId;
            public int tagType;
            public int tagTypeId;
            public int linkedItemType;
            public int linkedItemId;
            public System.DateTime createdDate;
            public string tagTypeName { get; set; }
        }

        [HttpPostAttribute()]
        [RouteAttribute("AddTaggedItem")]
        public void AddTaggedItem([FromBodyAttribute()] AddTaggedItemArgs body) {
            _service.AddTaggedItem(body.userId, body.tagType, body.tagTypeId, body.linkedItemType, body.linkedItemId, body.createdDate, body.tagTypeName);
        }

        [FromBodyAttribute()]
        public class GetTagsDataByLinkedTypeAndTagTypeArgs {
            public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType { get; set; }
            public TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType { get; set; }
            public bool isServerAdmin;
            public int userId;
            public bool loadForOrganization;
            public int itemId;
        }

        [HttpPostAttribute()]
        [RouteAttribute("GetTagsDataByLinkedTypeAndTagType")]
        public TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] GetTagsDataByLinkedTypeAndTagType([FromBodyAttribute()] GetTagsDataByLinkedTypeAndTagTypeArgs body) {
            return _service.GetTagsDataByLinkedTypeAndTagType(body.linkedItemType, body.tagType, body.isServerAdmin, body.userId, body.loadForOrganization, body.itemId);
        }


        [HttpGetAttribute()]
        [RouteAttribute("GetTaggedItemsByLinkedItemIdAndLinkedItemType/{linkedItemId}/{linkedItemType}")]
        public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem[] GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType) {
            return _service.GetTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
        }

        [FromBodyAttribute()]
        public class AddTaggedItemIfNotExistsArgs {
            public TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType { get; set; }
            public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType { get; set; }
            public string tagTypeName { get; set; }
            public int userId;
            public int tagTypeId;
            public int linkedItemId;
            public System.DateTime createdDate;
        }

        [HttpPostAttribute()]
        [RouteAttribute("AddTaggedItemIfNotExists")]
        public void AddTaggedItemIfNotExists([FromBodyAttribute()] AddTaggedItemIfNotExistsArgs body) {
            _service.AddTaggedItemIfNotExists(body.userId, body.tagType, body.tagTypeId, body.linkedItemType, body.linkedItemId, body.createdDate, body.tagTypeName);
        }

        [FromBodyAttribute()]
        public class DeleteTaggedItemsArgs {
            public TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType { get; set; }
            public int tagTypeId;
            public TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType { get; set; }
            public int linkedItemId;
        }

        [HttpPostAttribute()]
        [RouteAttribute("DeleteTaggedItems")]
        public void DeleteTaggedItems([FromBodyAttribute()] DeleteTaggedItemsArgs body) {
            _service.DeleteTaggedItems(body.tagType, body.tagTypeId, body.linkedItemType, body.linkedItemId);
        }
    }
}
