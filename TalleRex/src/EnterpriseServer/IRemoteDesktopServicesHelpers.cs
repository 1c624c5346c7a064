/*
 * Declares helpers for Remote Desktop Services. They format collection names, fill a mail template
 * with user and organization data, supply default or empty collection, GPO and profile disk
 * settings, serialize server settings to XML, parse stored collection settings and build users
 * reports.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.RemoteDesktopServices;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.RDS;
using TalleRex.CoreEsToServerProxy.Proxy;
using RdsUsersReport = TalleRex.CoreEnterpriseServer.Base.RDS.RDSUsersReport;

namespace TalleRex.EnterpriseServer
{
    public interface IRemoteDesktopServicesHelpers
    {
        string GetFormattedCollectionName(string displayName, string organizationId);

        string EvaluateMailboxTemplate(UserInfo user, string template, Organization org, int? accountId, int itemId);

        RdsCollectionSettings GetDefaultCollectionSettings();

        RdsServerSettings GetDefaultGpoSettings();

        RdsServerSettings GetEmptyGpoSettings();

        RdsCollectionProfileDisk GetProfileDisksDefaultSettings(UserSettings settings);

        string GetSettingsXml(RdsServerSettings settings);

        RemoteDesktopServices GetRemoteDesktopServices(int serviceId);

        RdsCollectionSettings ParseCollectionSettings(List<RdsCollectionSetting> settings);

        /// <summary>
        /// Takes the session host names and the already-known RdsServer objects, plus the
        /// collection, item and RDS provider to work against.
        /// </summary>
        void FillSessionHosts(IEnumerable<string> sessionHosts, IEnumerable<RdsServer> existingSessionHosts,
            int collectionId, int itemId, RemoteDesktopServices rds);

        /// <summary>
        /// Takes an array of report rows and returns them as an enumerable.
        /// </summary>
        IEnumerable<RdsUsersReport> GetRdsUsersReport(RdsUsersReport[] users);
    }
}
