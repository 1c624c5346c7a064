/*
 * Shared helper logic for Remote Desktop Services collections. It builds default collection and
 * policy settings from the admin account's stored RDS settings, and converts settings between
 * name/value lists, typed objects and an XML properties string. It also registers session hosts in
 * the data store and links them to an organization and a collection. The controllers are read
 * through .Value only inside the methods that use them; the data provider and task manager are
 * called directly. GetRdsUsersReport turns a flat list of user rows into a grouped report with
 * subtotal rows, logging progress and per-row failures through the task manager.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;

#endregion

namespace TalleRex.EnterpriseServer.Code.RemoteDesktopServices;

public class RemoteDesktopServicesHelpers : IRemoteDesktopServicesHelpers
{
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    private readonly IDataProvider _dataProvider;
    /// <summary>
    /// Each controller is wrapped in Defer and read through .Value only inside methods, so the
    /// constructor just stores the wrappers and never touches the controllers.
    /// </summary>
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IServerController> _serverController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;

    public RemoteDesktopServicesHelpers(Defer<IOrganizationController> organizationController,
        Defer<IPackageController> packageController, ITaskManager taskManager, Defer<IUserController> userController,
        Defer<IServerController> serverController, IDataProvider dataProvider, ApiEnviromentHelper apiEnviromentHelper)
    {
        _taskManager = taskManager;
        _apiEnviromentHelper = apiEnviromentHelper;
        _organizationController = organizationController;
        _packageController = packageController;
        _userController = userController;
        _serverController = serverController;
        _dataProvider = dataProvider;
    }

    /// <summary>
    /// Prefixes the organization id and turns spaces into underscores; e.g. displayName "Sales
    /// Team" with organizationId "acme" gives "acme-Sales_Team". No other characters are changed.
    /// </summary>
    public string GetFormattedCollectionName(string displayName, string organizationId)
    {
        return string.Format("{0}-{1}", organizationId, displayName.Replace(" ", "_"));
    }

    /// <summary>
    /// Builds a TemplateHashtable for the user and item, adds the organization under
    /// "Organization", and lets the package controller evaluate the template against it. When
    /// accountId is null no account lookup happens.
    /// </summary>
    public string EvaluateMailboxTemplate(UserInfo user, string template, Organization org, int? accountId, int itemId)
    {
        OrganizationUser account = null;
        if (accountId != null)
            account = _organizationController.Value.GetAccount(itemId, (int)accountId, false);

        var dict = new TemplateHashtable(user, itemId, _userController.Value, _organizationController.Value);
        dict["Organization"] = org;

        // The "account" key is only present when an account was found, so a template that uses it
        // gets nothing for that key when accountId is null.
        if (account != null)
            dict["account"] = account;

        return _packageController.Value.EvaluateTemplate(template, dict);
    }

    /// <summary>
    /// Builds collection defaults from the RDS_DEFAULTS settings group stored for the admin user.
    /// Any key whose value is null or empty falls back to a fixed default instead of being parsed.
    /// </summary>
    public RdsCollectionSettings GetDefaultCollectionSettings()
    {
        var settings = _userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.RDS_DEFAULTS);

        var context = new RdsCollectionSettings();

        // Each flag uses the same guard: a missing or empty value becomes false, and only a
        // non-empty value reaches GetBool.
        if (string.IsNullOrEmpty(settings["AuthenticateUsingNLA"]))
            context.AuthenticateUsingNLA = false;
        else
            context.AuthenticateUsingNLA = settings.GetBool("AuthenticateUsingNLA");

        if (string.IsNullOrEmpty(settings["RDEasyPrintDriverEnabled"]))
            context.RDEasyPrintDriverEnabled = false;
        else
            context.RDEasyPrintDriverEnabled = settings.GetBool("RDEasyPrintDriverEnabled");

        if (string.IsNullOrEmpty(settings["ClientPrinterAsDefault"]))
            context.ClientPrinterAsDefault = false;
        else
            context.ClientPrinterAsDefault = settings.GetBool("ClientPrinterAsDefault");

        if (string.IsNullOrEmpty(settings["ClientPrinterRedirected"]))
            context.ClientPrinterRedirected = false;
        else
            context.ClientPrinterRedirected = settings.GetBool("ClientPrinterRedirected");

        if (string.IsNullOrEmpty(settings["TemporaryFoldersPerSession"]))
            context.TemporaryFoldersPerSession = false;
        else
            context.TemporaryFoldersPerSession = settings.GetBool("TemporaryFoldersPerSession");

        if (string.IsNullOrEmpty(settings["TemporaryFoldersDeletedOnExit"]))
            context.TemporaryFoldersDeletedOnExit = false;
        else
            context.TemporaryFoldersDeletedOnExit = settings.GetBool("TemporaryFoldersDeletedOnExit");

        if (string.IsNullOrEmpty(settings["AutomaticReconnectionEnabled"]))
            context.AutomaticReconnectionEnabled = false;
        else
            context.AutomaticReconnectionEnabled = settings.GetBool("AutomaticReconnectionEnabled");

        // The string-valued options fall back to enum names, such as Disconnect, Negotiate and
        // ClientCompatible. A stored value is copied as text without checking it against the enum.
        if (string.IsNullOrEmpty(settings["BrokenConnectionAction"]))
            context.BrokenConnectionAction = BrokenConnectionActionValues.Disconnect.ToString();
        else
            context.BrokenConnectionAction = settings["BrokenConnectionAction"];

        if (string.IsNullOrEmpty(settings["SecurityLayer"]))
            context.SecurityLayer = SecurityLayerValues.Negotiate.ToString();
        else
            context.SecurityLayer = settings["SecurityLayer"];

        if (string.IsNullOrEmpty(settings["EncryptionLevel"]))
            context.EncryptionLevel = Providers.Base.RemoteDesktopServices.EncryptionLevel.ClientCompatible.ToString();
        else
            context.EncryptionLevel = settings["EncryptionLevel"];

        if (string.IsNullOrEmpty(settings["ClientDeviceRedirectionOptions"]))
            context.ClientDeviceRedirectionOptions = "";
        else
            context.ClientDeviceRedirectionOptions = settings["ClientDeviceRedirectionOptions"];

        // The three session limits default to 0 when unset. A set value is read with GetInt into
        // the properties ending in Min.
        if (string.IsNullOrEmpty(settings["IdleSessionLimit"]))
            context.IdleSessionLimitMin = 0;
        else
            context.IdleSessionLimitMin = settings.GetInt("IdleSessionLimit");

        if (string.IsNullOrEmpty(settings["ActiveSessionLimit"]))
            context.ActiveSessionLimitMin = 0;
        else
            context.ActiveSessionLimitMin = settings.GetInt("ActiveSessionLimit");

        if (string.IsNullOrEmpty(settings["DisconnectedSessionLimit"]))
            context.DisconnectedSessionLimitMin = 0;
        else
            context.DisconnectedSessionLimitMin = settings.GetInt("DisconnectedSessionLimit");

        // Unlike the other numeric settings, a missing monitor count defaults to 1, not 0.
        if (string.IsNullOrEmpty(settings["MaxRedirectedMonitors"]))
            context.MaxRedirectedMonitors = 1;
        else
            context.MaxRedirectedMonitors = settings.GetInt("MaxRedirectedMonitors");

        return context;
    }

    /// <summary>
    /// Builds eleven policy entries from the admin's RDS_POLICY settings group. Each entry takes
    /// its per-administrator and per-user flags from keys formed as the property name plus
    /// "Administrators" or "Users".
    /// </summary>
    public RdsServerSettings GetDefaultGpoSettings()
    {
        var settings = _userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.RDS_POLICY);

        // "Settings = { ... }" is a nested collection initializer: it calls Add on the Settings
        // collection the RdsServerSettings object already holds and does not assign a new
        // collection, so Settings must already be non-null.
        var context = new RdsServerSettings
        {
            Settings =
            {
                new RdsServerSetting
                {
                    // LockScreenTimeout is the only entry with a value; the rest use "".
                    // Convert.ToBoolean returns false for a null string, parses "true"/"false"
                    // without regard to case, and throws FormatException for any other text.
                    PropertyName = "LockScreenTimeout",
                    PropertyValue = settings["LockScreenTimeoutValue"],
                    ApplyAdministrators = Convert.ToBoolean(settings["LockScreenTimeoutAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["LockScreenTimeoutUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "RemoveRunCommand",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["RemoveRunCommandAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["RemoveRunCommandUsers"])
                },

                new RdsServerSetting
                {
                    PropertyName = "RemovePowershellCommand",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["RemovePowershellCommandAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["RemovePowershellCommandUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "HideCDrive",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["HideCDriveAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["HideCDriveUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "RemoveShutdownRestart",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["RemoveShutdownRestartAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["RemoveShutdownRestartUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "DisableTaskManager",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["DisableTaskManagerAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["DisableTaskManagerUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "ChangingDesktopDisabled",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["ChangingDesktopDisabledAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["ChangingDesktopDisabledUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "ScreenSaverDisabled",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["ScreenSaverDisabledAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["ScreenSaverDisabledUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "RDSViewWithoutPermission",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["RDSViewWithoutPermissionAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["RDSViewWithoutPermissionUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "RDSControlWithoutPermission",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["RDSControlWithoutPermissionAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["RDSControlWithoutPermissionUsers"])
                },
                new RdsServerSetting
                {
                    PropertyName = "DisableCMD",
                    PropertyValue = "",
                    ApplyAdministrators = Convert.ToBoolean(settings["DisableCMDAdministrators"]),
                    ApplyUsers = Convert.ToBoolean(settings["DisableCMDUsers"])
                }
            }
        };

        return context;
    }

    /// <summary>
    /// Returns the same eleven policy names as GetDefaultGpoSettings, but leaves
    /// ApplyAdministrators and ApplyUsers unset. Only the lock screen timeout value is still read
    /// from the admin's RDS_POLICY group.
    /// </summary>
    public RdsServerSettings GetEmptyGpoSettings()
    {
        var settings = _userController.Value.GetUserSettingsBehalfOfUser(SecurityContext.AdminId, UserSettings.RDS_POLICY);
        var context = new RdsServerSettings
        {
            Settings =
            {
                new RdsServerSetting
                {
                    PropertyName = "LockScreenTimeout",
                    PropertyValue = settings["LockScreenTimeoutValue"]
                },
                new RdsServerSetting
                {
                    PropertyName = "RemoveRunCommand",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "RemovePowershellCommand",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "HideCDrive",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "RemoveShutdownRestart",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "DisableTaskManager",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "ChangingDesktopDisabled",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "ScreenSaverDisabled",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "RDSViewWithoutPermission",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "RDSControlWithoutPermission",
                    PropertyValue = ""
                },
                new RdsServerSetting
                {
                    PropertyName = "DisableCMD",
                    PropertyValue = ""
                }
            }
        };

        return context;
    }

    /// <summary>
    /// Maps a caller-supplied settings group into profile disk settings. The size is read as an
    /// integer from "ProfileDisksMaxSize", and the four path fields are copied as raw strings.
    /// </summary>
    public RdsCollectionProfileDisk GetProfileDisksDefaultSettings(UserSettings settings)
    {
        var profileDisksSettings = new RdsCollectionProfileDisk
        {
            MaxUserProfileDiskSizeGB = settings.GetInt("ProfileDisksMaxSize"),
            IncludeFilePath = settings["IncludeFilePath"],
            IncludeFolderPath = settings["IncludeFolderPath"],
            ExcludeFilePath = settings["ExcludeFilePath"],
            ExcludeFolderPath = settings["ExcludeFolderPath"]
        };

        return profileDisksSettings;
    }

    /// <summary>
    /// Serializes the settings into a single properties element with one property child per
    /// setting. For example, LockScreenTimeout with value "600", users only, gives &lt;property
    /// name="LockScreenTimeout" value="600" applyUsers="1" applyAdministrators="0" /&gt;.
    /// </summary>
    public string GetSettingsXml(RdsServerSettings settings)
    {
        var xmlDocument = new XmlDocument();

        var settingsElement = xmlDocument.CreateElement("properties");

        // With null settings no children are added, so the result is just the empty properties
        // element.
        if (settings != null)
            foreach (var setting in settings.Settings)
            {
                var settingType = xmlDocument.CreateElement("property");

                settingType.SetAttribute("name", setting.PropertyName);
                settingType.SetAttribute("value", setting.PropertyValue);
                // The booleans are written as "1" and "0", not as "True" and "False".
                settingType.SetAttribute("applyUsers", setting.ApplyUsers ? "1" : "0");
                settingType.SetAttribute("applyAdministrators", setting.ApplyAdministrators ? "1" : "0");
                settingsElement.AppendChild(settingType);
            }

        // The element is never appended to the document; only its own markup is returned, with no
        // XML declaration.
        return settingsElement.OuterXml;
    }

    /// <summary>
    /// Creates a new proxy and passes it to ServiceProviderHelper.Init with the server controller
    /// and the service id before returning it, so each call yields a separately configured
    /// instance.
    /// </summary>
    public RemoteDesktopServicesProxy GetRemoteDesktopServices(int serviceId)
    {
        var proxy = new RemoteDesktopServicesProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
        return proxy;
    }

    /// <summary>
    /// Fills an RdsCollectionSettings by reflection. It walks the class's public properties and,
    /// for each one, looks for a setting whose PropertyName matches the property name, ignoring
    /// case. Properties without a usable match keep their default values.
    /// </summary>
    public RdsCollectionSettings ParseCollectionSettings(List<RdsCollectionSetting> settings)
    {
        var result = new RdsCollectionSettings();

        foreach (var prop in typeof(RdsCollectionSettings).GetProperties())
        {
            // Id and RdsCollectionId are identity fields, not collection settings, so they are
            // never taken from the list.
            if (prop.Name.ToLower() == "id" || prop.Name.ToLower() == "rdscollectionid")
                continue;

            var currentSetting = settings.Where(s => s.PropertyName.Equals(prop.Name,
                StringComparison.InvariantCultureIgnoreCase));
            // A property is set only when exactly one setting matches: zero matches or duplicate
            // names both leave it untouched.
            if (currentSetting.Count() != 1) continue;

            switch (prop.Name.ToLower())
            {
                // The four enum-backed properties are stored as strings. Enum.Parse accepts a
                // member name (case-sensitive) or a number, and ToString writes the value back as
                // text. Any other text makes Enum.Parse throw.
                case "brokenconnectionaction":
                {
                    prop.SetValue(result,
                        Enum.Parse(typeof(BrokenConnectionActionValues),
                                currentSetting.First().PropertyValue.ToString())
                            .ToString());
                    break;
                }

                case "clientdeviceredirectionoptions":
                {
                    prop.SetValue(result,
                        Enum.Parse(typeof(ClientDeviceRedirectionOptionValues),
                                currentSetting.First().PropertyValue.ToString())
                            .ToString());
                    break;
                }

                case "encryptionlevel":
                {
                    prop.SetValue(result,
                        Enum.Parse(typeof(EncryptionLevel), currentSetting.First().PropertyValue.ToString()).ToString());
                    break;
                }

                case "securitylayer":
                {
                    prop.SetValue(result,
                        Enum.Parse(typeof(SecurityLayerValues), currentSetting.First().PropertyValue.ToString())
                            .ToString());
                    break;
                }

                default:
                {
                    // Every other property is converted from the stored value to its declared
                    // type, e.g. "true" to bool or "30" to int. Text that cannot be converted
                    // throws.
                    prop.SetValue(result, Convert.ChangeType(currentSetting.First().PropertyValue, prop.PropertyType));
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// For each requested host FQDN, reuses the matching existing host record (FqdName, ignoring
    /// case) or inserts a new one. The resulting id is then linked both to the organization item
    /// and to the collection.
    /// </summary>
    public void FillSessionHosts(IEnumerable<string> sessionHosts, IEnumerable<RdsServer> existingSessionHosts,
        int collectionId, int itemId, RemoteDesktopServicesProxy rds)
    {
        // Uses the local machine's DNS domain with a leading dot. When the machine has no domain
        // the string is just ".", and the length check below falls back to splitting the name.
        var domainName = string.Format(".{0}", IPGlobalProperties.GetIPGlobalProperties().DomainName);
        foreach (var sessionHost in sessionHosts)
        {
            var existingSessionHost =
                existingSessionHosts.FirstOrDefault(e => e.FqdName.Equals(sessionHost,
                    StringComparison.InvariantCultureIgnoreCase));

            var hostId = -1;
            if (existingSessionHost == null)
            {
                // E.g. with domain "corp.local", "rdsh01.corp.local" becomes "rdsh01". Without a
                // domain, the text before the first dot is kept. Replace strips every occurrence
                // of the domain suffix, not only a trailing one.
                var hostName = domainName.Length > 1 ? sessionHost.Replace(domainName, "") : sessionHost.Split('.')[0];

                var netBiosName = "";
                // A failed NetBIOS lookup is swallowed, and the host is still added with an empty
                // NetBIOS name.
                try
                {
                    netBiosName = rds.GetServerNetBiosName(sessionHost);
                }
                catch
                {
                    /* continue */
                }

                // A new host takes ServerId and AzureServiceId from the first existing host of the
                // collection, or null for both when there is none.
                hostId = _dataProvider.AddRDSServer(hostName, sessionHost, "", netBiosName,
                    existingSessionHosts.Any() ? existingSessionHosts.First().ServerId : null,
                    existingSessionHosts.Any() ? existingSessionHosts.First().AzureServiceId : null);
            }
            else
            {
                hostId = existingSessionHost.Id;
            }

            // Both links are written for existing hosts as well as new ones.
            _dataProvider.AddRDSServerToOrganization(itemId, hostId);
            _dataProvider.AddRDSServerToCollection(hostId, collectionId);
        }
    }


    /// <summary>
    /// Sorts rows by organization, then collection, and walks them while counting. Whenever the
    /// collection or organization changes, it inserts subtotal rows that carry only
    /// OrganizationName text with the "_bold:" prefix. Rows org A/c1, A/c1, A/c2, B/c1 give: two A
    /// rows, "c1: 2", one A row, "c2: 1", "A: 3", the B row, "c1: 1", "B: 1", "Total Users: 4".
    /// </summary>
    public IEnumerable<RDSUsersReport> GetRdsUsersReport(RDSUsersReport[] users)
    {
        var report = new List<RDSUsersReport>();
        var usersFiltered = users.OrderBy(u => u.OrganizationName)
            .ThenBy(u => u.CollectionName)
            .ToArray();

        string currentRds = null;
        string currentOrg = null;
        var totalOrgUsersCount = 0;
        var curentOrgUsersCount = 0;
        var currentRdsNameCount = 0;
        foreach (var user in usersFiltered)
            try
            {
                var usersColletion = user.CollectionName;
                // The first row seeds the current group names, so no subtotal is emitted before
                // any data row.
                currentRds = currentRds ?? usersColletion;
                currentOrg = currentOrg ?? user.OrganizationName;
                // An organization change closes the open collection group as well as the
                // organization, and resets both counters. Without this check, a collection that
                // carries the same name into the next organization would merge into one subtotal.
                if (currentOrg != user.OrganizationName)
                {
                    _taskManager.WriteParameter("Org Group", currentOrg);
                    report.Add(new RDSUsersReport { OrganizationName = SubTotalRdsCollection(currentRds, currentRdsNameCount) });
                    report.Add(new RDSUsersReport { OrganizationName = SubTotalOrg(currentOrg, curentOrgUsersCount) });
                    currentRds = usersColletion;
                    currentOrg = user.OrganizationName;
                    currentRdsNameCount = 0;
                    curentOrgUsersCount = 0;
                }
                else if (currentRds != usersColletion)
                {
                    // A collection change inside the same organization emits only the collection
                    // subtotal; the organization count keeps running.
                    _taskManager.WriteParameter("RDS Collection Group", currentRds);
                    report.Add(new RDSUsersReport { OrganizationName = SubTotalRdsCollection(currentRds, currentRdsNameCount) });
                    currentRds = usersColletion;
                    currentRdsNameCount = 0;
                }
                // The counters are incremented before the row is added, so every counted row is
                // one that reached the report.
                currentRdsNameCount++;
                curentOrgUsersCount++;
                totalOrgUsersCount++;
                report.Add(user);
            }
            catch (Exception ex)
            {
                // A failing row is logged and skipped, so one bad row does not stop the rest of
                // the report.
                _taskManager.WriteError(ex, "Can't add " + user?.UserName + " to the report. ");
            }

        // Closes the last open groups and adds the grand total. With no input rows this still
        // yields two subtotals with an empty name and count 0, plus "Total Users: 0".
        report.Add(new RDSUsersReport { OrganizationName = SubTotalRdsCollection(currentRds, currentRdsNameCount) });
        report.Add(new RDSUsersReport { OrganizationName = SubTotalOrg(currentOrg, curentOrgUsersCount) });
        report.Add(new RDSUsersReport { OrganizationName = $"_bold:Total Users: {totalOrgUsersCount}" });
        return report;
    }

    /// <summary>
    /// Formats an organization subtotal row's text; e.g. ("Acme", 3) gives "_bold:Users in 'Acme':
    /// 3".
    /// </summary>
    public static string SubTotalOrg(string orgName, int orgUsersCount)
    {
        return $"_bold:Users in '{orgName}': {orgUsersCount}";
    }

    /// <summary>
    /// Uses the same text format as SubTotalOrg, so collection and organization subtotal rows read
    /// alike. They are told apart only by where they appear in the report.
    /// </summary>
    public static string SubTotalRdsCollection(string rdsCollectionName, int collectionUsersCount)
    {
        return $"_bold:Users in '{rdsCollectionName}': {collectionUsersCount}";
    }
}
