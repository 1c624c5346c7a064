/*
 * Exposes create, read and delete operations on tagged items, which link a tag type and tag type
 * id to a linked item id of some linked item type. They are offered as ASMX methods and as WCF
 * REST endpoints that all forward to the static TaggedItemsController. Some methods take the tag
 * and linked item types as plain integers, and others take the TagType and LinkedItemType enums.
 * The class keeps no state between calls.
 */
namespace TalleRex.EnterpriseServer.WebServices
{
    using System;
    using System.ComponentModel;
    using Base.Documentation.Tags;
    using Base.Documentation.TaggedItems;
    using Code.Documentation.TaggedItems;
    using Microsoft.Web.Services3;
    using System.ServiceModel.Activation;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Web.Services;
    using ServiceModel = System.ServiceModel;

    [WebService(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver")]
    [ToolboxItem(false)]
    [PolicyAttribute("ServerPolicy")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class esTaggedItems : WebService
    {
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public TaggedItem GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(int linkedItemId, int tagType, int tagTypeId)
        {
            // The three integers are forwarded in the same order, so swapping tagType and
            // tagTypeId at a call site silently looks up a different item.
            return TaggedItemsController.GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(linkedItemId, tagType, tagTypeId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public TaggedItemModel GetTaggedItemModel(int linkedItemId, int tagType, int tagTypeId)
        {
            return TaggedItemsController.GetTaggedItemModel(linkedItemId, tagType, tagTypeId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType)
        {
            // Removes every tagged item for the given linked item id and type, whatever its tag.
            TaggedItemsController.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType);
        }


        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "POST")]
        public void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            // The integer form has no existence check in this class, unlike
            // AddTaggedItemIfNotExists, which leaves that check to its controller method. The
            // caller supplies createdDate and tagTypeName.
            TaggedItemsController.AddTaggedItem(userId, tagType, tagTypeId, linkedItemType, linkedItemId, createdDate, tagTypeName);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public TagItemModel[] GetTagsDataByLinkedTypeAndTagType(LinkedItemType linkedItemType, TagType tagType, bool isServerAdmin, int userId, bool loadForOrganization, int itemId)
        {
            // All six filter values are forwarded in the order received, and the controller
            // decides how isServerAdmin and loadForOrganization widen or narrow the result.
            return TaggedItemsController.GetTagsDataByLinkedTypeAndTagType(linkedItemType, tagType, isServerAdmin, userId, loadForOrganization, itemId);
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebGet]
        public TaggedItem[] GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, LinkedItemType linkedItemType)
        {
            // The controller's collection is converted to an array so the SOAP and REST
            // serializers get a fixed-size result.
            return TaggedItemsController.GetTaggedItemsByLinkedItemIdAndLinkedItemType(linkedItemId, linkedItemType).ToArray();
        }

        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "POST")]
        public void AddTaggedItemIfNotExists(int userId, TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName)
        {
            TaggedItemsController.AddTaggedItemIfNotExists(userId, tagType, tagTypeId, linkedItemType, linkedItemId, createdDate, tagTypeName);
        }
        
        [WebMethod]
        [ServiceModel.OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void DeleteTaggedItems(TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId)
        {
            // Deletes only the entries matching all four values, unlike the linked-item delete
            // above, which ignores tag type and id.
            TaggedItemsController.DeleteTaggedItems(tagType, tagTypeId, linkedItemType, linkedItemId);
        }
    }
}
