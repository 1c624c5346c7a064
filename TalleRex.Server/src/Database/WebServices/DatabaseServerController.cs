namespace TalleRex.Providers.Database.WebServices
{
    using TalleRex.Providers.Database;
    using TalleRex.Core.Web;
    using System.Web.Http;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefixAttribute("DatabaseServer")]
    public class DatabaseServerController : ApiController
    {
        DatabaseServer _service = new DatabaseServer();
        
        [HttpPost]
		[Route("CheckConnectivity")]
        public bool CheckConnectivity([FromBody] CheckConnectivityArgs body)
        {
            return this._service.CheckConnectivity(body.databaseName, body.username, body.password);
        }
        
        [HttpPost]
		[Route("ExecuteSqlQuery")]
        public System.Data.DataSet ExecuteSqlQuery([FromBody] ExecuteSqlQueryArgs body)
        {
            return this._service.ExecuteSqlQuery(body.databaseName, body.commandText);
        }
        
        [HttpPost]
		[Route("ExecuteSqlNonQuery")]
        public void ExecuteSqlNonQuery([FromBody] ExecuteSqlNonQueryArgs body)
        {
            this._service.ExecuteSqlNonQuery(body.databaseName, body.commandText);
        }
        
        [HttpPost]
		[Route("ExecuteSqlQuerySafe")]
        public System.Data.DataSet ExecuteSqlQuerySafe([FromBody] ExecuteSqlQuerySafeArgs body)
        {
            return this._service.ExecuteSqlQuerySafe(body.databaseName, body.username, body.password, body.commandText);
        }
        
        [HttpPost]
		[Route("ExecuteSqlNonQuerySafe")]
        public void ExecuteSqlNonQuerySafe([FromBody] ExecuteSqlNonQuerySafeArgs body)
        {
            this._service.ExecuteSqlNonQuerySafe(body.databaseName, body.username, body.password, body.commandText);
        }
        
        [HttpGet]
		[Route("DatabaseExists/{databaseName}")]
        public bool DatabaseExists(string databaseName)
        {
            return this._service.DatabaseExists(databaseName);
        }
        
        [HttpGet]
		[Route("GetDatabases")]
        public string[] GetDatabases()
        {
            return this._service.GetDatabases();
        }
        
        [HttpGet]
		[Route("GetDatabase/{databaseName}")]
        public TalleRex.Providers.Database.SqlDatabase GetDatabase(string databaseName)
        {
            return this._service.GetDatabase(databaseName);
        }
        
        [HttpPost]
		[Route("CreateDatabase")]
        public void CreateDatabase([FromBody] TalleRex.Providers.Database.SqlDatabase database)
        {
             this._service.CreateDatabase(database);
        }
        
        [HttpPost]
		[Route("UpdateDatabase")]
        public void UpdateDatabase([FromBody] TalleRex.Providers.Database.SqlDatabase database)
        {
            this._service.UpdateDatabase(database);
        }
        
        [HttpDelete]
		[Route("DeleteDatabase/{databaseName}")]
        public void DeleteDatabase(string databaseName)
        {
            this._service.DeleteDatabase(databaseName);
        }
        
        [HttpGet]
		[Route("TruncateDatabase/{databaseName}")]
        public void TruncateDatabase(string databaseName)
        {
            this._service.TruncateDatabase(databaseName);
        }
        
        [HttpPost]
		[Route("GetTempFileBinaryChunk")]
        public byte[] GetTempFileBinaryChunk([FromBody] GetTempFileBinaryChunkArgs body)
        {
            return this._service.GetTempFileBinaryChunk(body.path, body.offset, body.length);
        }
        
        [HttpPost]
		[Route("AppendTempFileBinaryChunk")]
        public string AppendTempFileBinaryChunk([FromBody] AppendTempFileBinaryChunkArgs body)
        {
            return this._service.AppendTempFileBinaryChunk(body.fileName, body.path, body.chunk);
        }
        
        [HttpGet]
		[Route("BackupDatabase/{databaseName}/{backupName}/{zipBackup}")]
        public string BackupDatabase(string databaseName, string backupName, bool zipBackup)
        {
            return this._service.BackupDatabase(databaseName, backupName, zipBackup);
        }
        
        [HttpPost]
		[Route("RestoreDatabase")]
        public void RestoreDatabase([FromBody] RestoreDatabaseArgs body)
        {
            this._service.RestoreDatabase(body.databaseName, body.fileNames);
        }
        
        [HttpGet]
		[Route("UserExists/{userName}")]
        public bool UserExists(string userName)
        {
            return this._service.UserExists(userName);
        }
        
        [HttpGet]
		[Route("GetUsers")]
        public string[] GetUsers()
        {
            return this._service.GetUsers();
        }
        
        [HttpPost]
		[Route("GetUser")]
        public TalleRex.Providers.Database.SqlUser GetUser([FromBody] GetUserArgs body)
        {
            return this._service.GetUser(body.username, body.databases);
        }
        
        [HttpPost]
		[Route("CreateUser")]
        public void CreateUser([FromBody] CreateUserArgs body)
        {
             this._service.CreateUser(body.user, body.password);
        }
        
        [HttpPost]
		[Route("UpdateUser")]
        public void UpdateUser([FromBody] UpdateUserArgs body)
        {
            this._service.UpdateUser(body.user, body.databases);
        }
        
        [HttpPost]
		[Route("DeleteUser")]
        public void DeleteUser([FromBody] DeleteUserArgs body)
        {
            this._service.DeleteUser(body.username, body.databases);
        }
        
        [HttpPost]
		[Route("ChangeUserPassword")]
        public void ChangeUserPassword([FromBody] ChangeUserPasswordArgs body)
        {
            this._service.ChangeUserPassword(body.username, body.password);
        }

        [FromBody]
        public class CheckConnectivityArgs
        {
            public string databaseName { get; set; }
            public string username { get; set; }
            public string password { get; set; }
        }

        [FromBody]
        public class ExecuteSqlQueryArgs
        {
            public string databaseName { get; set; }
            public string commandText { get; set; }
        }

        [FromBody]
        public class ExecuteSqlNonQueryArgs
        {
            public string databaseName { get; set; }
            public string commandText { get; set; }
        }

        [FromBody]
        public class ExecuteSqlQuerySafeArgs
        {
            public string databaseName { get; set; }
            public string username { get; set; }
            public string password { get; set; }
            public string commandText { get; set; }
        }

        [FromBody]
        public class ExecuteSqlNonQuerySafeArgs
        {
            public string databaseName { get; set; }
            public string username { get; set; }
            public string password { get; set; }
            public string commandText { get; set; }
        }

        [FromBody]
        public class GetTempFileBinaryChunkArgs
        {
            public string path { get; set; }
            public long offset;
            public int length;
        }

        [FromBody]
        public class AppendTempFileBinaryChunkArgs
        {
            public string fileName { get; set; }
            public string path { get; set; }
            public byte[] chunk { get; set; }
        }

        [FromBody]
        public class RestoreDatabaseArgs
        {
            public string databaseName { get; set; }
            public string[] fileNames { get; set; }
        }

        [FromBody]
        public class GetUserArgs
        {
            public string username { get; set; }
            public string[] databases { get; set; }
        }

        [FromBody]
        public class CreateUserArgs
        {
            public SqlUser user;
            public string password { get; set; }
        }

        [FromBody]
        public class UpdateUserArgs
        {
            public SqlUser user;
            public string[] databases { get; set; }
        }

        [FromBody]
        public class DeleteUserArgs
        {
            public string username { get; set; }
            public string[] databases { get; set; }
        }

        [FromBody]
        public class ChangeUserPasswordArgs
        {
            public string username { get; set; }
            public string password { get; set; }
        }
    }
}
