namespace TalleRex.EnterpriseServer {
    using System;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://smbsaas/TalleRex/enterpriseserver/", Name="esStorageSpaces")]
    public interface IesStorageSpacesContract {
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpaceLevelPaged GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpaceLevel GetStorageSpaceLevelById(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool CheckIsStorageSpacePathInUse(int serverId, string path, int currentServiceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult SaveStorageSpaceLevel(TalleRex.Providers.StorageSpaces.StorageSpaceLevel level, ResourceGroupInfo[] groups);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpaceFolder[] GetStorageSpaceFoldersByStorageSpaceId(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        ResourceGroupInfo[] GetLevelResourceGroups(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject SaveLevelResourceGroups(int levelId, ResourceGroupInfo[] newGroups);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject RemoveStorageSpaceLevel(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpacesPaged GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpace[] GetStorageSpacesByLevelId(int levelId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpace GetStorageSpaceById(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult SaveStorageSpace(TalleRex.Providers.StorageSpaces.StorageSpace space);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject RemoveStorageSpace(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.OS.SystemFile[] GetDriveLetters(int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.OS.SystemFile[] GetSystemSubFolders(int serviceId, string path);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.StorageSpaceFolder GetStorageSpaceFolderById(int folderId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject UpdateStorageSpaceNotifications(int storageSpaceFolderId, string administratorEmail, System.Nullable<int> limitPercent, int storageSpaceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void DeleteFile(int storageSpaceFolderId, string path);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.OS.SystemFile GetFileInfo(int storageSpaceFolderId, string path);
        
        [System.ServiceModel.OperationContractAttribute()]
        ServiceInfo[] GetStorageVolumesSupportedServices();
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.S2D.StoragePool GetSuitableStoragePool(int serviceId, string remoteServer);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool TestRemoteConnection(int serviceId, string remoteServer);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool TestPoolName(int serviceId, string remoteServer, string poolName);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsFileServer(int serviceId, string remoteServer, string fileServer);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.S2D.StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool IsParityResiliencySupported(int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.S2D.StorageVolume GetStorageVolumeById(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.StorageSpaces.S2D.Volume[] GetStorageVolumeForImport(int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult CreateStorageVolume(TalleRex.Providers.StorageSpaces.S2D.StorageVolume volume);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult RenameStorageVolume(int id, string newName);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult RemoveStorageVolume(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.StorageSpaces.StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.EnterpriseServer.Base.StorageSpaces.StorageTiersInfo GetStorageTiersInfo(int serviceId);
    }
}
