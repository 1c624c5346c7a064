using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using Microsoft.Win32;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// What the other ExchangeBase files call: the Exchange shell
    /// runspaces, and the *Internal steps that the Exchange version providers implement.
    /// </summary>
    public abstract partial class ExchangeBase
    {
        #region Exchange version steps

        protected abstract void AddDistributionListMembersInternal(string accountName, string[] memberAccounts, string[] addressLists);
        protected abstract ExchangeDiskspaceStatistics CalculateOrganizationDiskSpace(string organizationId, string distinguishedName);
        protected abstract void ChangeAcceptedDomainTypeInternal(string domainName, ExchangeAcceptedDomainType domainType);
        protected abstract bool CheckAccountCredentialsInternal(string username, string password);
        protected abstract void CreateAcceptedDomainInternal(string domain);
        protected abstract void CreateContactInternal(string organizationId, string organizationDistinguishedName, string contactDisplayName, string contactAccountName, string contactEmail, string defaultOrganizationDomain, bool hideFromAddressBook);
        protected abstract void CreateDistributionListInternal(string organizationId, string organizationDistinguishedName, string displayName, string accountName, string name, string domain, string[] managedBy, string[] addressLists, ImportInfo importInfo);
        protected abstract Organization CreateOrganizationAddressBookPolicyInternal(string organizationId, string gal, string addressBook, string roomList, string oab);
        protected abstract Organization CreateOrganizationOfflineAddressBookInternal(string organizationId, string securityGroup, string oabVirtualDir);
        protected abstract void DeleteAuthoritativeDomainInternal(string domain);
        protected abstract void DeleteContactInternal(string accountName);
        protected abstract void DeleteDistributionListInternal(string accountName);
        protected abstract void DeleteMailboxInternal(string accountName);
        protected abstract bool DeleteOrganizationInternal(string organizationId, string distinguishedName, string globalAddressList, string addressList, string roomList, string offlineAddressBook, string securityGroup, string addressBookPolicy, List<ExchangeDomainName> acceptedDomains);
        protected abstract Organization ExtendToExchangeOrganizationInternal(string organizationId, string securityGroup, bool IsConsumer);
        protected abstract string[] GetAuthoritativeDomainsInternal();
        protected abstract ExchangeContact GetContactGeneralSettingsInternal(string accountName);
        protected abstract ExchangeContact GetContactMailFlowSettingsInternal(string accountName);
        protected abstract ExchangeDistributionList GetDistributionListGeneralSettingsInternal(string accountName);
        protected abstract ExchangeDistributionList GetDistributionListMailFlowSettingsInternal(string accountName);
        protected abstract ExchangeAccount GetExchangeAccount(Runspace runSpace, string id);
        protected abstract ExchangeMailbox GetMailboxAdvancedSettingsInternal(string accountName);
        protected abstract string GetMailboxFolderId(string accountName, string folderPath);
        protected abstract ExchangeMailbox GetMailboxGeneralSettingsInternal(string accountName);
        protected abstract ExchangeMailbox GetMailboxMailFlowSettingsInternal(string accountName);
        protected abstract ExchangeMailbox GetMailboxPermissionsInternal(string organizationId, string accountName, Runspace runspace);
        protected abstract string GetMailboxRuleIdentity(PSObject rule);
        protected abstract ExchangeMailboxStatistics GetMailboxStatisticsInternal(string id);
        protected abstract ExchangeMailbox[] GetMailboxesGeneralSettingsInternal(string[] accountsNames);
        protected abstract ExchangeItemStatistics[] GetMailboxesStatisticsInternal(string organizationDistinguishedName);
        protected abstract ExchangeMailboxStatistics[] GetMailboxesStatisticsInternal(string[] accountNames);
        protected abstract string GetOABVirtualDirectoryInternal();
        protected abstract ExchangeAccount[] GetSendAsAccounts(Runspace runspace, string organizationId, string id);
        protected abstract ExchangeAccount[] GetSendOnBehalfAccounts(Runspace runspace, PSObject exchangeObject);
        protected abstract void RemoveDistributionListMembersInternal(string accountName, string[] memberAccounts, string[] addressLists);
        protected abstract void SetContactGeneralSettingsInternal(string accountName, string displayName, string email, bool hideFromAddressBook, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes, int useMapiRichTextFormat, string defaultOrganizationDomain);
        protected abstract void SetContactMailFlowSettingsInternal(string accountName, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication);
        protected abstract void SetDistributionListGeneralSettingsInternal(string accountName, string displayName, bool hideFromAddressBook, ExchangeAccount[] managedBy, ExchangeAccount[] members, string notes, string[] addressLists);
        protected abstract void SetDistributionListMailFlowSettingsInternal(string accountName, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication, string[] addressLists);
        protected abstract void SetMailboxAdvancedSettingsInternal(string organizationId, string accountName, bool enablePOP, bool enableIMAP, bool enableOWA, bool enableMAPI, bool enableActiveSync, long issueWarningKB, long prohibitSendKB, long prohibitSendReceiveKB, int keepDeletedItemsDays, int maxRecipients, int maxSendMessageSizeKB, int maxReceiveMessageSizeKB, bool enabledLitigationHold, long recoverabelItemsSpace, long recoverabelItemsWarning, string litigationHoldUrl, string litigationHoldMsg, int litigationHoldDuration);
        protected abstract void SetMailboxGeneralSettingsInternal(string accountName, bool hideFromAddressBook, bool disabled);
        protected abstract void SetMailboxMailFlowSettingsInternal(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, string[] sendOnBehalfAccounts, string[] acceptAccounts, string[] rejectAccounts, bool requireSenderAuthentication);
        protected abstract void SetMailboxPermissionsInternal(string organizationId, string accountName, string[] sendAsAccounts, string[] fullAccessAccounts, string[] onBehalfOfAccounts, ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts);
        protected abstract void SetMailboxPrimaryEmailAddressInternal(string accountName, string emailAddress);
        protected abstract void SetMailboxTypeInternal(string accountName, string accountType);
        protected abstract void SetOrganizationStorageLimitsInternal(string organizationDistinguishedName, long issueWarningKB, long prohibitSendKB, long prohibitSendReceiveKB, int keepDeletedItemsDays);
        protected abstract void SetSendAsPermissions(Runspace runspace, ExchangeAccount[] existingAccounts, string accountId, string[] accounts);
        protected abstract void UpdateOrganizationOfflineAddressBookInternal(string oabId);

        #endregion

        #region Runspaces

        /// <summary>
        /// A runspace on the Exchange management shell: a remote session (Kerberos, as the
        /// application pool or AppPoolCredential) to the current URL of the PowerShellUrl setting
        /// (a ';' list); a URL that cannot be opened hands over to the next one until each was
        /// tried once.
        /// </summary>
        internal virtual Runspace OpenRunspace()
        {
            ExchangeLog.LogStart("OpenRunspace");
            if (PowershellUrlManager == null)
            {
                PowershellUrlManager = new PowershellUrlManager(PowerShellUrl ?? string.Empty);
            }

            Exception lastError = null;
            var firstUrl = PowershellUrlManager.GetCurrentPowershell();
            do
            {
                var url = PowershellUrlManager.GetCurrentPowershell();
                try
                {
                    connectionInfo = new WSManConnectionInfo(new Uri(url), "http://schemas.microsoft.com/powershell/Microsoft.Exchange", AppPoolCredential)
                    {
                        AuthenticationMechanism = AuthenticationMechanism.Kerberos
                    };
                    var runspace = RunspaceFactory.CreateRunspace(connectionInfo);
                    runspace.Open();
                    ExchangeLog.LogEnd("OpenRunspace");
                    return runspace;
                }
                catch (Exception ex)
                {
                    ExchangeLog.LogError("OpenRunspace " + url, ex);
                    lastError = ex;
                    PowershellUrlManager.SetNextUrl();
                }
            }
            while (PowershellUrlManager.GetCurrentPowershell() != firstUrl);

            throw lastError;
        }

        internal void CloseRunspace(Runspace runspace)
        {
            try
            {
                if (runspace != null && runspace.RunspaceStateInfo.State == RunspaceState.Opened)
                {
                    runspace.Close();
                }
                runspace?.Dispose();
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("Runspace error", ex);
            }
        }

        /// <summary>
        /// The runspace that the mailbox (inbox) rule cmdlets run in: a local runspace into which
        /// the Exchange session is imported, so that the rule cmdlets run with their own argument
        /// binding.
        /// </summary>
        internal virtual Runspace OpenRunspaceEx()
        {
            var runspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
            runspace.Open();
            try
            {
                if (PowershellUrlManager == null)
                {
                    PowershellUrlManager = new PowershellUrlManager(PowerShellUrl ?? string.Empty);
                }
                var newSession = new Command("New-PSSession");
                newSession.Parameters.Add("ConfigurationName", "Microsoft.Exchange");
                newSession.Parameters.Add("ConnectionUri", PowershellUrlManager.GetCurrentPowershell());
                newSession.Parameters.Add("Authentication", "Kerberos");
                if (AppPoolCredential != null)
                {
                    newSession.Parameters.Add("Credential", AppPoolCredential);
                }
                var session = ExecuteShellCommand(runspace, newSession, false, true).FirstOrDefault();

                var import = new Command("Import-PSSession");
                import.Parameters.Add("Session", session);
                import.Parameters.Add("AllowClobber");
                ExecuteShellCommand(runspace, import, false, true);
                return runspace;
            }
            catch
            {
                CloseRunspaceEx(runspace);
                throw;
            }
        }

        /// <summary>
        /// Removes the imported Exchange session, then closes the runspace.
        /// </summary>
        internal void CloseRunspaceEx(Runspace runspace)
        {
            if (runspace != null && runspace.RunspaceStateInfo.State == RunspaceState.Opened)
            {
                try
                {
                    ExecuteShellCommand(runspace, new Command("Get-PSSession | Remove-PSSession", true), false, false);
                }
                catch (Exception ex)
                {
                    ExchangeLog.LogError("CloseRunspaceEx", ex);
                }
            }
            CloseRunspace(runspace);
        }

        internal Collection<PSObject> ExecuteShellCommandEx(Runspace runspace, Command cmd, bool throwOnError = false)
        {
            return ExecuteShellCommand(runspace, cmd, false, throwOnError);
        }

        /// <summary>
        /// Runs the command on the primary domain controller; records of the error stream are
        /// logged and not thrown.
        /// </summary>
        internal Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd)
        {
            return ExecuteShellCommand(runspace, cmd, true, false);
        }

        internal Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd, bool useDomainController)
        {
            return ExecuteShellCommand(runspace, cmd, useDomainController, false);
        }

        internal Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd, out object[] errors)
        {
            return ExecuteShellCommand(runspace, cmd, true, out errors);
        }

        /// <summary>
        /// With throwOnError the first record of the error stream throws; otherwise the records
        /// are logged.
        /// </summary>
        internal Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd, bool useDomainController, bool throwOnError)
        {
            object[] errors;
            var result = ExecuteShellCommand(runspace, cmd, useDomainController, out errors);
            if (errors.Length > 0 && throwOnError)
            {
                throw new Exception(errors[0].ToString());
            }
            return result;
        }

        internal virtual Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd, bool useDomainController, out object[] errors)
        {
            ExchangeLog.LogStart("ExecuteShellCommand");
            if (useDomainController && !string.IsNullOrEmpty(PrimaryDomainController)
                && !cmd.IsScript && !cmd.Parameters.Any(p => p.Name == "DomainController"))
            {
                cmd.Parameters.Add("DomainController", PrimaryDomainController);
            }
            ExchangeLog.DebugInfo("Command: {0} {1}", cmd.CommandText,
                string.Join(" ", cmd.Parameters.Select(p => "-" + p.Name + (p.Value == null ? "" : " " + p.Value)).ToArray()).Replace("{", "{{").Replace("}", "}}"));

            using (var powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                powerShell.Commands.AddCommand(cmd);
                var result = powerShell.Invoke();
                var errorList = new List<object>();
                foreach (var error in powerShell.Streams.Error.ReadAll())
                {
                    ExchangeLog.LogWarning("ExecuteShellCommand error: {0}", error.ToString().Replace("{", "{{").Replace("}", "}}"));
                    errorList.Add(error);
                }
                errors = errorList.ToArray();
                ExchangeLog.LogEnd("ExecuteShellCommand");
                return result;
            }
        }

        /// <summary>
        /// The member's value; null for a missing member.
        /// </summary>
        internal object GetPSObjectProperty(PSObject obj, string name)
        {
            return obj.Members[name]?.Value;
        }

        /// <summary>
        /// "OU=Org,DC=example,DC=com" becomes "example.com/Org", the form that the Exchange
        /// cmdlets take for an organizational unit; RDNs below the domain are listed from the
        /// top down.
        /// </summary>
        internal static string ConvertADPathToCanonicalName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var parts = name.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
            var domain = string.Join(".", parts
                .Where(p => p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring(3)).ToArray());
            var path = parts
                .Where(p => !p.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Substring(p.IndexOf('=') + 1))
                .Reverse();

            return string.Join("/", new[] { domain }.Concat(path).ToArray());
        }

        /// <summary>
        /// Loads an assembly that the runtime cannot find from the Exchange installation's bin
        /// folder (the setup key under ExchangeRegistryPath names it); null when it is not there.
        /// </summary>
        private static Assembly ResolveExchangeAssembly(object sender, ResolveEventArgs args)
        {
            try
            {
                if (exchangePaths == null)
                {
                    exchangePaths = new List<string>();
                    using (var key = Registry.LocalMachine.OpenSubKey(ExchangeRegistryPath))
                    {
                        var installPath = key?.GetValue("MsiInstallPath") as string;
                        if (!string.IsNullOrEmpty(installPath))
                        {
                            exchangePaths.Add(Path.Combine(installPath, "bin"));
                        }
                    }
                }

                var fileName = new AssemblyName(args.Name).Name + ".dll";
                foreach (var path in exchangePaths)
                {
                    var file = Path.Combine(path, fileName);
                    if (File.Exists(file))
                    {
                        return Assembly.LoadFrom(file);
                    }
                }
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("ResolveExchangeAssembly", ex);
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Names of the Exchange objects that the transport rules of an organization rest on.
    /// </summary>
    public static class ExchangeTransportRuleHelper
    {
        /// <summary>
        /// The organization's common dynamic distribution group that its transport rules name
        /// (FromMemberOf); lists of the organization's groups leave it out by this name.
        /// </summary>
        public static string BuildDynamicDistributionGroupName(string organizationId)
        {
            return organizationId + "-TransportRules";
        }
    }
}
