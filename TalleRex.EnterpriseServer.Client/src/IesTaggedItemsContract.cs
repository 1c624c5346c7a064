namespace TalleRex.EnterpriseServer {
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;

    using TalleRex.EnterpriseServer.Base.Documentation;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver", Name="esTaggedItems")]
    public interface IesTaggedItemsContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId(int linkedItemId, int tagType, int tagTypeId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItemModel GetTaggedItemModel(int linkedItemId, int tagType, int tagTypeId);

        [System.ServiceModel.OperationContractAttribute()]
        void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType);
        
        [System.ServiceModel.OperationContractAttribute()]
        void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, System.DateTime createdDate, string tagTypeName);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.Tags.TagItemModel[] GetTagsDataByLinkedTypeAndTagType(TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, bool isServerAdmin, int userId, bool loadForOrganization, int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.TaggedItem[] GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType);
    
        [System.ServiceModel.OperationContractAttribute()]
        void AddTaggedItemIfNotExists(int userId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId, System.DateTime createdDate, string tagTypeName);
        
        [System.ServiceModel.OperationContractAttribute()]
        void DeleteTaggedItems(TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId, TalleRex.EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType linkedItemType, int linkedItemId);
    }
}
