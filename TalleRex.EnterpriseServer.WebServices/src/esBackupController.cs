namespace TalleRex.EnterpriseServer.WebServices
{
    using Core = TalleRex.EnterpriseServer;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Http;
    using System.Web.Services;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Http.RoutePrefixAttribute("esBackup")]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    public class esBackupController : ApiController
    {

        private esBackup _service = new esBackup();

        [System.Web.Http.FromBody]
        public class GetBackupContentSummaryArgs
        {
            public int userId;
            public int packageId;
            public int serviceId;
            public int serverId;
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetBackupContentSummary")]
        public Core.KeyValueBunch GetBackupContentSummary([System.Web.Http.FromBody] GetBackupContentSummaryArgs body)
        {
            return _service.GetBackupContentSummary(body.userId, body.packageId, body.serviceId, body.serverId);
        }

        [System.Web.Http.FromBody]
        public class BackupArgs
        {
            public bool async;
            public string taskId { get; set; }
            public int userId;
            public int packageId;
            public int serviceId;
            public int serverId;
            public string backupFileName { get; set; }
            public int storePackageId;
            public string storePackageFolder { get; set; }
            public string storeServerFolder { get; set; }
            public bool deleteTempBackup;
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Backup")]
        [Core.MethodAccess("Servers", Core.RoleAccessType.Read)]
        public int Backup([System.Web.Http.FromBody] BackupArgs body)
        {
            return _service.Backup(body.async, body.taskId, body.userId, body.packageId, body.serviceId, body.serverId, body.backupFileName, body.storePackageId, body.storePackageFolder, body.storeServerFolder, body.deleteTempBackup);
        }

        [System.Web.Http.FromBody]
        public class RestoreArgs
        {
            public bool async;
            public string taskId { get; set; }
            public int userId;
            public int packageId;
            public int serviceId;
            public int serverId;
            public string storePackageBackupPath { get; set; }
            public int storePackageId;
            public string storeServerBackupPath { get; set; }
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("Restore")]
        [Core.MethodAccess("SpaceHome", Core.RoleAccessType.Read)]
        public int Restore([System.Web.Http.FromBody] RestoreArgs body)
        {
            return _service.Restore(body.async, body.taskId, body.userId, body.packageId, body.serviceId, body.serverId, body.storePackageId, body.storePackageBackupPath, body.storeServerBackupPath);
        }
    }
}
