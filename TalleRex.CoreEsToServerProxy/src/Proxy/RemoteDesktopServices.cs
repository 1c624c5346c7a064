/*
 * Exposes remote desktop operations (collections, session hosts, remote applications, user
 * sessions, package installs, certificates and group policy) as blocking calls that each forward
 * one request to a remote endpoint. Every public method takes an address from EnviromentHelper,
 * sends a GET or POST through request helpers inherited from ServiceProxy, and runs that task
 * through AsyncHelpers.RunSync so the caller gets the response object directly. Each response is
 * checked the same way: an unsuccessful one becomes a plain Exception carrying its Error text, and
 * a successful one yields its Data, converted with ToBool where the method returns bool. The class
 * holds no fields, so it imposes no order between calls.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using RdsCollection = TalleRex.Providers.Base.RemoteDesktopServices.RdsCollection;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Each method maps to exactly one endpoint. Tenant-scoped methods send organizationId together
    /// with resourceUrl, microsoftLoginUrl and the O365 settings object in the same body as the
    /// operation's own arguments.
    /// </summary>
    public class RemoteDesktopServices : ServiceProxy
    {

        /// <summary>
        /// Posts the organization, the collection and the tenant sign-in values as one anonymous
        /// object. The generic arguments give the response data type first and the body type
        /// second, which is why Data is a string here and is turned into the result by ToBool.
        /// </summary>
        public bool CreateCollection(string organizationId, RdsCollection collection, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            // The property names of the anonymous object are the names the request body is built
            // from. Renaming one changes what the endpoint receives even though the code still
            // compiles.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.CreateCollection, new
            {
                organizationId = organizationId,
                collection = collection,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            // An unsuccessful response of any kind becomes a base Exception whose message is
            // response.Error. Callers can tell failures apart only by that message, not by
            // exception type.
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            // Reached only on success. The bool comes entirely from the string the endpoint
            // returned, passed through the ToBool extension.
            return response.Data.ToBool();
        }

        /// <summary>
        /// Sends the same payload shape as CreateCollection, but through the non-generic overload.
        /// No data is read back, so the caller sees only success or an exception.
        /// </summary>
        public void EditRdsCollectionSettings(string organizationId, RdsCollection collection, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EditRdsCollectionSettings, new
            {
                organizationId = organizationId,
                collection = collection,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The collection object itself is the whole body, with no organization or tenant sign-in
        /// values, unlike the other collection edits in this class.
        /// </summary>
        public void UpdateRdsCollectionCustomSettings(RdsCollection collection)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateRdsCollectionCustomSettings, collection));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// One body carries the profile disk description, the collection name and the enable flag.
        /// The same call both switches the disk on and off, depending on enable.
        /// </summary>
        public void SetRdsCollectionUserProfileDisk(RdsCollectionProfileDisk profileDisk, string collectionName, bool enable)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetRdsCollectionUserProfileDisk, new
            {
                profileDisk = profileDisk,
                collectionName = collectionName,
                enable = enable
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// A GET call: the collection name goes into the address built by
        /// EnviromentHelper.GetRdsUserSessions rather than into a body. On success the deserialized
        /// list is returned with no further processing.
        /// </summary>
        public List<RdsUserSession> GetRdsUserSessions(string collectionName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<RdsUserSession>>(EnviromentHelper.GetRdsUserSessions(collectionName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The server array is sent as the whole body with no wrapper object. Its declared body
        /// type is RdsServer[] rather than dynamic.
        /// </summary>
        public bool AddRdsServersToDeployment(RdsServer[] servers)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, RdsServer[]>(EnviromentHelper.AddRdsServersToDeployment, servers));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Reads one collection by name through a GET address, and returns whatever Data holds
        /// after a successful response.
        /// </summary>
        public RdsCollection GetCollection(string collectionName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<RdsCollection>(EnviromentHelper.GetCollection(collectionName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Besides the collection name and the tenant values, the body carries the servers array,
        /// so the endpoint receives the hosts involved in the same request as the removal.
        /// </summary>
        public bool RemoveCollection(string organizationId, string collectionName, RdsServer[] servers, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.RemoveCollection, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                servers = servers,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Sends the full users array for the collection in one body. The method computes no
        /// additions or removals itself, so how users missing from the array are treated is up to
        /// the endpoint.
        /// </summary>
        public bool SetUsersInCollection(string organizationId, string collectionName, string[] users, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.SetUsersInCollection, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                users = users,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Single-server form: the body key is server and holds one RdsServer. The plural method
        /// below uses the key servers with an array.
        /// </summary>
        public void AddSessionHostServerToCollection(string organizationId, string collectionName, RdsServer server, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.AddSessionHostServerToCollection, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                server = server,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Array form of the call above, posted to its own address. The servers key carries every
        /// host in one request instead of one request per host.
        /// </summary>
        public void AddSessionHostServersToCollection(string organizationId, string collectionName, RdsServer[] servers, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.AddSessionHostServersToCollection, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                servers = servers,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Removes one host. The body shape matches AddSessionHostServerToCollection, and only the
        /// address differs.
        /// </summary>
        public void RemoveSessionHostServerFromCollection(string organizationId, string collectionName, RdsServer server, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.RemoveSessionHostServerFromCollection, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                server = server,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Unlike the add counterpart, this takes a List&lt;RdsServer&gt; rather than an array.
        /// Either shape goes into the servers key of the body.
        /// </summary>
        public void RemoveSessionHostServersFromCollection(string organizationId, string collectionName, List<RdsServer> servers, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.RemoveSessionHostServersFromCollection, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                servers = servers,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Sends the flag and the target server together. One method covers both allowing and
        /// refusing new connections, depending on newConnectionAllowed.
        /// </summary>
        public void SetRDServerNewConnectionAllowed(bool newConnectionAllowed, RdsServer server)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.SetRDServerNewConnectionAllowed, new
            {
                newConnectionAllowed = newConnectionAllowed,
                server = server
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// A read sent as a POST: the server name array goes in the body, and the response data is
        /// deserialized straight into a List&lt;string&gt; that is returned on success.
        /// </summary>
        public List<string> GetRemoteInstalledPrograms(string collectionName, string[] servers)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<string>, dynamic>(EnviromentHelper.GetRemoteInstalledPrograms, new
            {
                collectionName = collectionName,
                servers = servers
            }));

            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// GET with the collection name inside the address. The list of StartMenuApp items is
        /// returned as delivered.
        /// </summary>
        public List<StartMenuApp> GetAvailableRemoteApplications(string collectionName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<StartMenuApp>>(EnviromentHelper.GetAvailableRemoteApplications(collectionName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Same pattern as GetAvailableRemoteApplications, but typed as RemoteApplication and
        /// posted to a different address.
        /// </summary>
        public List<RemoteApplication> GetCollectionRemoteApplications(string collectionName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<RemoteApplication>>(EnviromentHelper.GetCollectionRemoteApplications(collectionName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts one remote application with its collection name and returns the endpoint's string
        /// reply converted by ToBool.
        /// </summary>
        public bool AddRemoteApplication(string collectionName, RemoteApplication remoteApp)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.AddRemoteApplication, new
            {
                collectionName = collectionName,
                remoteApp = remoteApp
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Batch version of AddRemoteApplication: the whole list travels under the remoteApps key
        /// in a single request, and one bool answers for all of it.
        /// </summary>
        public bool AddRemoteApplications(string collectionName, List<RemoteApplication> remoteApps)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.AddRemoteApplications, new
            {
                collectionName = collectionName,
                remoteApps = remoteApps
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }

            return response.Data.ToBool();
        }

        /// <summary>
        /// Uses the same body shape as AddRemoteApplication, sent to the removal address. The
        /// result is again the string reply passed through ToBool.
        /// </summary>
        public bool RemoveRemoteApplication(string collectionName, RemoteApplication remoteApp)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.RemoveRemoteApplication, new
            {
                collectionName = collectionName,
                remoteApp = remoteApp
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// hostName is passed twice, once to build the address and once as the entire body. Both
        /// uses must stay in step if either one changes.
        /// </summary>
        public bool AddSessionHostFeatureToServer(string hostName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.AddSessionHostFeatureToServer(hostName), hostName));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// A check that throws instead of returning false when the request itself fails. A false
        /// result therefore comes only from a successful response whose string converts to false.
        /// </summary>
        public bool CheckSessionHostFeatureInstallation(string hostName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.CheckSessionHostFeatureInstallation(hostName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Same pattern as CheckSessionHostFeatureInstallation. An unsuccessful response raises an
        /// Exception rather than reporting the server as unavailable.
        /// </summary>
        public bool CheckServerAvailability(string hostName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.CheckServerAvailability(hostName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// EnviromentHelper.GetDomainName is used here without arguments, so the address is fixed
        /// and the call sends no input of its own.
        /// </summary>
        public string GetDomainName()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetDomainName));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The body key is written hostname in lower case, while the parameter is hostName. The key
        /// spelling is what reaches the endpoint.
        /// </summary>
        public void InstallChocoPackageOnServer(string hostName, ChocoPackage package)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.InstallChocoPackageOnServer, new
            {
                hostname = hostName,
                package = package
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Same body as InstallChocoPackageOnServer, including the lower-case hostname key. Only
        /// the address selects uninstall.
        /// </summary>
        public void UninstallChocoPackageOnServer(string hostName, ChocoPackage package)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UninstallChocoPackageOnServer, new
            {
                hostname = hostName,
                package = package
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Third member of the package trio. It shares the body shape of the two methods above and
        /// differs only by address.
        /// </summary>
        public void UpgradeChocoPackageOnServer(string hostName, ChocoPackage package)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpgradeChocoPackageOnServer, new
            {
                hostname = hostName,
                package = package
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Both the collection name and the application name go into the address that
        /// EnviromentHelper.GetApplicationUsers builds. The array is returned as delivered.
        /// </summary>
        public string[] GetApplicationUsers(string collectionName, string applicationName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetApplicationUsers(collectionName, applicationName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the application together with the full users array, like SetUsersInCollection, and
        /// returns the reply through ToBool.
        /// </summary>
        public bool SetApplicationUsers(string collectionName, RemoteApplication remoteApp, string[] users)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.SetApplicationUsers, new
            {
                collectionName = collectionName,
                remoteApp = remoteApp,
                users = users
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// A host availability check like CheckServerAvailability, sent to its own address. A
        /// failed request still ends in an Exception, not false.
        /// </summary>
        public bool CheckRDSServerAvaliable(string hostname)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.CheckRDSServerAvaliable(hostname)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Parameterless GET to a fixed address. It returns the string list from Data unchanged on
        /// success.
        /// </summary>
        public List<string> GetServersExistingInCollections()
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<string>>(EnviromentHelper.GetServersExistingInCollections));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The host is sent under the key hostserver, all lower case. Both values are posted in one
        /// body, and nothing is read back.
        /// </summary>
        public void LogOffRdsUser(string unifiedSessionId, string hostServer)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.LogOffRdsUser, new
            {
                unifiedSessionId = unifiedSessionId,
                hostserver = hostServer
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// GET with the collection name in the address. It returns the list of host names from
        /// Data.
        /// </summary>
        public List<string> GetRdsCollectionSessionHosts(string collectionName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<string>>(EnviromentHelper.GetRdsCollectionSessionHosts(collectionName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the deserialized RdsServerInfo for the named server as delivered.
        /// </summary>
        public RdsServerInfo GetRdsServerInfo(string serverName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<RdsServerInfo>(EnviromentHelper.GetRdsServerInfo(serverName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// The status comes back as a raw string, and this method does not interpret it further.
        /// </summary>
        public string GetRdsServerStatus(string serverName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetRdsServerStatus(serverName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// An action sent through the non-generic GET overload: the server name is in the address,
        /// and only success or failure is observed.
        /// </summary>
        public void ShutDownRdsServer(string serverName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.ShutDownRdsServer(serverName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Same request shape as ShutDownRdsServer, sent to the restart address.
        /// </summary>
        public void RestartRdsServer(string serverName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.RestartRdsServer(serverName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// A check sent as a POST so the tenant sign-in values can travel in the body. The bool is
        /// the string reply passed through ToBool.
        /// </summary>
        public bool CheckCollectionDriveMappingGPOExist(string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.CheckCollectionDriveMappingGPOExist, new
            {
                collectionName = collectionName,
                organizationId = organizationId,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Sends two independent arrays, users and hosts, along with collection and tenant values
        /// in one body. The method does not pair or compare them.
        /// </summary>
        public void SaveRdsCollectionLocalAdmins(string[] users, string[] hosts, string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SaveRdsCollectionLocalAdmins, new
            {
                users = users,
                hosts = hosts,
                collectionName = collectionName,
                organizationId = organizationId,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// A read sent as a POST because it needs the tenant values. The response data type is
        /// List&lt;string&gt;, returned on success.
        /// </summary>
        public List<string> GetRdsCollectionLocalAdmins(string organizationId, string collectionName, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<string>, dynamic>(EnviromentHelper.GetRdsCollectionLocalAdmins, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the server object with the organization and tenant values. Nothing is returned
        /// apart from a possible Exception.
        /// </summary>
        public void MoveRdsServerToTenantOU(RdsServer rdsServer, string organizationId, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MoveRdsServerToTenantOU, new
            {
                rdsServer = rdsServer,
                organizationId = organizationId,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Mirror of MoveRdsServerToTenantOU with the same body, sent to the removal address.
        /// </summary>
        public void RemoveRdsServerFromTenantOU(RdsServer rdsServer, string organizationId, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveRdsServerFromTenantOU, new
            {
                rdsServer = rdsServer,
                organizationId = organizationId,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The certificate bytes and password travel in the same request body as the target host
        /// names, under the key hostnames.
        /// </summary>
        public void InstallCertificate(byte[] certificate, string password, string[] hostNames)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.InstallCertificate, new
            {
                certificate = certificate,
                password = password,
                hostnames = hostNames
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Unlike the tenant OU moves above, this body carries no organizationId. It has only the
        /// server and the tenant sign-in values.
        /// </summary>
        public void MoveSessionHostToRdsOU(RdsServer rdsServer, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MoveSessionHostToRdsOU, new
            {
                rdsServer = rdsServer,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Sends both collectionName and the full collection object alongside the server settings,
        /// so the endpoint receives the name twice in different forms.
        /// </summary>
        public void ApplyGPO(string organizationId, string collectionName, RdsServerSettings serverSettings, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings, RdsCollection collection)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ApplyGPO, new
            {
                organizationId = organizationId,
                collectionName = collectionName,
                serverSettings = serverSettings,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings,
                collection = collection
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Session id, host name and the control flag are all encoded into the address by
        /// EnviromentHelper.ShadowSession. The GET carries no body and no data is read.
        /// </summary>
        public void ShadowSession(string sessionId, string fqdName, bool control)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.ShadowSession(sessionId, fqdName, control)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Moves several hosts in one request. The servers array is posted together with the
        /// collection, organization and tenant values.
        /// </summary>
        public void MoveSessionHostsToCollectionOU(RdsServer[] servers, string collectionName, string organizationId, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.MoveSessionHostsToCollectionOU, new
            {
                servers = servers,
                collectionName = collectionName,
                organizationId = organizationId,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Reads a collection by name from the address and returns it typed as
        /// ImportedRdsCollection rather than RdsCollection.
        /// </summary>
        public ImportedRdsCollection GetExistingCollection(string collectionName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<ImportedRdsCollection>(EnviromentHelper.GetExistingCollection(collectionName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the collection with its users array and tenant values in one body. Only success or
        /// an Exception is observed.
        /// </summary>
        public void ImportCollection(string organizationId, RdsCollection collection, string[] users, string resourceUrl, string microsoftLoginUrl, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings o365Settings)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ImportCollection, new
            {
                organizationId = organizationId,
                collection = collection,
                users = users,
                resourceUrl = resourceUrl,
                microsoftLoginUrl = microsoftLoginUrl,
                o365Settings = o365Settings
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// One request carries every recipient and the shared message text, so all recipients get
        /// the same text.
        /// </summary>
        public void SendMessage(RdsMessageRecipient[] recipients, string text)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SendMessage, new
            {
                recipients = recipients,
                text = text
            }));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// The server object is the entire body, typed as RdsServer. The result is the string reply
        /// passed through ToBool.
        /// </summary>
        public bool RemoveRDServer(RdsServer server)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, RdsServer>(EnviromentHelper.RemoveRDServer, server));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data.ToBool();
        }

        /// <summary>
        /// Turns a fully qualified name into the address by EnviromentHelper.GetServerNetBiosName
        /// and returns the string reply unchanged.
        /// </summary>
        public string GetServerNetBiosName(string fqdName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetServerNetBiosName(fqdName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Returns the address string from Data as delivered. No parsing or validation happens
        /// here.
        /// </summary>
        public string GetServerIp(string serverName)
        {
            var response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetServerIp(serverName)));
            if (!response.IsSuccess)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }
    }
}
