using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Providers.OS;
using TalleRex.Providers.SharePoint;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Core.Web;


namespace TalleRex.EnterpriseServer.WebServices
{
  /// <summary>
  /// Summary description for SharePointServers
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
  [DebuggerStepThrough()]
  [DesignerCategoryAttribute("")]
  [ToolboxItem(false)]
  [RoutePrefix("esSharePointServers")]
  [SecurityPolicy("ServerPolicy")]
  public class esSharePointServersController : ApiController
  {

    private esSharePointServers _service = new esSharePointServers();

    [FromBody]
    public class GetRawSharePointSitesPagedArgs
    {
      public int packageId;
      public string filterColumn {get; set;}
      public string filterValue {get; set;}
      public string sortColumn {get; set;}
      public int startRow;
      public int maximumRows;
    }

    [Route("GetRawSharePointSitesPaged")]
    [HttpPost]
    public DataSet GetRawSharePointSitesPaged([FromBody] GetRawSharePointSitesPagedArgs body)
    {
      return _service.GetRawSharePointSitesPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
    }

    [Route("GetSharePointSites/{packageId}/{recursive}")]
    [HttpGet]
    public List<SharePointSite> GetSharePointSites(int packageId, bool recursive)
    {
      return _service.GetSharePointSites(packageId, recursive);
    }

    [Route("GetSharePointSite/{itemId}")]
    [HttpGet]
    public SharePointSite GetSharePointSite(int itemId)
    {
      return _service.GetSharePointSite(itemId);
    }

    [Route("AddSharePointSite")]
    [HttpPost]
    public int AddSharePointSite([FromBody] SharePointSite item)
    {
      return _service.AddSharePointSite(item);
    }

    [Route("DeleteSharePointSite/{itemId}")]
    [HttpDelete]
    public int DeleteSharePointSite(int itemId)
    {
      return _service.DeleteSharePointSite(itemId);
    }

    [FromBody]
    public class BackupVirtualServerArgs
    {
      public int itemId;
      public string fileName {get; set;}
      public bool zipBackup;
      public bool download;
      public string folderName {get; set;}
    }

    [Route("BackupVirtualServer")]
    [HttpPost]
    public string BackupVirtualServer([FromBody] BackupVirtualServerArgs body)
    {
      return _service.BackupVirtualServer(body.itemId, body.fileName, body.zipBackup, body.download, body.folderName);
    }

    [FromBody]
    public class GetSharePointBackupBinaryChunkArgs
    {
      public int itemId;
      public string path {get; set;}
      public int offset;
      public int length;
    }

    [Route("GetSharePointBackupBinaryChunk")]
    [HttpPost]
    public byte[] GetSharePointBackupBinaryChunk([FromBody] GetSharePointBackupBinaryChunkArgs body)
    {
      return _service.GetSharePointBackupBinaryChunk(body.itemId, body.path, body.offset, body.length);
    }

    [FromBody]
    public class AppendSharePointBackupBinaryChunkArgs
    {
      public int itemId;
      public string fileName {get; set;}
      public string path {get; set;}
      public byte[] chunk {get; set;}
    }

    [Route("AppendSharePointBackupBinaryChunk")]
    [HttpPost]
    public string AppendSharePointBackupBinaryChunk([FromBody] AppendSharePointBackupBinaryChunkArgs body)
    {
      return _service.AppendSharePointBackupBinaryChunk(body.itemId, body.fileName, body.path, body.chunk);
    }

    [FromBody]
    public class RestoreVirtualServerArgs
    {
      public int itemId;
      public string uploadedFile {get; set;}
      public string packageFile {get; set;}
    }

    [Route("RestoreVirtualServer")]
    [HttpPost]
    public int RestoreVirtualServer([FromBody] RestoreVirtualServerArgs body)
    {
      return _service.RestoreVirtualServer(body.itemId, body.uploadedFile, body.packageFile);
    }

    [Route("GetInstalledWebParts/{itemId}")]
    [HttpGet]
    public string[] GetInstalledWebParts(int itemId)
    {
      return _service.GetInstalledWebParts(itemId);
    }

