using System.CodeDom.Compiler;
using System.ServiceModel;

namespace TalleRex.EnterpriseServer {
    [ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esBackup")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesBackupContract {
        
        [OperationContractAttribute]
        KeyValueBunch GetBackupContentSummary(int userId, int packageId, int serviceId, int serverId);
        
        [OperationContractAttribute]
        int Backup(bool async, string taskId, int userId, int packageId, int serviceId, int serverId, string backupFileName, int storePackageId, string storePackageFolder, string storeServerFolder, bool deleteTempBackup);
        
        [OperationContractAttribute]
        int Restore(bool async, string taskId, int userId, int packageId, int serviceId, int serverId, int storePackageId, string storePackageBackupPath, string storeServerBackupPath);
    }
}
