using System.ComponentModel;
using System.Web;
using System.Web.Http;
using TalleRex.Providers.OS;
using TalleRex.Providers.SharePoint;
using TalleRex.Core.Web;
using TalleRex.Providers.Base;

namespace TalleRex.Providers.SharePoint.WebServices
{
	// <summary>
	/// SharePointServer class provides set of methods for managing
	/// SharePoint server.
	/// </summary>
	[DesignerCategory("")]
	[ToolboxItem(false)]
    [RoutePrefix("SharePointServer")]
    [SecurityPolicy("ServerPolicy")]
    [System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThrough]
	public class SharePointServerController: ApiController
	{
		private SharePointServer _service = new SharePointServer();

        [Route("ExtendVirtualServer"), HttpPost]
        public void ExtendVirtualServer([FromBody] SharePointSite site)
        {
			_service.ExtendVirtualServer(site);
		}

        [FromBody]
        public class UnextendVirtualServerArgs
        {
            public string url { get; set; }
            public bool deleteContent;
        }

        [Route("UnextendVirtualServer"), HttpPost]
        public void UnextendVirtualServer([FromBody] UnextendVirtualServerArgs body)
        {
			_service.UnextendVirtualServer(body.url, body.deleteContent);
		}

        [FromBody]
        public class BackupVirtualServerArgs
        {
            public string url { get; set; }
            public string fileName { get; set; }
            public bool zipBackup;
        }

        [Route("BackupVirtualServer"), HttpPost]
        public string BackupVirtualServer([FromBody] BackupVirtualServerArgs body)
        {
            return _service.BackupVirtualServer(body.url, body.fileName, body.zipBackup);
        }

        [FromBody]
        public class RestoreVirtualServerArgs
        {
            public string url { get; set; }
            public string fileName { get; set; }
        }

        [Route("RestoreVirtualServer"), HttpPost]
        public void RestoreVirtualServer([FromBody] RestoreVirtualServerArgs body)
        {
            _service.RestoreVirtualServer(body.url, body.fileName);
		}

        [FromBody]
        public class GetTempFileBinaryChunkArgs
        {
            public string path { get; set; }
            public long offset;
            public int length;
        }

        [Route("GetTempFileBinaryChunk"), HttpPost]
        public byte[] GetTempFileBinaryChunk([FromBody] GetTempFileBinaryChunkArgs body)
        {
            return _service.GetTempFileBinaryChunk(body.path, body.offset, body.length);
		}

        [FromBody]
        public class AppendTempFileBinaryChunkArgs
        {
            public string fileName { get; set; }
            public string path { get; set; }
            public byte[] chunk { get; set; }
        }

        [Route("AppendTempFileBinaryChunk"), HttpPost]
        public string AppendTempFileBinaryChunk([FromBody] AppendTempFileBinaryChunkArgs body)
        {
            return _service.AppendTempFileBinaryChunk(body.fileName, body.path, body.chunk);
		}

        [Route("GetInstalledWebParts"), HttpPost]
        public string[] GetInstalledWebParts([FromBody] string url)
        {
			return _service.GetInstalledWebParts(url);
		}

        [FromBody]
        public class InstallWebPartsPackageArgs
        {
            public string url { get; set; }
            public string packageName { get; set; }
        }

        [Route("InstallWebPartsPackage"), HttpPost]
        public void InstallWebPartsPackage([FromBody] InstallWebPartsPackageArgs body)
        {
            _service.InstallWebPartsPackage(body.url, body.packageName);
		}

        [FromBody]
        public class DeleteWebPartsPackageArgs
        {
            public string url { get; set; }
            public string packageName { get; set; }
        }

        [Route("DeleteWebPartsPackage"), HttpPost]
        public void DeleteWebPartsPackage([FromBody] DeleteWebPartsPackageArgs body)
        {
            _service.DeleteWebPartsPackage(body.url, body.packageName);
		}

        [Route("UserExists/{username}"), HttpGet]
        public bool UserExists(string username)
        {
            return _service.UserExists(username);
		}

        [Route("GetUsers"), HttpGet]
        public string[] GetUsers()
        {
			return _service.GetUsers();
		}

        [Route("GetUser/{username}"), HttpGet]
        public SystemUser GetUser(string username)
        {
            return _service.GetUser(username);
		}

        [Route("CreateUser"), HttpPost]
        public void CreateUser([FromBody] SystemUser user)
        {
			_service.CreateUser(user);
		}

        [Route("UpdateUser"), HttpPost]
        public void UpdateUser([FromBody] SystemUser user)
        {
			_service.UpdateUser(user);
		}

        [FromBody]
        public class ChangeUserPasswordArgs
        {
            public string username { get; set; }
            public string password { get; set; }
        }

        [Route("ChangeUserPassword"), HttpPost]
        public void ChangeUserPassword([FromBody] ChangeUserPasswordArgs body)
        {
            _service.ChangeUserPassword(body.username, body.password);
		}

        [Route("DeleteUser/{username}"), HttpDelete]
        public void DeleteUser(string username)
        {
			_service.DeleteUser(username);
		}

        [Route("GroupExists/{groupName}"), HttpGet]
        public bool GroupExists(string groupName)
        {
            return _service.GroupExists(groupName);
		}

        [Route("GetGroups"), HttpGet]
        public string[] GetGroups()
        {
			return _service.GetGroups();
		}

        [Route("GetGroup/{groupName}"), HttpGet]
        public SystemGroup GetGroup(string groupName)
        {
            return _service.GetGroup(groupName);
		}

        [Route("CreateGroup"), HttpPost]
        public void CreateGroup([FromBody] SystemGroup group)
        {
			_service.CreateGroup(group);
		}

        [Route("UpdateGroup"), HttpPost]
        public void UpdateGroup([FromBody] SystemGroup group)
        {
			_service.UpdateGroup(group);
		}

        [Route("DeleteGroup/{groupName}"), HttpDelete]
        public void DeleteGroup(string groupName)
        {
			_service.DeleteGroup(groupName);
		}
	}
}
