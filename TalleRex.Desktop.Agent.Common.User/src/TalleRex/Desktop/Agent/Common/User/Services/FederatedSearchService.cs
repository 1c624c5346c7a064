/*
 * Keeps a Windows search connector file on the user's desktop in step with the organization's
 * federated search settings. AddCustomSearchConnector reads the settings and deletes the connector
 * named by the folder name stored in user settings on the last run. It then copies the template
 * shipped next to the executable to the desktop under the current folder name.
 * PrepareSearchConnector rewrites that copy as XML, using the query URL from
 * BuildFederatedSearchRequestString. The folder name is saved back afterwards so that the next run
 * can remove the right file after a rename.
 */
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class FederatedSearchService : Singleton<FederatedSearchService>
    {
        /// <summary>
        /// Name of the template in the application base directory; it is copied to the desktop and
        /// never edited in place.
        /// </summary>
        public const string SearchConnectorFile = "SearchConnector.searchConnector-ms";

        private FederatedSearchService() { }

        /// <summary>
        /// With force false, an existing connector for the current folder name is kept while
        /// federated search is enabled; force true always rebuilds it. When search is disabled, the
        /// old connector is deleted and nothing new is written, but the stored folder name is still
        /// updated. Every failure, including failed XML edits, is logged and swallowed.
        /// </summary>
        public void AddCustomSearchConnector(bool force)
        {
            try
            {
                var settings = Singleton<ServiceManagerProvider>.Inst.GetServiceManager().GetOrgSettings();

                if (settings == null)
                {
                    Log.Warn(@"OrganizationDeviceSettings is null please check Service log for details...");
                    return;
                }

                Log.Info($@"Federation Search Enabled = {settings.FederatedSearchEnabled}.");

                var deskTopDir = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                if (Singleton<FileService>.Inst.ExistsFile(GetConnectorName(deskTopDir, settings.FederatedSearchFolderName)))
                {
                    if (settings.FederatedSearchEnabled && !force)
                    {
                        Log.Info($@"Skip recteating {settings.FederatedSearchFolderName} FederatedSearch icon...");
                        return;
                    }
                }

                // This is the name saved on the previous run, not the current one, so a connector
                // left under an old folder name is still found after a rename. Deleting before
                // copying matters when both names match, since otherwise the fresh copy would be
                // the file removed.
                var federatedSearchFolderName = Singleton<UserSettings>.Inst[UserSettingKeys.FederatedSearchFolderName];
                RemoveFederatedSearch(deskTopDir, federatedSearchFolderName);     

                if (settings.FederatedSearchEnabled)
                {
                    var uriCredentialModel = Singleton<UserApiService>.Inst.GetUriCredentialModel(true);
                    var ddsg = AppDomain.CurrentDomain.BaseDirectory + @"\" + SearchConnectorFile;                    
                    var dfd = GetConnectorName(deskTopDir, settings.FederatedSearchFolderName);

                    Log.Info($"Copy file {ddsg} to {dfd}.");
                    // Overwrite is allowed so that a connector already present under the same name
                    // is replaced rather than making the copy throw.
                    File.Copy(ddsg, dfd, true);
                    PrepareSearchConnector(uriCredentialModel, dfd, settings);
                }

                Singleton<UserSettings>.Inst[UserSettingKeys.FederatedSearchFolderName] = settings.FederatedSearchFolderName;
            }
            catch (Exception e)
            {
                Log.Error(e, @"AddCustomSearchConnector");
            }
        }

        /// <summary>
        /// For a desktop path of C:\D and a folder name of Files, this gives
        /// C:\D\Files.searchConnector-ms.
        /// </summary>
        private static string GetConnectorName(string deskTopDir, string federatedSearchFolderName)
        {
            return Path.Combine(deskTopDir, $@"{federatedSearchFolderName}.searchConnector-ms");
        }

        private void RemoveFederatedSearch(string deskTopDir, string federatedSearchFolderName)
        {
            try
            {
                // Empty on the first run, before any name has been stored, so there is nothing to
                // delete.
                if (string.IsNullOrEmpty(federatedSearchFolderName))
                {
                    return;
                }
                Singleton<FileService>.Inst.DeleteFile(GetConnectorName(deskTopDir, federatedSearchFolderName));
            }
            catch (Exception e)
            {
                Log.Error(e, @"RemoveFederatedSearch");
            }
        }

        /// <summary>
        /// 1) Replace URI in the domain element.
        /// 2) Replace text of the OpenSearchShortName property with the folder name.
        /// 3) Replace URI of the OpenSearchQueryTemplate property with the search request.
        /// </summary>
        /// <param name="uriCredentialModel"></param>
        /// <param name="searchConnectorFilePath"></param>
        /// <param name="deviceSettings"></param>
        private void PrepareSearchConnector(UriCredentialModel uriCredentialModel, string searchConnectorFilePath, OrganizationDeviceSettings deviceSettings)
        {
            // Each SetInner call loads, edits and saves the file separately, so the three edits
            // are three full load and save round trips.
            SetInnerText(searchConnectorFilePath, "domain", uriCredentialModel.Uri);
            
            // Wrapping in CDATA keeps the folder name, and later the ampersands and braces of the
            // query URL, from being parsed as markup when assigned as InnerXml.
            var installFolderName = $@"<![CDATA[{deviceSettings.FederatedSearchFolderName}]]>";
            SetInnerXml(searchConnectorFilePath, "property", "name", "OpenSearchShortName", installFolderName);

            var openSearchQueryTemplate = BuildFederatedSearchRequestString(uriCredentialModel);
            var inerXml = $@"<![CDATA[{openSearchQueryTemplate}]]>";
            SetInnerXml(searchConnectorFilePath, "property", "name", "OpenSearchQueryTemplate", inerXml);
        }

        private string BuildFederatedSearchRequestString(UriCredentialModel uriCredentialModel)
        {
            var requestString = $@"{uriCredentialModel.Uri}/api/v2/device/GetFederatedSearchFiles";
            var username = HttpUtility.UrlEncode(uriCredentialModel.Username);
            var encrypedSearchPass = HttpUtility.UrlEncode(Singleton<CryptoService>.Inst.EncryptForAgent(uriCredentialModel.Password));

            // {searchTerms} stays literal; it is the OpenSearch placeholder that the search client
            // fills with the user's query.
            var searchUrl = requestString + "?searchText={searchTerms}&username=" + username + "&password=" + encrypedSearchPass;

            // Appends one pair per drive: obsolete cached mappings as normalized S=U, then cloud
            // folder drives as Id=DriveLetter. Union drops pairs whose key and value both repeat.
            // With one cloud folder whose Id is a and whose letter is X, the URL gains &a=X just
            // before &format=rss.
            searchUrl = Singleton<MapDriveCahceService>.Inst.GetObsolete().Select(x => new KeyValuePair<string, string>(MapDriveServiceHelper.NormalDriveLetter(x.S), MapDriveServiceHelper.NormalDriveLetter(x.U))).Union(Singleton<MapDriveCahceService>.Inst.GetMappedDrives(Model.ClientDriveType.CloudFolder).Select(x => new KeyValuePair<string, string>(x.Id, x.DriveLetter))).Aggregate(searchUrl, (current, drive) => current + $"&{drive.Key}={drive.Value}");

            searchUrl = searchUrl + "&format=rss";

            return searchUrl;
        }

        public void SetInnerText(string path, string tagName, string innerText)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            // Only the first element with the tag changes. If there is none, the indexer yields
            // null and the assignment throws, which AddCustomSearchConnector catches.
            doc.GetElementsByTagName(tagName)[0].InnerText = innerText;
            doc.Save(path);
        }

        public void SetInnerXml(string path, string tagName, string attributeName, string attributeValue, string innerXml)
        {
            var doc = new XmlDocument();
            doc.Load(path);

            foreach (XmlNode node in doc.GetElementsByTagName(tagName))
            {
                // Every element with the tag must carry the attribute; otherwise the indexer
                // returns null and the comparison throws. All matching elements are rewritten, not
                // only the first.
                if (node.Attributes != null && node.Attributes[attributeName].Value == attributeValue)
                {
                    node.InnerXml = innerXml;
                }
            }
            doc.Save(path);
        }
    }
}
