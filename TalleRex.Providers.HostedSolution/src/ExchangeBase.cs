/*
 * Exchange management provider base that implements IExchangeServer for hosted mailboxes,
 * contacts, distribution lists, domains, send connectors and journaling rules. Most public methods
 * pass their arguments unchanged to a matching ...Internal method. The out-of-office, send
 * connector, Exchange server and journaling methods instead run Exchange PowerShell cmdlets
 * directly: each opens a runspace, builds a Command with named parameters, runs it through
 * ExecuteShellCommand, reads the returned PSObject properties and closes the runspace in a finally
 * block. Static fields and the static constructor hold process-wide state shared by every instance
 * and subclass. Abstract conversion hooks let each derived class translate values to and from
 * Exchange types.
 */
using System;
using System.Text;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using Microsoft.Exchange.Data;
using Microsoft.Win32;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.HostedSolution
{
    public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
    {
        /// <summary>
        /// Static, so every provider instance and subclass in the AppDomain shares this one table.
        /// </summary>
        protected static Hashtable htBbalancer = new Hashtable();

        #region Constants

        /// <summary>
        /// Static with a public-to-subclass setter, so a derived class that assigns it changes the
        /// path for every instance. The static constructor gives it its first value.
        /// </summary>
        protected static string ExchangeRegistryPath { get; set; }
        /// <summary>
        /// Configuration key name. As a const, its text is compiled into every place that uses it.
        /// </summary>
        protected const string CONFIG_CLEAR_QUERYBASEDN = "TalleRex.Exchange.ClearQueryBaseDN";
        /// <summary>
        /// Const suffix string. Any change takes effect only after the code that uses it is
        /// recompiled, because const values are inlined.
        /// </summary>
        protected const string disclamerMemberPostfix = "_members";
        
        #endregion

        #region Fields
        
        /// <summary>
        /// The static fields below are shared by all instances. None is assigned in this class
        /// body, so reference fields without an initializer also start as null.
        /// </summary>
        protected static InitialSessionState runspaceConfiguration = null;
        protected static WSManConnectionInfo connectionInfo = null;
        protected static PSCredential AppPoolCredential;
        protected static PowershellUrlManager PowershellUrlManager;
        protected static List<string> exchangePaths = null;
        
        #endregion

        /// <summary>
        /// A static constructor runs once per AppDomain, before the type is first used. Hooking
        /// AssemblyResolve here adds the handler only once, however many providers are created. The
        /// runtime calls ResolveExchangeAssembly only when its normal probing fails to find an
        /// assembly.
        /// </summary>
        static ExchangeBase()
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveExchangeAssembly;
            // Sets the default Exchange setup registry key. A subclass may overwrite it later
            // through the protected setter.
            ExchangeRegistryPath = "SOFTWARE\\Microsoft\\ExchangeServer\\v15\\Setup";
        }
        
        #region Properties

        /// <summary>
        /// The settings below read ProviderSettings by key and are virtual, so a derived provider
        /// can supply its own value instead.
        /// </summary>
        protected virtual string PowerShellUrl
        {
            get { return ProviderSettings["PowerShellUrl"]; }
        }

        protected virtual string RootOU
        {
            get { return ProviderSettings["RootOU"]; }
        }

        protected virtual string StorageGroup
        {
            get { return ProviderSettings["StorageGroup"]; }
        }

        protected virtual string MailboxDatabase
        {
            get { return ProviderSettings["MailboxDatabase"]; }
        }

        /// <summary>
        /// The property name and the settings key differ: this one reads "ArchivingDatabase".
        /// </summary>
        protected virtual string ArchiveMailboxDatabase
        {
            get { return ProviderSettings["ArchivingDatabase"]; }
        }

        /// <summary>
        /// Uses GetBool instead of the string indexer, so the stored setting is read as a flag.
        /// </summary>
        protected virtual bool PublicFolderDistributionEnabled
        {
            get { return ProviderSettings.GetBool("PublicFolderDistributionEnabled"); }
        }

        protected virtual string RootDomain
        {
            get { return ServerSettings.ADRootDomain; }
        }

        /// <summary>
        /// The server-level setting wins whenever it is non-empty. For example, if
        /// ADPrimaryDomainController is "" or null, the provider's own "PrimaryDomainController"
        /// value is returned.
        /// </summary>
        protected virtual string PrimaryDomainController
        {
            get
            {
                return string.IsNullOrEmpty(ServerSettings.ADPrimaryDomainController)
                           ? ProviderSettings["PrimaryDomainController"]
                           : ServerSettings.ADPrimaryDomainController;
            }
        }

        /// <summary>
        /// A fixed snap-in name. Being virtual, a subclass can return a different one.
        /// </summary>
        protected virtual string ExchangeSnapInName
        {
            get { return "Microsoft.Exchange.Management.PowerShell.E2010"; }
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Every concrete subclass must implement these hooks. They convert between plain ints,
        /// longs, strings and bytes and the values Exchange cmdlets accept or return. Most are
        /// typed as object, so this base class can pass them along without naming the concrete
        /// Exchange type.
        /// </summary>
        protected abstract object ConvertStringToCalendarProcessingFlags(string val);
        protected abstract string GetDatabase(Runspace runSpace, string primaryDomainController, string dagName);
        protected abstract ExchangeEmailAddress[] GetMailboxEmailAddressesInternal(string accountName);
        protected abstract void SetMailboxEmailAddressesInternal(string accountName, string[] emailAddresses);
        protected abstract object SetSendOnBehalfAccounts(Runspace runspace, string[] accounts);
        /// <summary>
        /// Returns two results through out parameters from a single account list. Implementations
        /// must assign both before returning.
        /// </summary>
        protected abstract void SetAccountIds(Runspace runspace, string[] accounts, out object ids, out object dlIds);
        protected abstract object ConvertIntToUseMapiRichTextFormat(int val);
        protected abstract string[] GetGroupManager(PSObject group);
        protected abstract ExchangeEmailAddress[] GetDistributionListEmailAddressesInternal(string accountName);
        protected abstract void SetDistributionListEmailAddressesInternal(string accountName, string[] emailAddresses, string[] addressLists);
        protected abstract ExchangeEmailAddress[] GetPublicFolderEmailAddressesInternal(string organizationId, string folder);
        protected abstract void SetPublicFolderEmailAddressesInternal(string organizationId, string folder, string[] emailAddresses);
        protected abstract object ConvertStringToSmtpAddress(string val);
        /// <summary>
        /// The "Unlimited" converters below map Exchange's unlimited-capable values to and from
        /// plain numbers in the unit named by each method.
        /// </summary>
        protected abstract int ConvertUnlimitedToInt32(object value);
        protected abstract object ConvertInt32ToUnlimited(int value);
        protected abstract long ConvertUnlimitedToBytes(object value);
        protected abstract int ConvertUnlimitedToKB(object value);
        protected abstract int ConvertUnlimitedToMB(object value);
        protected abstract int ConvertUnlimitedToHours(object value);
        protected abstract int ConvertUnlimitedToMinutes(object value);
        protected abstract object ConvertHoursToUnlimitedTimeSpan(int value);
        protected abstract object ConvertMinutesToUnlimitedTimeSpan(int value);
        protected abstract object ConvertDaysToUnlimitedTimeSpan(int value);
        protected abstract int ConvertUnlimitedTimeSpanToDays(object value);
        protected abstract int ConvertEnhancedTimeSpanToDays(object value);
        protected abstract object ConvertDaysToEnhancedTimeSpan(int days);
        protected abstract object ConvertKBToUnlimited(int kb);
        protected abstract object ConvertKBToUnlimited(long kb);
        protected abstract string ProxyAddressToString(object proxyAddress);
        protected abstract string SmtpAddressToString(object smtpAddress);
        protected abstract string CountryInfoToString(object countryInfo);
        protected abstract object ParseCountryInfo(string country);
        protected abstract byte[] ConvertBinaryFileDataToByte(object data);

        #endregion

        #region IExchangeServer methods

        #region Organizations

        /// <summary>
        /// In this region each public interface method forwards its arguments unchanged to the
        /// matching ...Internal method and adds no checks of its own. Being virtual, an entry point
        /// can be overridden without touching the internal logic.
        /// </summary>
        public virtual bool CheckAccountCredentials(string username, string password)
        {
            return CheckAccountCredentialsInternal(username, password);
        }

        public virtual Organization ExtendToExchangeOrganization(string organizationId, string securityGroup, bool IsConsumer)
        {
            return ExtendToExchangeOrganizationInternal(organizationId, securityGroup, IsConsumer);
        }

        public virtual Organization CreateOrganizationOfflineAddressBook(string organizationId, string securityGroup, string oabVirtualDir)
        {
            return CreateOrganizationOfflineAddressBookInternal(organizationId, securityGroup, oabVirtualDir);
        }

        public virtual void UpdateOrganizationOfflineAddressBook(string oabId)
        {
            UpdateOrganizationOfflineAddressBookInternal(oabId);
        }

        public virtual string GetOABVirtualDirectory()
        {
            return GetOABVirtualDirectoryInternal();
        }

        public virtual Organization CreateOrganizationAddressBookPolicy(
            string organizationId,
            string gal,
            string addressBook,
            string roomList,
            string oab)
        {
            return CreateOrganizationAddressBookPolicyInternal(organizationId, gal, addressBook, roomList, oab);
        }

        public virtual bool DeleteOrganization(
            string organizationId,
            string distinguishedName,
            string globalAddressList,
            string addressList,
            string roomList,
            string offlineAddressBook,
            string securityGroup,
            string addressBookPolicy,
            List<ExchangeDomainName> acceptedDomains)
        {
            // All nine arguments are passed through in the same order. The internal method
            // receives the whole acceptedDomains list, including null if the caller passes null.
            return DeleteOrganizationInternal(organizationId, distinguishedName, globalAddressList, addressList,
                                              roomList, offlineAddressBook, securityGroup, addressBookPolicy, acceptedDomains);
        }

        public virtual void SetOrganizationStorageLimits(
            string organizationDistinguishedName,
            long issueWarningKB,
            long prohibitSendKB,
            long prohibitSendReceiveKB,
            int keepDeletedItemsDays)
        {
            SetOrganizationStorageLimitsInternal(
                organizationDistinguishedName,
                issueWarningKB, prohibitSendKB, prohibitSendReceiveKB,
                keepDeletedItemsDays);
        }

        public virtual ExchangeItemStatistics[] GetMailboxesStatistics(string organizationDistinguishedName)
        {
            return GetMailboxesStatisticsInternal(organizationDistinguishedName);
        }

        #endregion

        #region Domains

        public virtual string[] GetAuthoritativeDomains()
        {
            return GetAuthoritativeDomainsInternal();
        }

        /// <summary>
        /// The public name says "Add" but the call goes to CreateAcceptedDomainInternal. Search for
        /// that name when tracing this operation.
        /// </summary>
        public virtual void AddAcceptedDomain(string domain)
        {
            CreateAcceptedDomainInternal(domain);
        }

        public virtual void DeleteAuthoritativeDomain(string domain)
        {
            DeleteAuthoritativeDomainInternal(domain);
        }

        public virtual void ChangeAcceptedDomainType(string domainName, ExchangeAcceptedDomainType domainType)
        {
            ChangeAcceptedDomainTypeInternal(domainName, domainType);
        }
        #endregion

        #region Mailbox
        public virtual ExchangeMailbox GetMailboxPermissions(string organizationId, string accountName)
        {
            // The internal method takes a third argument, which this entry point always passes as
            // null.
            return GetMailboxPermissionsInternal(organizationId, accountName, null);
        }

        public virtual void SetMailboxPermissions(
            string organizationId,
            string accountName,
            string[] sendAsAccounts,
            string[] fullAccessAccounts,
            string[] onBehalfOfAccounts,
            ExchangeAccount[] calendarAccounts,
            ExchangeAccount[] contactAccounts)
        {
            SetMailboxPermissionsInternal(organizationId, accountName, sendAsAccounts, fullAccessAccounts,
                                          onBehalfOfAccounts, calendarAccounts, contactAccounts);
        }

        public virtual void DeleteMailbox(string accountName)
        {
            DeleteMailboxInternal(accountName);
        }

        public virtual ExchangeMailbox GetMailboxGeneralSettings(string accountName)
        {
            return GetMailboxGeneralSettingsInternal(accountName);
        }

        /// <summary>
        /// Unlike most methods here, this one is not virtual, so a subclass cannot override this
        /// entry point.
        /// </summary>
        public ExchangeMailbox[] GetMailboxesGeneralSettings(string[] accountsNames)
        {
            return GetMailboxesGeneralSettingsInternal(accountsNames);
        }

        public virtual void SetMailboxGeneralSettings(string accountName, bool hideFromAddressBook, bool disabled)
        {
            SetMailboxGeneralSettingsInternal(accountName, hideFromAddressBook, disabled);
        }

        public virtual ExchangeMailbox GetMailboxMailFlowSettings(string accountName)
        {
            return GetMailboxMailFlowSettingsInternal(accountName);
        }

        public virtual void SetMailboxMailFlowSettings(
            string accountName,
            bool enableForwarding,
            string forwardingAccountName,
            bool forwardToBoth,
            string[] sendOnBehalfAccounts,
            string[] acceptAccounts,
            string[] rejectAccounts,
            bool requireSenderAuthentication)
        {
            SetMailboxMailFlowSettingsInternal(accountName, enableForwarding, forwardingAccountName, forwardToBoth,
                                               sendOnBehalfAccounts, acceptAccounts, rejectAccounts,
                                               requireSenderAuthentication);
        }

        public virtual ExchangeMailbox GetMailboxAdvancedSettings(string accountName)
        {
            return GetMailboxAdvancedSettingsInternal(accountName);
        }

        public virtual void SetMailboxAdvancedSettings(
            string organizationId,
            string accountName,
            bool enablePOP,
            bool enableIMAP,
            bool enableOWA,
            bool enableMAPI,
            bool enableActiveSync,
            long issueWarningKB,
            long prohibitSendKB,
            long prohibitSendReceiveKB,
            int keepDeletedItemsDays,
            int maxRecipients,
            int maxSendMessageSizeKB,
            int maxReceiveMessageSizeKB,
            bool enabledLitigationHold,
            long recoverabelItemsSpace,
            long recoverabelItemsWarning,
            string litigationHoldUrl,
            string litigationHoldMsg,
            int litigationHoldDuration)
        {
            SetMailboxAdvancedSettingsInternal(organizationId, accountName, enablePOP, enableIMAP, enableOWA,
                                               enableMAPI,
                                               enableActiveSync, issueWarningKB, prohibitSendKB, prohibitSendReceiveKB,
                                               keepDeletedItemsDays, maxRecipients, maxSendMessageSizeKB,
                                               maxReceiveMessageSizeKB,
                                               enabledLitigationHold, recoverabelItemsSpace, recoverabelItemsWarning,
                                               litigationHoldUrl, litigationHoldMsg, litigationHoldDuration);
        }

        public virtual ExchangeEmailAddress[] GetMailboxEmailAddresses(string accountName)
        {
            return GetMailboxEmailAddressesInternal(accountName);
        }

        public virtual void SetMailboxEmailAddresses(string accountName, string[] emailAddresses)
        {
            SetMailboxEmailAddressesInternal(accountName, emailAddresses);
        }

        public virtual void SetMailboxPrimaryEmailAddress(string accountName, string emailAddress)
        {
            SetMailboxPrimaryEmailAddressInternal(accountName, emailAddress);
        }

        /// <summary>
        /// Not virtual. The account type arrives as a plain string and is passed on unchanged.
        /// </summary>
        public void SetMailboxType(string accountName, string accountType)
        {
            SetMailboxTypeInternal(accountName, accountType);
        }


        public virtual ExchangeMailboxStatistics GetMailboxStatistics(string id)
        {
            return GetMailboxStatisticsInternal(id);
        }

        /// <summary>
        /// Not virtual. This calls the string[] overload of GetMailboxesStatisticsInternal, not the
        /// single-string overload used by GetMailboxesStatistics.
        /// </summary>
        public ExchangeMailboxStatistics[] GetMailboxesStatisticsForAccounts(string[] accountNames)
        {
            return GetMailboxesStatisticsInternal(accountNames);
        }

        /// <summary>
        /// Reads the automatic-reply configuration of one mailbox. Any exception is logged and
        /// swallowed, so on failure, and also when the cmdlet returns nothing, the caller receives
        /// a default-constructed ExchangeOOO rather than an error.
        /// </summary>
        public virtual ExchangeOOO GetOOO(string accountName)
        {
            ExchangeLog.LogStart("GetOOO");
            ExchangeLog.DebugInfo("Account: {0}", accountName);

            ExchangeOOO retOOO = new ExchangeOOO();
            Runspace runspace = null;
            try
            {
                // Uses OpenRunspaceEx, while the send connector and journaling methods below use
                // OpenRunspace.
                runspace = OpenRunspaceEx();

                Command cmd = new Command("Get-MailboxAutoReplyConfiguration");
                cmd.Parameters.Add("Identity", accountName);
                Collection<PSObject> result = ExecuteShellCommand(runspace, cmd);
                if (result != null && result.Count > 0)
                {
                    // Only the first returned object is read, even if the cmdlet returns several.
                    PSObject info = result[0];

                    retOOO.State = info.GetEnum<ExchangeOOFState>("AutoReplyState");
                    retOOO.StartTime = info.GetProperty<DateTime>("StartTime");
                    retOOO.EndTime = info.GetProperty<DateTime>("EndTime");
                    // Missing message properties become "" rather than null.
                    retOOO.ExternalMessage = info.GetString("ExternalMessage", "");
                    retOOO.InternalMessage = info.GetString("InternalMessage", "");
                }
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(ex);
            }
            finally
            {
                // Runs on success and on a swallowed exception alike, so the runspace is released
                // on every path that leaves the try block.
                CloseRunspace(runspace);
            }

            // Reached even after an error, because the catch block does not rethrow.
            ExchangeLog.LogEnd("GetOOO");
            return retOOO;
        }

        /// <summary>
        /// Failures are logged and rethrown, so the caller can detect that the reply
        /// settings were not applied.
        /// </summary>
        public virtual void SetOOO(string accountName, ExchangeOOO exchangeOoo)
        {
            ExchangeLog.LogStart("SetOOO");
            ExchangeLog.DebugInfo("Account: {0}", accountName);

            Runspace runspace = null;
            try
            {
                runspace = OpenRunspaceEx();

                Command cmd = new Command("Set-MailboxAutoReplyConfiguration");
                cmd.Parameters.Add("Identity", accountName);
                // The external audience is always set to "All". The caller's ExchangeOOO has no
                // field that controls it.
                cmd.Parameters.Add("ExternalAudience", "All");
                // The state enum and both times are passed as-is. The cmdlet receives StartTime
                // and EndTime even when the state does not schedule a reply.
                cmd.Parameters.Add("AutoReplyState", exchangeOoo.State);
                cmd.Parameters.Add("StartTime", exchangeOoo.StartTime);
                cmd.Parameters.Add("EndTime", exchangeOoo.EndTime);
                cmd.Parameters.Add("ExternalMessage", exchangeOoo.ExternalMessage);
                cmd.Parameters.Add("InternalMessage", exchangeOoo.InternalMessage);

                ExecuteShellCommand(runspace, cmd);
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(ex);
                throw;
            }
            finally
            {
                CloseRunspace(runspace);
            }

            // Skipped when the catch block rethrows, so a failed call logs a start and an error
            // but no end.
            ExchangeLog.LogEnd("SetOOO");
        }

        #endregion

        #region Journaling

        /// <summary>
        /// Identical to CreateContact apart from the final argument, which is true here and false
        /// there. That flag is the only thing telling the internal method that this contact is for
        /// journaling.
        /// </summary>
        public virtual void CreateJournalingContact(
            string organizationId,
            string organizationDistinguishedName,
            string contactDisplayName,
            string contactAccountName,
            string contactEmail,
            string defaultOrganizationDomain)
        {
            CreateContactInternal(organizationId, organizationDistinguishedName, contactDisplayName,
                                  contactAccountName, contactEmail, defaultOrganizationDomain, true);
        }

        /// <summary>
        /// Returns every send connector the cmdlet lists, converted one by one. The result is an
        /// empty array, not null, when there are none.
        /// </summary>
        public virtual ExchangeSendConnector[] GetSendConnectors()
        {
            ExchangeLog.LogStart("GetSendConnectors");

            Runspace runspace = null;
            try
            {
                List<ExchangeSendConnector> connectors = new List<ExchangeSendConnector>();
                runspace = OpenRunspace();
                Command cmd = new Command("Get-SendConnector");

                Collection<PSObject> result = ExecuteShellCommand(runspace, cmd);

                if (result == null || result.Count == 0)
                {
                    return connectors.ToArray();
                }

                foreach (var sendConnector in result)
                {
                    connectors.Add(ConvertToSendConnector(sendConnector));
                }
                return connectors.ToArray();
            }
            catch (Exception ex)
            {
                // Errors are logged and then thrown again, so the caller sees the failure.
                ExchangeLog.LogError("GetSendConnector error", ex);
                throw ex;
            }
            finally
            {
                // The finally block both closes the runspace and writes the end log entry, so
                // LogEnd runs on success and on failure.
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("GetSendConnectors");
            }
        }

        /// <summary>
        /// Looks up one connector by its name and returns null when the cmdlet returns no objects.
        /// SetSendConnector relies on that null to decide between creating and updating.
        /// </summary>
        public virtual ExchangeSendConnector GetSendConnector(string name)
        {
            ExchangeLog.LogStart("GetSendConnector");
            ExchangeLog.DebugInfo("Name: {0}", name);

            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-SendConnector");
                cmd.Parameters.Add("Identity", name);

                Collection<PSObject> result = ExecuteShellCommand(runspace, cmd);

                if (result == null || result.Count == 0)
                {
                    return null;
                }

                // If several objects match, only the first is converted.
                return ConvertToSendConnector(result[0]);
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("GetSendConnector error", ex);
                throw ex;
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("GetSendConnector");
            }
        }

        /// <summary>
        /// Flattens the Exchange connector object into ExchangeSendConnector. Address spaces and
        /// smart hosts become string arrays, and the size limit becomes a long.
        /// </summary>
        private static ExchangeSendConnector ConvertToSendConnector(PSObject sendConnector)
        {
            var connector = new ExchangeSendConnector();

            // Each AddressSpace is later reduced to its Address string.
            var addressSpaces = sendConnector.GetProperty<MultiValuedProperty<AddressSpace>>("AddressSpaces").ToList() ?? new List<AddressSpace>();
            connector.DisplayName = sendConnector.GetString("Name", "");
            connector.Enabled = sendConnector.GetBool("Enabled");
            var maxMessageSize = sendConnector.GetProperty<Microsoft.Exchange.Data.Unlimited<Microsoft.Exchange.Data.ByteQuantifiedSize>>("MaxMessageSize");
            // -1 stands for unlimited. Otherwise the limit is stored in bytes, so a 10 MB limit
            // becomes 10485760. SetSendConnector turns -1 back into "unlimited".
            connector.MaxMessageSize = maxMessageSize.IsUnlimited ? -1 : Convert.ToInt64(maxMessageSize.Value.ToBytes());
            connector.AddressSpaces = addressSpaces.Select(a => a.Address).ToArray();
            // A smart host given by name is reported by its host name. One given by IP is reported
            // as the address's text.
            connector.SmartHosts = sendConnector.GetProperty
                <MultiValuedProperty<SmartHost>>("SmartHosts")
                .Select(sh => (sh.Domain != null) ? sh.Domain.HostnameString : sh.Address.ToString())
                .ToArray();
            connector.Port = sendConnector.GetInt("Port");
            connector.SmartHostAuthMechanism = sendConnector.GetEnum<AuthMechanisms>("SmartHostAuthMechanism");
            connector.RequireTLS = sendConnector.GetBool("RequireTLS");
            // Only the user name is copied from the credential. The password property of the
            // returned connector is not set here, and Username stays null when the connector has
            // no credential.
            PSCredential credential = sendConnector.GetProperty<PSCredential>("AuthenticationCredential");

            connector.Username = credential?.UserName;

            return connector;
        }

        /// <summary>
        /// Creates the connector when GetSendConnector finds none under this display name,
        /// otherwise updates it. Both paths then receive the same parameter set. There is no catch
        /// block, so errors, including the empty-credentials check, reach the caller. In that case
        /// the runspace is still closed but LogEnd is skipped.
        /// </summary>
        public virtual void SetSendConnector(ExchangeSendConnector sendConnector)
        {
            ExchangeLog.LogStart("SetSendConnector");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd;

                // GetSendConnector opens and closes its own runspace, so two runspaces are open at
                // this point.
                if (GetSendConnector(sendConnector.DisplayName) == null)
                {
                    ExchangeLog.LogInfo("New-SendConnector");
                    cmd = new Command("New-SendConnector");
                    cmd.Parameters.Add("Name", sendConnector.DisplayName);
                    // Added with no value, so it is passed as a switch parameter on the
                    // New-SendConnector command.
                    cmd.Parameters.Add("Internet");
                }
                else
                {
                    ExchangeLog.LogInfo("Set-SendConnector");
                    cmd = new Command("Set-SendConnector");
                    cmd.Parameters.Add("Identity", sendConnector.DisplayName);
                }

                cmd.Parameters.Add("Enabled", sendConnector.Enabled);
                // DNS routing is always turned off, so mail on this connector goes through the
                // configured smart hosts.
                cmd.Parameters.Add("DNSRoutingEnabled", false);
                // Reverses the -1 convention from ConvertToSendConnector. For example, -1 becomes
                // "unlimited" and 10485760 becomes "10485760".
                cmd.Parameters.Add("MaxMessageSize",
                                   sendConnector.MaxMessageSize == -1
                                       ? "unlimited"
                                       : sendConnector.MaxMessageSize.ToString());
                cmd.Parameters.Add("AddressSpaces",
                                   new MultiValuedProperty<string>(sendConnector.AddressSpaces));
                cmd.Parameters.Add("SmartHosts", new MultiValuedProperty<string>(sendConnector.SmartHosts));
                // Every Exchange server returned by GetExchangeServers becomes a source transport
                // server. That call opens a third runspace and throws when no server is found,
                // which aborts this update before anything runs.
                cmd.Parameters.Add("SourceTransportServers", new MultiValuedProperty<string>(GetExchangeServers()));

                cmd.Parameters.Add("Port", sendConnector.Port);
                // An authentication mechanism other than None needs both a user name and a
                // password. If either is null or empty, an exception is thrown before any command
                // runs.
                if (sendConnector.SmartHostAuthMechanism != AuthMechanisms.None)
                {
                    if (string.IsNullOrEmpty(sendConnector.Username) || string.IsNullOrEmpty(sendConnector.Password))
                    {
                        throw new Exception("Login or password is empty for SendConnector " + sendConnector.DisplayName);
                    }
                    cmd.Parameters.Add("SmartHostAuthMechanism", sendConnector.SmartHostAuthMechanism.ToString());
                    // The plain password is turned into a SecureString because PSCredential needs
                    // one.
                    var securePassword = TalleRex.Core.SecurityUtils.ConvertToSecureString(
                        sendConnector.Password);
                    cmd.Parameters.Add("AuthenticationCredential",
                               new PSCredential(sendConnector.Username, securePassword));
                    cmd.Parameters.Add("RequireTLS", sendConnector.RequireTLS);
                }
                else
                {
                    // With no authentication, the credential is cleared and TLS is forced off.
                    // This resets any values left from an earlier authenticated setup.
                    cmd.Parameters.Add("SmartHostAuthMechanism", AuthMechanisms.None.ToString());
                    cmd.Parameters.Add("AuthenticationCredential", null);
                    cmd.Parameters.Add("RequireTLS", false);
                }

                ExecuteShellCommand(runspace, cmd);
            }
            finally
            {
                CloseRunspace(runspace);
            }
            ExchangeLog.LogEnd("SetSendConnector");
        }

        /// <summary>
        /// Returns the FQDN of each Exchange server. A server without an Fqdn value appears as an
        /// empty string in the array, not as a skipped entry.
        /// </summary>
        public virtual string[] GetExchangeServers()
        {
            ExchangeLog.LogStart("GetExchangeServers");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-ExchangeServer");

                Collection<PSObject> result = ExecuteShellCommand(runspace, cmd);

                if (result == null || result.Count == 0)
                {
                    // An empty result is treated as an error, so callers never receive an empty
                    // array from this method.
                    throw new Exception("There are no Exchange Servers");
                }

                List<string> Servers = new List<string>();
                foreach (var exchangeServer in result)
                {
                    Servers.Add(exchangeServer.GetString("Fqdn", ""));
                }

                return Servers.ToArray();
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError("GetExchangeServers error", ex);
                throw ex;
            }
            finally
            {
                CloseRunspace(runspace);
                ExchangeLog.LogEnd("GetExchangeServers");
            }
        }



        /// <summary>
        /// Removes the connector by name. Errors are not caught here, so they reach the caller
        /// after the runspace is closed, and LogEnd is then skipped.
        /// </summary>
        public virtual void RemoveSendConnector(string name)
        {
            ExchangeLog.LogStart("RemoveSendConnector");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Remove-SendConnector");
                cmd.Parameters.Add("Identity", name);

                ExecuteShellCommand(runspace, cmd);
            }
            finally
            {
                CloseRunspace(runspace);
            }
            ExchangeLog.LogEnd("RemoveSendConnector");
        }

        /// <summary>
        /// Two results are possible. Null means no rule exists. A populated rule is returned
        /// when the rule is found. A failure is logged and rethrown to the caller, so it is
        /// never mistaken for a found rule.
        /// </summary>
        public virtual JournalingEmailRule GetJournalingRule(string email)
        {
            ExchangeLog.LogStart("GetJournalingRule");
            // Created before the lookup. Only Scope is filled in later, so all other properties
            // keep their defaults.
            JournalingEmailRule rule = new JournalingEmailRule();
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Get-JournalRule");
                cmd.Parameters.Add("Identity", email);

                // Unlike the other calls in this class, this one passes two extra flags to
                // ExecuteShellCommand.
                Collection<PSObject> result = ExecuteShellCommand(runspace, cmd, true, false);

                // An empty result means no rule was found. The early return still closes the
                // runspace in finally, but LogEnd is not written on this path.
                if (result.Count == 0)
                {
                    return null; //journaling rule is missing
                }

                PSObject info = result[0];
                rule.Scope = info.GetEnum<JournalingRuleScope>("Scope");
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(ex);
                throw;
            }
            finally
            {
                CloseRunspace(runspace);
            }

            ExchangeLog.LogEnd("GetJournalingRule");
            return rule;
        }

        /// <summary>
        /// Returns 0 on success and -1 on any failure. Errors are logged and not rethrown, and
        /// LogEnd is skipped on the failure path.
        /// </summary>
        public virtual int AddJournalingRule(string recipientEmail, string journalingEmail, JournalingRuleScope scope)
        {
            ExchangeLog.LogStart("AddJournalingRule");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("New-JournalRule");
                // The rule is named after the recipient address. That is why GetJournalingRule and
                // RemoveJournalingRule can use the same email as the rule's Identity.
                cmd.Parameters.Add("Name", recipientEmail);
                cmd.Parameters.Add("Enabled", true);
                cmd.Parameters.Add("Recipient", recipientEmail);
                cmd.Parameters.Add("JournalEmailAddress", journalingEmail);
                // The scope is sent as the enum member's name.
                cmd.Parameters.Add("Scope", scope.ToString());

                ExecuteShellCommand(runspace, cmd, true, false);
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(ex);
                return -1;
            }
            finally
            {
                CloseRunspace(runspace);
            }

            ExchangeLog.LogEnd("AddJournalingRule");
            return 0;
        }

        /// <summary>
        /// Deletes the rule whose identity is the recipient email, matching the name
        /// AddJournalingRule gives it. Errors are not caught here, so they reach the caller after
        /// the runspace is closed.
        /// </summary>
        public virtual void RemoveJournalingRule(string recipientEmail)
        {
            ExchangeLog.LogStart("RemoveJournalingRule");
            Runspace runspace = null;
            try
            {
                runspace = OpenRunspace();
                Command cmd = new Command("Remove-JournalRule");
                cmd.Parameters.Add("Identity", recipientEmail);

                ExecuteShellCommand(runspace, cmd);
            }
            finally
            {
                CloseRunspace(runspace);
            }
            ExchangeLog.LogEnd("RemoveJournalingRule");
        }
        #endregion

        #region Contact
        public virtual void CreateContact(
            string organizationId,
            string organizationDistinguishedName,
            string contactDisplayName,
            string contactAccountName,
            string contactEmail,
            string defaultOrganizationDomain)
        {
            // Passes false for the journaling flag that CreateJournalingContact sets to true.
            CreateContactInternal(organizationId, organizationDistinguishedName, contactDisplayName, contactAccountName, contactEmail, defaultOrganizationDomain, false);
        }

        public virtual void DeleteContact(string accountName)
        {
            DeleteContactInternal(accountName);
        }

        public virtual ExchangeContact GetContactGeneralSettings(string accountName)
        {
            return GetContactGeneralSettingsInternal(accountName);
        }

        /// <summary>
        /// All contact fields are passed to the internal method in one call. The rich-text option
        /// arrives as an int, which ConvertIntToUseMapiRichTextFormat exists to map to the Exchange
        /// value.
        /// </summary>
        public virtual void SetContactGeneralSettings(
            string accountName,
            string displayName,
            string email,
            bool hideFromAddressBook,
            string firstName,
            string initials,
            string lastName,
            string address,
            string city,
            string state,
            string zip,
            string country,
            string jobTitle,
            string company,
            string department,
            string office,
            string managerAccountName,
            string businessPhone,
            string fax,
            string homePhone,
            string mobilePhone,
            string pager,
            string webPage,
            string notes,
            int useMapiRichTextFormat,
            string defaultOrganizationDomain)
        {
            SetContactGeneralSettingsInternal(accountName, displayName, email, hideFromAddressBook, firstName,
                                              initials, lastName,
                                              address, city, state, zip, country, jobTitle, company, department,
                                              office,
                                              managerAccountName, businessPhone, fax, homePhone, mobilePhone, pager,
                                              webPage, notes, useMapiRichTextFormat,
                                              defaultOrganizationDomain);
        }

        public virtual ExchangeContact GetContactMailFlowSettings(string accountName)
        {
            return GetContactMailFlowSettingsInternal(accountName);
        }

        public virtual void SetContactMailFlowSettings(
            string accountName,
            string[] acceptAccounts,
            string[] rejectAccounts,
            bool requireSenderAuthentication)
        {
            SetContactMailFlowSettingsInternal(accountName, acceptAccounts, rejectAccounts,
                                               requireSenderAuthentication);
        }
        #endregion

        #region DistributionList
        /// <summary>
        /// The managers, address lists and import information are passed through unchanged.
        /// </summary>
        public virtual void CreateDistributionList(
            string organizationId,
            string organizationDistinguishedName,
            string displayName,
            string accountName,
            string name,
            string domain,
            string[] managedBy,
            string[] addressLists,
            ImportInfo importInfo)
        {
            CreateDistributionListInternal(organizationId, organizationDistinguishedName, displayName, accountName,
                                           name, domain, managedBy, addressLists, importInfo);
        }

        public virtual void DeleteDistributionList(string accountName)
        {
            DeleteDistributionListInternal(accountName);
        }

        public virtual ExchangeDistributionList GetDistributionListGeneralSettings(string accountName)
        {
            return GetDistributionListGeneralSettingsInternal(accountName);
        }

        public virtual void SetDistributionListGeneralSettings(
            string accountName,
            string displayName,
            bool hideFromAddressBook,
            ExchangeAccount[] managedBy,
            ExchangeAccount[] members,
            string notes,
            string[] addressLists)
        {
            // Managers and members are passed as ExchangeAccount objects, not the plain
            // account-name strings used by the member add and remove methods below.
            SetDistributionListGeneralSettingsInternal(accountName, displayName, hideFromAddressBook, managedBy,
                                                       members, notes, addressLists);
        }

        /// <summary>
        /// The addressLists argument travels with the member change to the internal method, as it
        /// does for removal and mail-flow settings.
        /// </summary>
        public virtual void AddDistributionListMembers(string accountName, string[] memberAccounts, string[] addressLists)
        {
            AddDistributionListMembersInternal(accountName, memberAccounts, addressLists);
        }

        public virtual void RemoveDistributionListMembers(string accountName, string[] memberAccounts,
                                                          string[] addressLists)
        {
            RemoveDistributionListMembersInternal(accountName, memberAccounts, addressLists);
        }

        public virtual ExchangeDistributionList GetDistributionListMailFlowSettings(string accountName)
        {
            return GetDistributionListMailFlowSettingsInternal(accountName);
        }

        public virtual void SetDistributionListMailFlowSettings(
            string accountName,
            string[] acceptAccounts,
            string[] rejectAccounts,
            bool requireSenderAuthentication,
            string[] addressLists)
        {
            SetDistributionListMailFlowSettingsInternal(accountName, acceptAccounts, rejectAccounts,
                                                        requireSenderAuthentication, addressLists);
        }

        /// <summary>
        /// Calls the abstract GetDistributionListEmailAddressesInternal, so the result comes from
        /// the derived provider's implementation.
        /// </summary>
        public virtual ExchangeEmailAddress[] GetDistributionListEmailAddresses(string accountName)
        {
            return GetDistributionListEmailAddressesInternal(accountName);
        }
        #endregion

        #endregion
    }
}
