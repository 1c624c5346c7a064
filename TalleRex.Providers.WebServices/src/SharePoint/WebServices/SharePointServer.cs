// The "SharePointServer" service that TalleRex.Server's SharePointServerController creates with `new SharePointServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using TalleRex.Providers.OS;
using TalleRex.Providers.SharePoint;
using TalleRex.Core.Web;
using TalleRex.Providers.Base;

namespace TalleRex.Providers.SharePoint.WebServices
{
    public class SharePointServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.SharePoint.ISharePointServer SharePointServerProvider
        {
            get { return (TalleRex.Providers.SharePoint.ISharePointServer)Provider; }
        }

        public void ExtendVirtualServer(SharePointSite site)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExtendVirtualServer", ProviderSettings.ProviderName);
                SharePointServerProvider.ExtendVirtualServer(site);
                TalleRex.Core.Log.WriteEnd("'{0}' ExtendVirtualServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExtendVirtualServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UnextendVirtualServer(string url, bool deleteContent)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UnextendVirtualServer", ProviderSettings.ProviderName);
                SharePointServerProvider.UnextendVirtualServer(url, deleteContent);
                TalleRex.Core.Log.WriteEnd("'{0}' UnextendVirtualServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UnextendVirtualServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string BackupVirtualServer(string url, string fileName, bool zipBackup)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' BackupVirtualServer", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.BackupVirtualServer(url, fileName, zipBackup);
                TalleRex.Core.Log.WriteEnd("'{0}' BackupVirtualServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' BackupVirtualServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void RestoreVirtualServer(string url, string fileName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RestoreVirtualServer", ProviderSettings.ProviderName);
                SharePointServerProvider.RestoreVirtualServer(url, fileName);
                TalleRex.Core.Log.WriteEnd("'{0}' RestoreVirtualServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RestoreVirtualServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetTempFileBinaryChunk(string path, long offset, int length)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GetTempFileBinaryChunk(path, offset, length);
                TalleRex.Core.Log.WriteEnd("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.AppendTempFileBinaryChunk(fileName, path, chunk);
                TalleRex.Core.Log.WriteEnd("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AppendTempFileBinaryChunk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetInstalledWebParts(string url)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetInstalledWebParts", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GetInstalledWebParts(url);
                TalleRex.Core.Log.WriteEnd("'{0}' GetInstalledWebParts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetInstalledWebParts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void InstallWebPartsPackage(string url, string packageName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InstallWebPartsPackage", ProviderSettings.ProviderName);
                SharePointServerProvider.InstallWebPartsPackage(url, packageName);
                TalleRex.Core.Log.WriteEnd("'{0}' InstallWebPartsPackage", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InstallWebPartsPackage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteWebPartsPackage(string url, string packageName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteWebPartsPackage", ProviderSettings.ProviderName);
                SharePointServerProvider.DeleteWebPartsPackage(url, packageName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteWebPartsPackage", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteWebPartsPackage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool UserExists(string username)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UserExists", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.UserExists(username);
                TalleRex.Core.Log.WriteEnd("'{0}' UserExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UserExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetUsers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsers", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GetUsers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemUser GetUser(string username)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUser", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GetUser(username);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateUser(SystemUser user)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateUser", ProviderSettings.ProviderName);
                SharePointServerProvider.CreateUser(user);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateUser(SystemUser user)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateUser", ProviderSettings.ProviderName);
                SharePointServerProvider.UpdateUser(user);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ChangeUserPassword(string username, string password)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeUserPassword", ProviderSettings.ProviderName);
                SharePointServerProvider.ChangeUserPassword(username, password);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeUserPassword", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeUserPassword", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteUser(string username)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteUser", ProviderSettings.ProviderName);
                SharePointServerProvider.DeleteUser(username);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool GroupExists(string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GroupExists", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GroupExists(groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' GroupExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GroupExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetGroups()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroups", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GetGroups();
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public SystemGroup GetGroup(string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetGroup", ProviderSettings.ProviderName);
                var result = SharePointServerProvider.GetGroup(groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void CreateGroup(SystemGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateGroup", ProviderSettings.ProviderName);
                SharePointServerProvider.CreateGroup(group);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UpdateGroup(SystemGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateGroup", ProviderSettings.ProviderName);
                SharePointServerProvider.UpdateGroup(group);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteGroup(string groupName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteGroup", ProviderSettings.ProviderName);
                SharePointServerProvider.DeleteGroup(groupName);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteGroup", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
