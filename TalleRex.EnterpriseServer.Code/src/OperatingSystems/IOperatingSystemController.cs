/*
 * Declares operating-system management operations of three kinds. ODBC data sources are listed by
 * package or handled one at a time by item id. Server actions are keyed by serverId and cover
 * terminal sessions, processes, services, event logs, reboot, trace route and hosts-file entries.
 * Import, backup and restore hooks take an item type and resource group. One file-services check
 * is keyed by serviceId, not serverId.
 */
using System;
using System.Data;
using System.Xml;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Core;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.OperatingSystems;

public interface IOperatingSystemController
{
    /// <summary>
    /// Returns a raw DataSet, filtered and sorted by column names passed as strings, with a window
    /// set by startRow and maximumRows, where the typed lookup below returns a list.
    /// </summary>
    DataSet GetRawOdbcSourcesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    /// <summary>
    /// The recursive flag is passed next to packageId when sources are gathered for a package.
    /// </summary>
    global::System.Collections.Generic.List<SystemDSN> GetOdbcSources(int packageId, bool recursive);
    string[] GetInstalledOdbcDrivers(int packageId);
    SystemDSN GetOdbcSource(int itemId);
    int AddOdbcSource(SystemDSN item);
    int UpdateOdbcSource(SystemDSN item);
    int DeleteOdbcSource(int itemId);
    TerminalSession[] GetTerminalServicesSessions(int serverId);
    int CloseTerminalServicesSession(int serverId, int sessionId);
    SystemProcess[] GetSystemProcesses(int serverId);
    int TerminateSystemProcess(int serverId, int pid);
    SystemService[] GetSystemServices(int serverId);
    int ChangeSystemServiceStatus(int serverId, string id, SystemServiceStatus status);
    /// <summary>
    /// Keyed by serviceId, unlike the server-level members around it that take serverId.
    /// </summary>
    bool CheckFileServicesInstallation(int serviceId);
    string[] GetLogNames(int serverId);
    SystemLogEntry[] GetLogEntries(int serverId, string logName);
    SystemLogEntriesPaged GetLogEntriesPaged(int serverId, string logName, int startRow, int maximumRows);
    /// <summary>
    /// Widens GetLogEntriesPaged with an entry type and a column filter, and keeps the same
    /// startRow and maximumRows window.
    /// </summary>
    SystemLogEntriesPaged GetLogEntriesPagedExt(int serverId, string logName, SystemLogEntryType entryType, string filterColumn, string filterValue, int startRow, int maximumRows);
    int ClearLog(int serverId, string logName);
    int RebootSystem(int serverId);
    TraceRouteResult TraceRoute(int serverId, string host);
    /// <summary>
    /// GetImportableItems lists candidate names, and ImportItem takes one of those names with the
    /// same package, type and group arguments.
    /// </summary>
    global::System.Collections.Generic.List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
    void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
    /// <summary>
    /// BackupItem writes through an XmlWriter and a temp folder, and RestoreItem reads an XmlNode
    /// back, so the two are a pair over the same XML form.
    /// </summary>
    int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);
    int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
    void AuthenticationCheck(int serverId);
    /// <summary>
    /// Hosts entries are whole strings: an update names the old entry to replace, while add and
    /// remove take just the entry.
    /// </summary>
    int UpdateHostsEntry(string oldEntry, string newEntry, int serverId);
    int AddHostsEntry(string entry, int serverId);
    int RemoveHostsEntry(string entry, int serverId);
}
