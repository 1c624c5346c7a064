using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

using System.Web.Services;

using SecurityPolicy = TalleRex.Core.Web.SecurityPolicyAttribute;

using System.Web.Http;

using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.WebServices;

namespace TalleRex.EnterpriseServer.WebServices
{
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("")]
    [ToolboxItem(false)]
    [RoutePrefix("esHostedSharePointServers")]
    [SecurityPolicy("ServerPolicy")]
    public class esHostedSharePointServersController : ApiController
    {
    esHostedSharePointServers _service = new esHostedSharePointServers();
        [FromBody()]
        public class GetSiteCollectionsPagedArgs
        {
            public int packageId;
            public int organizationId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetSiteCollectionsPaged")]
        [HttpPost()]
        public TalleRex.Providers.SharePoint.SharePointSiteCollectionListPaged GetSiteCollectionsPaged([FromBody]GetSiteCollectionsPagedArgs body)
        {
            return _service.GetSiteCollectionsPaged(body.packageId, body.organizationId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetSupportedLanguages/{packageId}")]
        [HttpGet()]
        public int[] GetSupportedLanguages(int packageId)
        {
            return _service.GetSupportedLanguages(packageId);
        }

        [Route("GetSiteCollections/{packageId}/{recursive}")]
        [HttpGet()]
        public List<TalleRex.Providers.SharePoint.SharePointSiteCollection> GetSiteCollections(int packageId, bool recursive)
        {
            return _service.GetSiteCollections(packageId, recursive);
        }
        [FromBody()]
        public class SetStorageSettingsArgs
        {
            public int itemId;
            public int maxStorage;
            public int warningStorage;
            public bool applyToSiteCollections;
        }

        [Route("SetStorageSettings")]
        [MethodAccess("SpaceExchangeServer", "sharepoint_storage_settings", RoleAccessType.Full)]
        [HttpPost()]
        public int SetStorageSettings([FromBody]SetStorageSettingsArgs body)
        {
            return _service.SetStorageSettings(body.itemId, body.maxStorage, body.warningStorage, body.applyToSiteCollections);
        }

        [Route("GetSiteCollection/{itemId}")]
        [HttpGet()]
        [MethodAccess("SpaceExchangeServer", "sharepoint_sitecollections", RoleAccessType.List)]
        public TalleRex.Providers.SharePoint.SharePointSiteCollection GetSiteCollection(int itemId)
        {
            return _service.GetSiteCollection(itemId);
        }

        [Route("GetSiteCollectionByDomain/{organizationId}")]
        [HttpPost()]
        public TalleRex.Providers.SharePoint.SharePointSiteCollection GetSiteCollectionByDomain(int organizationId, [FromBody]string domain)
        {
            return _service.GetSiteCollectionByDomain(organizationId, domain);
        }

        [Route("AddSiteCollection")]
        [MethodAccess("SpaceExchangeServer", "sharepoint_sitecollections", RoleAccessType.Full)]
        [HttpPost()]
        public int AddSiteCollection([FromBody]TalleRex.Providers.SharePoint.SharePointSiteCollection item)
        {
            return _service.AddSiteCollection(item);
        }

        [Route("DeleteSiteCollection/{itemId}")]
        [HttpDelete()]
        [MethodAccess("SpaceExchangeServer", "sharepoint_sitecollections", RoleAccessType.Delete)]
        public int DeleteSiteCollection(int itemId)
        {
            return _service.DeleteSiteCollection(itemId);
        }

        [Route("DeleteSiteCollections/{organizationId}")]
        [HttpDelete()]
        [MethodAccess("SpaceExchangeServer", "sharepoint_sitecollections", RoleAccessType.Delete)]
        public int DeleteSiteCollections(int organizationId)
        {
            return _service.DeleteSiteCollections(organizationId);
        }
        [FromBody()]
        public class BackupSiteCollectionArgs
        {
            public int itemId;
            public bool zipBackup;
            public bool download;
            public string fileName { get; set; }
            public string folderName { get; set; }
        }

        [Route("BackupSiteCollection")]
        [HttpPost()]
        public string BackupSiteCollection([FromBody]BackupSiteCollectionArgs body)
        {
            return _service.BackupSiteCollection(body.itemId, body.fileName, body.zipBackup, body.download, body.folderName);
        }
        [FromBody()]
        public class RestoreSiteCollectionArgs
        {
            public int itemId;
            public string uploadedFile { get; set; }
            public string packageFile { get; set; }
        }

        [Route("RestoreSiteCollection")]
        [HttpPost()]
        public int RestoreSiteCollection([FromBody]RestoreSiteCollectionArgs body)
        {
            return _service.RestoreSiteCollection(body.itemId, body.uploadedFile, body.packageFile);
        }
        [FromBody()]
        public class GetBackupBinaryChunkArgs
        {
            public int itemId;
            public string path { get; set; }
            public int offset;
            public int length;
        }

        [Route("GetBackupBinaryChunk")]
        [HttpPost()]
        public byte[] GetBackupBinaryChunk([FromBody]GetBackupBinaryChunkArgs body)
        {
            return _service.GetBackupBinaryChunk(body.itemId, body.path, body.offset, body.length);
        }
        [FromBody()]
        public class AppendBackupBinaryChunkArgs
        {
            public int itemId;
            public string fileName { get; set; }
            public string path { get; set; }
            public byte[] chunk { get; set; }
        }

        [Route("AppendBackupBinaryChunk")]
        [HttpPost()]
        public string AppendBackupBinaryChunk([FromBody]AppendBackupBinaryChunkArgs body)
        {
            return _service.AppendBackupBinaryChunk(body.itemId, body.fileName, body.path, body.chunk);
        }
        public struct CalculateSharePointSitesDiskSpaceResult
        {
            public TalleRex.Providers.SharePoint.SharePointSiteDiskSpace[] Result;
            
            public int errorCode;
        }

        [Route("CalculateSharePointSitesDiskSpace/{itemId}")]
        [HttpGet()]
        public CalculateSharePointSitesDiskSpaceResult CalculateSharePointSitesDiskSpace(int itemId)
        {
            CalculateSharePointSitesDiskSpaceResult result = new CalculateSharePointSitesDiskSpaceResult();
            result.Result = _service.CalculateSharePointSitesDiskSpace(itemId, out result.errorCode);
            return result;
        }
        [FromBody()]
        public class UpdateQuotaArgs
        {
            public int itemId;
            public int siteCollectionId;
            public int maxSize;
            public int warningSize;
        }

        [Route("UpdateQuota")]
        [HttpPost()]
        public void UpdateQuota([FromBody]UpdateQuotaArgs body)
        {
            _service.UpdateQuota(body.itemId, body.siteCollectionId, body.maxSize, body.warningSize);
        }
    }
}
