using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Core.Web;
using TalleRex.Providers.Database;

namespace TalleRex.EnterpriseServer.WebServices
{
[DesignerCategory("")]
[TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
[ToolboxItem(false)]
[RoutePrefix("esDatabaseServers")]
[DebuggerStepThrough]
[GeneratedCode("TalleRex", "2.0.0.2586")]
public class esDatabaseServersController : ApiController
{
    private TalleRex.EnterpriseServer.esDatabaseServers _service = new TalleRex.EnterpriseServer.esDatabaseServers();

    [FromBody]
    public class GetRawSqlDatabasesPagedArgs
    {
        public int packageId;
        public string groupName { get; set; }
        public string filterColumn { get; set; }
        public string filterValue { get; set; }
        public string sortColumn { get; set; }
        public int startRow;
        public int maximumRows;
    }

    [Route("GetRawSqlDatabasesPaged")]
    [HttpPost]
	public DataSet GetRawSqlDatabasesPaged([FromBody]GetRawSqlDatabasesPagedArgs body)
	{
        return _service.GetRawSqlDatabasesPaged(body.packageId, body.groupName, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
	}

    [Route("GetSqlDatabases/{packageId}/{groupName}/{recursive}")]
    [HttpGet]
	public List<SqlDatabase> GetSqlDatabases(int packageId, string groupName, bool recursive)
	{
        return _service.GetSqlDatabases(packageId, groupName, recursive);
	}

    [Route("GetSqlDatabase/{itemId}")]
    [HttpGet]
	public SqlDatabase GetSqlDatabase(int itemId)
	{
        return _service.GetSqlDatabase(itemId);
	}

    [Route("AddSqlDatabase/{groupName}")]
    [HttpPost]
	public int AddSqlDatabase([FromBody]SqlDatabase item, string groupName)
	{
        return _service.AddSqlDatabase(item, groupName);
	}

    [Route("UpdateSqlDatabase")]
    [HttpPatch]
	public int UpdateSqlDatabase([FromBody]SqlDatabase item)
	{
        return _service.UpdateSqlDatabase(item);
	}

    [Route("DeleteSqlDatabase/{itemId}")]
    [HttpDelete]
	public int DeleteSqlDatabase(int itemId)
	{
        return _service.DeleteSqlDatabase(itemId);
	}

    [FromBody]
    public class BackupSqlDatabaseArgs
    {
        public int itemId;
        public string backupName { get; set; }
        public bool zipBackup;
        public bool download;
        public string folderName { get; set; }
    }

    [Route("BackupSqlDatabase")]
    [HttpPost]
	public string BackupSqlDatabase([FromBody]BackupSqlDatabaseArgs body)
	{
        return _service.BackupSqlDatabase(body.itemId, body.backupName, body.zipBackup, body.download, body.folderName);
	}

    [FromBody]
    public class GetSqlBackupBinaryChunkArgs
    {
        public int itemId;
        public string path { get; set; }
        public int offset;
        public int length;
    }

    [Route("GetSqlBackupBinaryChunk")]
    [HttpPost]
	public byte[] GetSqlBackupBinaryChunk([FromBody]GetSqlBackupBinaryChunkArgs body)
	{
        return _service.GetSqlBackupBinaryChunk(body.itemId, body.path, body.offset, body.length);
	}

    [FromBody]
    public class AppendSqlBackupBinaryChunkArgs
    {
        public int itemId;
        public string fileName { get; set; }
        public string path { get; set; }
        public byte[] chunk { get; set; }
    }

    [Route("AppendSqlBackupBinaryChunk")]
    [HttpPost]
	public string AppendSqlBackupBinaryChunk([FromBody]AppendSqlBackupBinaryChunkArgs body)
	{
        return _service.AppendSqlBackupBinaryChunk(body.itemId, body.fileName, body.path, body.chunk);
	}

    [FromBody]
    public class RestoreSqlDatabaseArgs
    {
        public int itemId;
        public string[] uploadedFiles { get; set; }
        public string[] packageFiles { get; set; }
    }

    [Route("RestoreSqlDatabase")]
    [HttpPost]
	public int RestoreSqlDatabase([FromBody]RestoreSqlDatabaseArgs body)
	{
        return _service.RestoreSqlDatabase(body.itemId, body.uploadedFiles, body.packageFiles);
	}

    [Route("TruncateSqlDatabase/{itemId}")]
    [HttpGet]
	public int TruncateSqlDatabase(int itemId)
	{
        return _service.TruncateSqlDatabase(itemId);
	}

    [Route("GetDatabaseBrowserConfiguration/{packageId}/{groupName}")]
    [HttpGet]
	public DatabaseBrowserConfiguration GetDatabaseBrowserConfiguration(int packageId, string groupName)
	{
        return _service.GetDatabaseBrowserConfiguration(packageId, groupName);
	}

    [Route("GetDatabaseBrowserLogonScript/{packageId}/{groupName}/{username}")]
    [HttpGet]
	public DatabaseBrowserConfiguration GetDatabaseBrowserLogonScript(int packageId, string groupName, string username)
	{
        return _service.GetDatabaseBrowserLogonScript(packageId, groupName, username);
	}

    [FromBody]
    public class GetRawSqlUsersPagedArgs
    {
        public int packageId;
        public string groupName { get; set; }
        public string filterColumn { get; set; }
        public string filterValue { get; set; }
        public string sortColumn { get; set; }
        public int startRow;
        public int maximumRows;
    }

    [Route("GetRawSqlUsersPaged")]
    [HttpPost]
	public DataSet GetRawSqlUsersPaged([FromBody]GetRawSqlUsersPagedArgs body)
	{
        return _service.GetRawSqlUsersPaged(body.packageId, body.groupName, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
	}

    [Route("GetSqlUsers/{packageId}/{groupName}/{recursive}")]
    [HttpGet]
	public List<SqlUser> GetSqlUsers(int packageId, string groupName, bool recursive)
	{
        return _service.GetSqlUsers(packageId, groupName, recursive);
	}

    [Route("GetSqlUser/{itemId}")]
    [HttpGet]
	public SqlUser GetSqlUser(int itemId)
	{
        return _service.GetSqlUser(itemId);
	}

    [Route("AddSqlUser/{groupName}")]
    [HttpPost]
	public int AddSqlUser([FromBody]SqlUser item, string groupName)
	{
        return _service.AddSqlUser(item, groupName);
	}

    [Route("UpdateSqlUser")]
    [HttpPatch]
	public int UpdateSqlUser([FromBody]SqlUser item)
	{
        return _service.UpdateSqlUser(item);
	}

    [Route("DeleteSqlUser/{itemId}")]
    [HttpDelete]
	public int DeleteSqlUser(int itemId)
	{
        return _service.DeleteSqlUser(itemId);
	}}
}