    [FromBody]
    public class InstallWebPartsPackageArgs
    {
      public int itemId;
      public string uploadedFile {get; set;}
      public string packageFile {get; set;}
    }

    [Route("InstallWebPartsPackage")]
    [HttpPost]
    public int InstallWebPartsPackage([FromBody] InstallWebPartsPackageArgs body)
    {
      return _service.InstallWebPartsPackage(body.itemId, body.uploadedFile, body.packageFile);
    }

    [Route("DeleteWebPartsPackage/{itemId}/{packageName}")]
    [HttpDelete]
    public int DeleteWebPartsPackage(int itemId, string packageName)
    {
      return _service.DeleteWebPartsPackage(itemId, packageName);
    }

    [FromBody]
    public class GetRawSharePointUsersPagedArgs
    {
      public int packageId;
      public string filterColumn {get; set;}
      public string filterValue {get; set;}
      public string sortColumn {get; set;}
      public int startRow;
      public int maximumRows;
    }

    [Route("GetRawSharePointUsersPaged")]
    [HttpPost]
    public DataSet GetRawSharePointUsersPaged([FromBody] GetRawSharePointUsersPagedArgs body)
    {
      return _service.GetRawSharePointUsersPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
    }

    [Route("GetSharePointUsers/{packageId}/{recursive}")]
    [HttpGet]
    public List<SystemUser> GetSharePointUsers(int packageId, bool recursive)
    {
      return _service.GetSharePointUsers(packageId, recursive);
    }

    [Route("GetSharePointUser/{itemId}")]
    [HttpGet]
    public SystemUser GetSharePointUser(int itemId)
    {
      return _service.GetSharePointUser(itemId);
    }

    [Route("AddSharePointUser")]
    [HttpPost]
    public int AddSharePointUser([FromBody] SystemUser item)
    {
      return _service.AddSharePointUser(item);
    }

    [Route("UpdateSharePointUser")]
    [HttpPatch]
    public int UpdateSharePointUser([FromBody] SystemUser item)
    {
      return _service.UpdateSharePointUser(item);
    }

    [Route("DeleteSharePointUser/{itemId}")]
    [HttpDelete]
    public int DeleteSharePointUser(int itemId)
    {
      return _service.DeleteSharePointUser(itemId);
    }

    [FromBody]
    public class GetRawSharePointGroupsPagedArgs
    {
      public int packageId;
      public string filterColumn {get; set;}
      public string filterValue {get; set;}
      public string sortColumn {get; set;}
      public int startRow;
      public int maximumRows;
    }

    [Route("GetRawSharePointGroupsPaged")]
    [HttpPost]
    public DataSet GetRawSharePointGroupsPaged([FromBody] GetRawSharePointGroupsPagedArgs body)
    {
      return _service.GetRawSharePointGroupsPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
    }

    [Route("GetSharePointGroups/{packageId}/{recursive}")]
    [HttpGet]
    public List<SystemGroup> GetSharePointGroups(int packageId, bool recursive)
    {
      return _service.GetSharePointGroups(packageId, recursive);
    }

    [Route("GetSharePointGroup/{itemId}")]
    [HttpGet]
    public SystemGroup GetSharePointGroup(int itemId)
    {
      return _service.GetSharePointGroup(itemId);
    }

    [Route("AddSharePointGroup")]
    [HttpPost]
    public int AddSharePointGroup([FromBody] SystemGroup item)
    {
      return _service.AddSharePointGroup(item);
    }

    [Route("UpdateSharePointGroup")]
    [HttpPatch]
    public int UpdateSharePointGroup([FromBody] SystemGroup item)
    {
      return _service.UpdateSharePointGroup(item);
    }

    [Route("DeleteSharePointGroup/{itemId}")]
    [HttpDelete]
    public int DeleteSharePointGroup(int itemId)
    {
      return _service.DeleteSharePointGroup(itemId);
    }
  }
}
