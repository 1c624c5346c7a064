namespace TalleRex.EnterpriseServer {
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver", Name = "esImport")]
    public interface IesImportContract {
        
        [System.ServiceModel.OperationContract]
        TalleRex.Providers.ServiceProviderItemType[] GetImportableItemTypes(int packageId);
        
        [System.ServiceModel.OperationContract]
        string[] GetImportableItems(int packageId, int itemTypeId);
        
        [System.ServiceModel.OperationContract]
        int ImportItems(bool async, string taskId, int packageId, string[] items);
    }
}
