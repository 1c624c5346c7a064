namespace TalleRex.EnterpriseServer {
    using TalleRex.Core.Web;
    using System.Xml.Serialization;
    using System.Runtime.CompilerServices;
    using System.Web.Services;
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using TalleRex.EnterpriseServer.Base.Documentation.Access;
    using TalleRex.EnterpriseServer.Base.Documentation.Confirmation;
    using TalleRex.EnterpriseServer.Base.Documentation.Tags;
    using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esAccessItems")]
    public interface IesAccessItemsContract {
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem GetAccessItemById(int id);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItem[] GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt);

        [System.ServiceModel.OperationContractAttribute()]
        void DeleteAccessItem(int id);

        [System.ServiceModel.OperationContractAttribute()]
        void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int userId);

        [System.ServiceModel.OperationContractAttribute()]
        void AddAccessItem(TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours);

        [System.ServiceModel.OperationContractAttribute()]
        void AddAccessItemIfNotExists(TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours);

        [System.ServiceModel.OperationContractAttribute()]
        void DeleteAccessItemByUserId(int updatedBy, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessItemModel[] accessUsers, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId);

        [System.ServiceModel.OperationContractAttribute()]
        void UpdateAccessItem(int id, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, int accessUserId, string comment, int updatedBy, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours);

        [System.ServiceModel.OperationContractAttribute()]
        void RequestAccess(int id, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int requestAccessUserId, int selectedUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, string confirmPageUrl, System.DateTime updatedDate);

        [System.ServiceModel.OperationContractAttribute()]
        void AlbumRequestAccess(int albumId, int requestAccessUserId, int selectedUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus accessStatus, string confirmPageUrl, System.DateTime updatedDate);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmModel GetInfoForConfirmation(int accessItemId, int requestAccessUserId, int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType);

        [System.ServiceModel.OperationContractAttribute()]
        void ConfirmRequest(int accessItemId, int currentUserId, int requestAccessUserId, TalleRex.EnterpriseServer.Base.Documentation.Confirmation.ConfirmAccessRequestItem confirmAccessRequestItem, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, string comment, string viewItemUrl, System.DateTime updatedDate, System.Nullable<System.DateTime> settedAccessAvailable, System.Nullable<int> viewAvaialbleHours, bool addToLog=true);

        [System.ServiceModel.OperationContractAttribute()]
        bool CanViewItem(int currentUserId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, int linkedItemId, int viewAvailableHours, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, bool addToLog);

        [System.ServiceModel.OperationContractAttribute()]
        int[] GetAuthorizers(int itemUserId);
    }
}
