using System.Collections.Generic;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices;

/// <summary>
/// The remote desktop helpers as the service collection hands them out (RemoteDesktopServicesHelpers): collection and
/// GPO defaults, stored settings, the server agent's RDS proxy and the users report.
/// </summary>
public interface IRemoteDesktopServicesHelpers
{
    string GetFormattedCollectionName(string displayName, string organizationId);
    string EvaluateMailboxTemplate(UserInfo user, string template, Organization org, int? accountId, int itemId);
    RdsCollectionSettings GetDefaultCollectionSettings();
    RdsServerSettings GetDefaultGpoSettings();
    RdsServerSettings GetEmptyGpoSettings();
    RdsCollectionProfileDisk GetProfileDisksDefaultSettings(UserSettings settings);
    string GetSettingsXml(RdsServerSettings settings);
    RemoteDesktopServicesProxy GetRemoteDesktopServices(int serviceId);
    RdsCollectionSettings ParseCollectionSettings(List<RdsCollectionSetting> settings);
    void FillSessionHosts(IEnumerable<string> sessionHosts, IEnumerable<RdsServer> existingSessionHosts, int collectionId, int itemId, RemoteDesktopServicesProxy rds);
    IEnumerable<RDSUsersReport> GetRdsUsersReport(RDSUsersReport[] users);
}
