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
    [RoutePrefix("esHostedSharePointServersEnt")]
    [SecurityPolicy("ServerPolicy")]
    public class esHostedSharePointServersEntController : ApiController
    {
    esHostedSharePointServersEnt _service = new esHostedSharePointServersEnt();
        [FromBody()]
        public class Enterprise_GetSiteCollectionsPagedArgs
        {
            public int packageId;
            public int organizationId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("Enterprise_GetSiteCollectionsPaged")]
        [HttpPost()]
        public TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollectionListPaged Enterprise_GetSiteCollectionsPaged([FromBody]Enterprise_GetSiteCollectionsPagedArgs body)
        {
            return _service.Enterprise_GetSiteCollectionsPaged(body.packageId, body.organizationId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("Enterprise_GetSupportedLanguages/{packageId}")]
        [HttpGet()]
        public int[] Enterprise_GetSupportedLanguages(int packageId)
        {
            return _service.Enterprise_GetSupportedLanguages(packageId);
        }

        [Route("Enterprise_GetSiteCollections/{packageId}/{recursive}")]
        [HttpGet()]
        public List<TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollection> Enterprise_GetSiteCollections(int packageId, bool recursive)
        {
            return _service.Enterprise_GetSiteCollections(packageId, recursive);
        }
        [FromBody()]
        public class Enterprise_SetStorageSettingsArgs
        {
            public int itemId;
            public int maxStorage;
            public int warningStorage;
            public bool applyToSiteCollections;
        }

        [Route("Enterprise_SetStorageSettings")]
        [MethodAccess("SpaceExchangeServer", "sharepoint_enterprise_storage_settings", RoleAccessType.Full)]
        [HttpPost()]
        public int Enterprise_SetStorageSettings([FromBody]Enterprise_SetStorageSettingsArgs body)
        {
            return _service.Enterprise_SetStorageSettings(body.itemId, body.maxStorage, body.warningStorage, body.applyToSiteCollections);
        }

        [Route("Enterprise_GetSiteCollection/{itemId}")]
        [HttpGet()]
        [MethodAccess("SpaceExchangeServer", "sharepoint_enterprise_sitecollections", RoleAccessType.List)]
        public TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollection Enterprise_GetSiteCollection(int itemId)
        {
            return _service.Enterprise_GetSiteCollection(itemId);
        }

        [Route("Enterprise_GetSiteCollectionByDomain/{organizationId}")]
        [HttpPost()]
        public TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollection Enterprise_GetSiteCollectionByDomain(int organizationId, [FromBody]string domain)
        {
            return _service.Enterprise_GetSiteCollectionByDomain(organizationId, domain);
        }

        [Route("Enterprise_AddSiteCollection")]
        [MethodAccess("SpaceExchangeServer", "sharepoint_enterprise_sitecollections", RoleAccessType.Full)]
        [HttpPost()]
        public int Enterprise_AddSiteCollection([FromBody]TalleRex.Providers.SharePoint.SharePointEnterpriseSiteCollection item)
        {
            return _service.Enterprise_AddSiteCollection(item);
        }

        [Route("Enterprise_DeleteSiteCollection/{itemId}")]
        [HttpGet()]
        [MethodAccess("SpaceExchangeServer", "sharepoint_enterprise_sitecollections", RoleAccessType.Delete)]
        public int Enterprise_DeleteSiteCollection(int itemId)
        {
            return _service.Enterprise_DeleteSiteCollection(itemId);
        }

        [Route("Enterprise_DeleteSiteCollections/{organizationId}")]
        [HttpGet()]
        [MethodAccess("SpaceExchangeServer", "sharepoint_enterprise_sitecollections", RoleAccessType.Delete)]
        public int Enterprise_DeleteSiteCollections(int organizationId)
        {
            return _service.Enterprise_DeleteSiteCollections(organizationId);
        }
        [FromBody()]
        public class Enterprise_BackupSiteCollectionArgs
        {
            public int itemId;
            public bool zipBackup;
            public bool download;
            public string fileName { get; set; }
            public string folderName { get; set; }
        }

        [Route("Enterprise_BackupSiteCollection")]
        [HttpPost()]
        public string Enterprise_BackupSiteCollection([FromBody]Enterprise_BackupSiteCollectionArgs body)
        {
            return _service.Enterprise_BackupSiteCollection(body.itemId, body.fileName, body.zipBackup, body.download, body.folderName);
        }
        [FromBody()]
        public class Enterprise_RestoreSiteCollectionArgs
        {
            public int itemId;
            public string uploadedFile { get; set; }
            public string packageFile { get; set; }
        }

        [Route("Enterprise_RestoreSiteCollection")]
        [HttpPost()]
        public int Enterprise_RestoreSiteCollection([FromBody]Enterprise_RestoreSiteCollectionArgs body)
        {
            return _service.Enterprise_RestoreSiteCollection(body.itemId, body.uploadedFile, body.packageFile);
        }
        [FromBody()]
        public class Enterprise_GetBackupBinaryChunkArgs
        {
            public int itemId;
            public string path { get; set; }
            public int offset;
            public int length;
        }

        [Route("Enterprise_GetBackupBinaryChunk")]
        [HttpPost()]
        public byte[] Enterprise_GetBackupBinaryChunk([FromBody]Enterprise_GetBackupBinaryChunkArgs body)
        {
            return _service.Enterprise_GetBackupBinaryChunk(body.itemId, body.path, body.offset, body.length);
        }
        [FromBody()]
        public class Enterprise_AppendBackupBinaryChunkArgs
        {
            public int itemId;
            public string fileName { get; set; }
            public string path { get; set; }
            public byte[] chunk { get; set; }
        }

        [Route("Enterprise_AppendBackupBinaryChunk")]
        [HttpPost()]
        public string Enterprise_AppendBackupBinaryChunk([FromBody]Enterprise_AppendBackupBinaryChunkArgs body)
        {
            return _service.Enterprise_AppendBackupBinaryChunk(body.itemId, body.fileName, body.path, body.chunk);
        }
        public struct Enterprise_CalculateSharePointSitesDiskSpaceResult
        {
            public TalleRex.Providers.SharePoint.SharePointSiteDiskSpace[] Result;
            
            public int errorCode;
        }

        [Route("Enterprise_CalculateSharePointSitesDiskSpace/{itemId}")]
        [HttpGet()]
        public Enterprise_CalculateSharePointSitesDiskSpaceResult Enterprise_CalculateSharePointSitesDiskSpace(int itemId)
        {
            Enterprise_CalculateSharePointSitesDiskSpaceResult result = new Enterprise_CalculateSharePointSitesDiskSpaceResult();
            result.Result = _service.Enterprise_CalculateSharePointSitesDiskSpace(itemId, out result.errorCode);
            return result;
        }
        [FromBody()]
        public class Enterprise_UpdateQuotaArgs
        {
            public int itemId;
            public int siteCollectionId;
            public int maxSize;
            public int warningSize;
        }

        [Route("Enterprise_UpdateQuota")]
        [HttpPost()]
        public void Enterprise_UpdateQuota([FromBody]Enterprise_UpdateQuotaArgs body)
        {
            _service.Enterprise_UpdateQuota(body.itemId, body.siteCollectionId, body.maxSize, body.warningSize);
        }
    }
}
