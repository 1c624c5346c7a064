namespace TalleRex.EnterpriseServer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://provider.example/TalleRex/enterpriseserver", Name="esSharePointOnline")]
    public interface IesSharePointOnlineContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckAccessToDefaultSite(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollectionListPaged GetSharePointOnlineSiteCollectionsPaged(
                    int packageId, 
                    int organizationId, 
                    string filterColumn, 
                    string filterValue, 
                    string sortColumn, 
                    int startRow, 
                    int maximumRows);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection GetSharePointOnlineSiteCollection(int itemId, int siteId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int AddSharePointOnlineSiteCollection(int itemId, TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps);
        
        [System.ServiceModel.OperationContractAttribute()]
        int RemoveSharePointOnlineSiteCollection(int itemId, TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[] GetCompanyAdministrators(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int[] GetSharePointOnlineSupportedLanguages(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetSharePpointOnlineStorageSettings(int itemId, int maxStorage, int warningStorage, bool applyToSiteCollections);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpace(int itemId, out int errorCode);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UpdateQuotas(int itemId, int siteCollectionId, int maxStorage, int warningStorage);
        
        [System.ServiceModel.OperationContractAttribute()]
        double GetAvailableUsage(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        double GetTenantStorageQuota(int itemId);
    }
}
