/*
 * Manages Exchange Online objects by running PowerShell cmdlets. It covers outbound connectors,
 * mailbox statistics and settings, ActiveSync mobile devices, mailbox storage usage and recipient
 * mail flow. Most methods build a cmdlet with an EoRunspaceCommand builder, get an executor for
 * the given credentials from GetRunspaceExecutor, and run it. Results come back either as typed
 * objects or as raw PSObjects that are mapped by hand through GetMobileDeviceObject. Storage usage
 * works differently: it assembles plain command strings with two private helpers and runs them
 * through the shared EoRunspacePool instance. Many read methods swallow failures and return null
 * or skip the item, while write methods such as WipeDataFromDevice pass errors on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Management.Automation.Runspaces;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.Base.Common.Runspace.Actions;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    /// <summary>
    /// Provides access to Exchange Online through Powershell
    /// </summary>
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
		

        #region Method to work with Connectors
        /// <summary>
        /// Create Outbound Connector
        /// </summary>
        public void CreateOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector)
        {
            // The connector's Identity becomes the Name parameter of New-OutboundConnector. The
            // other four parameters are bound through property selectors on the connector type,
            // each paired with the connector's own value. Exceptions from the executor are not
            // caught.
            IRunspaceCommandBuilder<ExchangeOnlineOutboundConnector> builder = new EoRunspaceCommand<ExchangeOnlineOutboundConnector>("New-OutboundConnector")
                .AddParameter("Name", connector.Identity)
                .AddParameter(c => c.SmartHosts, connector.SmartHosts)
                .AddParameter(c => c.IsTransportRuleScoped, connector.IsTransportRuleScoped)
                .AddParameter(c => c.UseMxRecord, connector.UseMxRecord)
                .AddParameter(c => c.RecipientDomains, connector.RecipientDomains);

            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);
            executor.Execute(builder);
        }

        public void UpdateOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector)
        {
            // Unlike creation, which picks five values, Set-OutboundConnector receives whatever
            // parameters AddParametersFromObject derives from the whole connector object.
            IRunspaceCommandBuilder<ExchangeOnlineOutboundConnector> builder = new EoRunspaceCommand<ExchangeOnlineOutboundConnector>("Set-OutboundConnector")
                .AddParametersFromObject(connector);

            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);
            executor.Execute(builder);
        }

        public void RemoveOutboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);

            // Removal targets the connector by identity and adds the builder's confirm handling.
            // Any failure reaches the caller.
            IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Remove-OutboundConnector")
                .AddIdentity(identity)
                .AddConfirm();

            executor.Execute(builder);
        }
        #endregion

        #region Mailboxes Statistics
        /// <summary>
        /// A null or empty identity returns null without contacting the service. A command that
        /// throws also yields null, and so does an empty result through FirstOrDefault. Callers
        /// therefore cannot tell a missing mailbox from a failed call.
        /// </summary>
        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(ExchangeOnlineCredentials credentials, string identity)
        {
            if (string.IsNullOrEmpty(identity))
                return null;

            IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

            IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Get-MailboxStatistics")
                .AddIdentity(identity);

            try
            {               
                return powershellExecutor.Execute<ExchangeOnlineMailboxStatistics>(builder).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Null or empty input gives an empty array rather than null, unlike GetMailboxStatistics.
        /// One executor is reused for a separate Get-MailboxStatistics call per identity.
        /// Identities that throw or return nothing are skipped silently, so the result can be
        /// shorter than the input. For example, with three identities where the second fails, two
        /// entries come back in input order.
        /// </summary>
        public ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(ExchangeOnlineCredentials credentials, string[] identities)
        {
            List<ExchangeOnlineMailboxStatistics> mailboxesStatistics = new List<ExchangeOnlineMailboxStatistics>();

            if (identities == null || identities.Length == 0)
                return mailboxesStatistics.ToArray();

            IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

            foreach (string identity in identities)
            {
                IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Get-MailboxStatistics")
                    .AddIdentity(identity);

                try
                {
                    ExchangeOnlineMailboxStatistics statistics = powershellExecutor.Execute<ExchangeOnlineMailboxStatistics>(builder).FirstOrDefault();
                    if (statistics != null)
                    {
                        // MailboxName is overwritten with the requested identity, so callers can
                        // match each returned entry to the identity they passed in.
                        statistics.MailboxName = identity;
                        mailboxesStatistics.Add(statistics);
                    }
                }
                catch
                {
                    
                }
            }

            return mailboxesStatistics.ToArray();
        }
        #endregion

        #region Mailbox Setter Methods
        /// <summary>
        /// AutoAddSignature is always sent as true together with both the HTML and plain-text
        /// signatures. Errors from the executor propagate to the caller.
        /// </summary>
        public void SetMailboxSignature(string identity, string signatureHtml, string signatureText, ExchangeOnlineCredentials credentials)
        {
            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);

            IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Set-MailboxMessageConfiguration")
                .AddIdentity(identity)
                .AddParameter("AutoAddSignature", true)
                .AddParameter("SignatureHtml", signatureHtml)
                .AddParameter("SignatureText", signatureText);

            executor.Execute(builder);
        }

        public void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth, ExchangeOnlineCredentials credentials)
        {
            IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

            IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Set-Mailbox")
                .AddIdentity(accountName);

            // When forwarding is turned off, ForwardingAddress and ForwardingSmtpAddress are sent
            // as null and DeliverToMailboxAndForward as false, clearing any earlier forwarding. The
            // forwarding targets and forwardToBoth are ignored in that case.
            if (enableForwarding)
            {
                builder.AddParameter("ForwardingAddress", forwardingAccountName.ToNullIfEmpty());
                builder.AddParameter("ForwardingSmtpAddress", forwardingSmtpAddress.ToNullIfEmpty());
                // DeliverToMailboxAndForward decides whether a copy is also kept in the mailbox
                // while forwarding.
                builder.AddParameter("DeliverToMailboxAndForward", forwardToBoth);
            }
            else
            {
                builder.AddParameter("ForwardingAddress", null);
                builder.AddParameter("ForwardingSmtpAddress", null);
                builder.AddParameter("DeliverToMailboxAndForward", false);
            }

            powershellExecutor.Execute(builder);
        }
        #endregion

        #region Mobile Devices

        /// <summary>
        /// A null or empty identity returns null, and so does any exception, while a mailbox with
        /// no devices gives an empty array. Each returned PSObject is mapped by
        /// GetMobileDeviceObject. A mapping failure on any one device, such as a missing Identity,
        /// sends control to the catch block and discards the whole list.
        /// </summary>
        public ExchangeOnlineMobileDevice[] GetMobileDevices(ExchangeOnlineCredentials credentials, string identity)
        {
            if (string.IsNullOrEmpty(identity))
                return null;

            IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

            IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Get-ActiveSyncDeviceStatistics")
                .AddParameter("Mailbox", identity);

            List<ExchangeOnlineMobileDevice> devices = new List<ExchangeOnlineMobileDevice>();
            // This single variable is reused for each device in the loop and holds only the last
            // mapped device.
            ExchangeOnlineMobileDevice user = null;
            try
            {
                var result = powershellExecutor.Execute(builder);
                if (result != null)
                {
                    foreach (var psObject in result)
                    {
                        user = GetMobileDeviceObject(psObject);
                        devices.Add(user);
                    }
                }
            }
            catch
            {
                return null;
            }
            return devices.ToArray();
        }

        /// <summary>
        /// Gets psobject identity (the first one). If no identity found - then exception will be thrown
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetPSObjectIdentity(PSObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj", "PSObject is not specified");

            // A missing Identity member is reported as an ArgumentException, so callers such as
            // GetMobileDeviceObject fail instead of receiving an empty id.
            var prop = obj.Members["Identity"];

            if (prop == null)
                throw new ArgumentException("PSObject does not contain Identity property", "obj");

            return prop.Value.ToString();
        }

        /// <summary>
        /// Converts nullable value to DateTime (if value is null - then DateTime.MinValue returned)
        /// </summary>
        public DateTime ConvertNullableToDateTime(DateTime? value)
        {
            DateTime result = DateTime.MinValue;
            if (value.HasValue)
                result = value.Value;

            return result;
        }

        /// <summary>
        /// A null value becomes 0. Otherwise Convert.ToInt32 is applied, which throws
        /// OverflowException when the value is above Int32.MaxValue, for example a uint of
        /// 3000000000.
        /// </summary>
        public int ConvertNullableToInt32<T>(T? value) where T : struct
        {
            int result = 0;
            if (value != null)
                result = Convert.ToInt32(value.Value);

            return result;
        }

        /// <summary>
        /// Maps one Get-ActiveSyncDeviceStatistics result onto ExchangeOnlineMobileDevice. Missing
        /// dates become DateTime.MinValue. The direct casts on GetPSObjectProperty results throw
        /// InvalidCastException if a property holds a different type.
        /// </summary>
        public ExchangeOnlineMobileDevice GetMobileDeviceObject(PSObject obj)
        {
            ExchangeOnlineMobileDevice mobileDevice = new ExchangeOnlineMobileDevice();
            mobileDevice.Id = GetPSObjectIdentity(obj);
            mobileDevice.FirstSyncTime = ConvertNullableToDateTime((DateTime?)GetPSObjectProperty(obj, "FirstSyncTime"));
            mobileDevice.LastPolicyUpdateTime = ConvertNullableToDateTime((DateTime?)GetPSObjectProperty(obj, "LastPolicyUpdateTime"));
            mobileDevice.LastSyncAttemptTime = ConvertNullableToDateTime((DateTime?)GetPSObjectProperty(obj, "LastSyncAttemptTime"));
            mobileDevice.LastSuccessSync = ConvertNullableToDateTime((DateTime?)GetPSObjectProperty(obj, "LastSuccessSync"));
            mobileDevice.DeviceType = (string)GetPSObjectProperty(obj, "DeviceType");
            mobileDevice.DeviceID = (string)GetPSObjectProperty(obj, "DeviceID");
            mobileDevice.DeviceUserAgent = (string)GetPSObjectProperty(obj, "DeviceUserAgent");

            // The three wipe timestamps are kept as nullable locals because Status is derived from
            // them below. By that point the converted fields have turned null into
            // DateTime.MinValue.
            DateTime? value = (DateTime?)GetPSObjectProperty(obj, "DeviceWipeSentTime");
            
            mobileDevice.DeviceWipeSentTime = ConvertNullableToDateTime(value);

            DateTime? value2 = (DateTime?)GetPSObjectProperty(obj, "DeviceWipeRequestTime");
            mobileDevice.DeviceWipeRequestTime = ConvertNullableToDateTime(value2);
            DateTime? value3 = (DateTime?)GetPSObjectProperty(obj, "DeviceWipeAckTime");
            mobileDevice.DeviceWipeAckTime = ConvertNullableToDateTime(value3);
            // LastPingHeartbeat is read as a nullable uint and narrowed to int, with null mapped
            // to 0.
            mobileDevice.LastPingHeartbeat = ConvertNullableToInt32((uint?)GetPSObjectProperty(obj, "LastPingHeartbeat"));

            // Of the two callers, only GetMobileDevice sends ShowRecoveryPassword.
            // GetMobileDevices does not add that parameter when it builds its query.
            mobileDevice.RecoveryPassword = (string)GetPSObjectProperty(obj, "RecoveryPassword");
            mobileDevice.DeviceModel = (string)GetPSObjectProperty(obj, "DeviceModel");
            mobileDevice.DeviceIMEI = (string)GetPSObjectProperty(obj, "DeviceIMEI");
            mobileDevice.DeviceFriendlyName = (string)GetPSObjectProperty(obj, "DeviceFriendlyName");
            mobileDevice.DeviceOS = (string)GetPSObjectProperty(obj, "DeviceOS");
            mobileDevice.DeviceOSLanguage = (string)GetPSObjectProperty(obj, "DeviceOSLanguage");
            mobileDevice.DevicePhoneNumber = (string)GetPSObjectProperty(obj, "DevicePhoneNumber");

            // The acknowledgement time takes precedence over everything else. For example, a
            // request time with no acknowledgement gives PendingWipe, a sent time alone also gives
            // PendingWipe, and all three null gives OK.
            if (value3 != null)
                mobileDevice.Status = ExchangeOnlineMobileDeviceStatus.WipeSuccessful;
            else if (value2 != null || value != null)
                mobileDevice.Status = ExchangeOnlineMobileDeviceStatus.PendingWipe;
            else
                mobileDevice.Status = ExchangeOnlineMobileDeviceStatus.OK;

            return mobileDevice;
        }

        /// <summary>
        /// Fetches one device by id and asks for its recovery password. Only the first returned
        /// object is mapped. Null comes back when nothing matches or when anything throws,
        /// including credential or mapping errors.
        /// </summary>
        public ExchangeOnlineMobileDevice GetMobileDevice(ExchangeOnlineCredentials credentials, string id)
        {
            ExchangeOnlineMobileDevice device = null;

            try
            {
                IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

                IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Get-ActiveSyncDeviceStatistics").AddIdentity(id).AddParameter("ShowRecoveryPassword", true);
               
                var psObjects = powershellExecutor.Execute(builder);
                if (psObjects != null && psObjects.Any())
                {
                    device = GetMobileDeviceObject(psObjects.First());
                }
            }
            catch
            {
                return null;
            }
            return device;
        }

        public void WipeDataFromDevice(ExchangeOnlineCredentials credentials, string id)
        {
            IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

            // Confirm is passed as a false switch so the command runs without an interactive
            // prompt, which a remote runspace cannot answer. Errors are passed on to the
            // caller.
            IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Clear-ActiveSyncDevice").AddIdentity(id).AddParameter("Confirm", new SwitchParameter(false));

            powershellExecutor.Execute(builder);
        }

        /// <summary>
        /// Uses the same cmdlet as WipeDataFromDevice with Cancel set. Unlike the wipe, every
        /// failure is swallowed, so the caller cannot tell whether the cancel took effect.
        /// </summary>
        public void CancelRemoteWipeRequest(ExchangeOnlineCredentials credentials, string id)
        {
            try
            {
                IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

                IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Clear-ActiveSyncDevice").AddIdentity(id).AddParameter("Cancel", true).AddParameter("Confirm", new SwitchParameter(false));

                powershellExecutor.Execute(builder);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deletes the device partnership without prompting. As with cancel, exceptions are
        /// swallowed and the method returns normally either way.
        /// </summary>
        public void RemoveDevice(ExchangeOnlineCredentials credentials, string id)
        {
            try
            {
                IRunspaceExecutor powershellExecutor = GetRunspaceExecutor(credentials);

                IRunspaceCommandBuilder<object> builder = new EoRunspaceCommand("Remove-ActiveSyncDevice").AddIdentity(id).AddParameter("Confirm", new SwitchParameter(false));

                powershellExecutor.Execute(builder);
            }
            catch
            {

            }
        }
        #endregion

        #region Mailbox Storage Methods
        /// <summary>
        /// Appends a pipe to Select with each name single-quoted, so {"A", "B"} adds " | Select
        /// 'A', 'B'". A null or empty list leaves the command unchanged. The names are not escaped,
        /// and every caller in this file passes fixed literals.
        /// </summary>
        private void AddSelectParameterIfNotNull(ref string command, List<string> values)
        {
            if (values != null && values.Any())
            {
                command += String.Format(" | Select {0}", string.Join(", ", values.Select(s => "'" + s + "'")));
            }
        }
        /// <summary>
        /// The identity is escaped for a single-quoted PowerShell string, so a quote inside the
        /// name cannot end the literal early. A null identity adds nothing, and the cmdlet then
        /// runs without -Identity.
        /// </summary>
        private void AddIdentityParameterIfNotNull(ref string command, string identity)
        {
            if (identity != null)
            {
                command += String.Format(" -Identity '{0}'", CodeGeneration.EscapeSingleQuotedStringContent(identity));
            }
        }
        /// <summary>
        /// Builds a usage record from up to five command strings run on EoRunspacePool, reading
        /// only the first object each one returns. Credentials are first passed through
        /// GetExchangeOnlineCredentials. A query that returns nothing leaves its fields at their
        /// defaults. Any exception is logged and the whole record becomes null, which discards
        /// values already gathered.
        /// </summary>
        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled)
        {
            ExchangeOnlineMailboxStorageUsageDetailed usage = new ExchangeOnlineMailboxStorageUsageDetailed();

            usage.IsO365Account = true;
            credentials = GetExchangeOnlineCredentials(credentials);
            try
            {
                usage.MailboxName = mailboxName;
                usage.ArchiveDatabase = archiveDatabase;
                // Get-Mailbox - Properties to retrieve:
                var getMailboxCommand = "Get-Mailbox";
                AddIdentityParameterIfNotNull(ref getMailboxCommand, mailboxName);
                AddSelectParameterIfNotNull(ref getMailboxCommand, new List<string> { "ProhibitSendReceiveQuota", "RetentionPolicy" });

                // A null result from the pool's execution skips the quota and retention fields
                // instead of failing.
                var mailbox = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, getMailboxCommand).FirstOrDefault();

                if (mailbox != null)
                {
                    // ProhibitSendReceiveQuota is converted to bytes by
                    // ParseMailboxByteQuantifiedSizeProperty and becomes the mailbox limit.
                    usage.LimitSizeInBytes = ParseMailboxByteQuantifiedSizeProperty(mailbox, "ProhibitSendReceiveQuota");
                    usage.RetentionPolicy = mailbox.GetPropertyValue<string>("RetentionPolicy");
                }

                // Get-MailboxStatistics - Properties to retrieve:
                var getMailboxStatisticsCommand = "Get-MailboxStatistics";
                AddIdentityParameterIfNotNull(ref getMailboxStatisticsCommand, mailboxName);
                AddSelectParameterIfNotNull(ref getMailboxStatisticsCommand, new List<string> { "TotalItemSize", "LastLogoffTime", "LastLogonTime" });

                var mailboxStatistics = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, getMailboxStatisticsCommand).FirstOrDefault();

                if (mailboxStatistics != null)
                {
                    usage.TotalSizeInBytes = ParseMailboxByteQuantifiedSizeProperty(mailboxStatistics, "TotalItemSize");
                    usage.LastLogoffTime = (DateTime?)GetPSObjectProperty(mailboxStatistics, "LastLogoffTime");
                    usage.LastLogonTime = (DateTime?)GetPSObjectProperty(mailboxStatistics, "LastLogonTime");
                }

                // Get-MailboxFolderStatistics - Properties to retrieve:
                var getMunfolderstatsCommand = "Get-MailboxFolderStatistics";
                AddIdentityParameterIfNotNull(ref getMunfolderstatsCommand, mailboxName);
                AddSelectParameterIfNotNull(ref getMunfolderstatsCommand, new List<string> { "ItemsInFolderAndSubfolders" });

                var munfolderstats = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, getMunfolderstatsCommand).FirstOrDefault();

                if (munfolderstats != null)
                {
                    // Only the first folder row returned is read. The unboxing cast to int throws
                    // if the value is not a boxed int, which sends control to the catch block and
                    // makes the method return null.
                    usage.ItemsCount = (int)GetPSObjectProperty(munfolderstats, "ItemsInFolderAndSubfolders");
                }

                // Get-Mailboxstatistics -Archive - Properties to retrieve:
                usage.ArchiveSizeInBytes = 0;
                usage.LitigationSizeInBytes = 0;

                // The archive query runs only when ArchiveEnabled is true on the usage object.
                // Otherwise ArchiveSizeInBytes stays at the 0 set above.
                if (usage.ArchiveEnabled)
                {
                    var getMailboxStatisticsArchiveCommand = "Get-MailboxStatistics -Archive";
                    AddIdentityParameterIfNotNull(ref getMailboxStatisticsArchiveCommand, mailboxName);
                    AddSelectParameterIfNotNull(ref getMailboxStatisticsArchiveCommand, new List<string> { "TotalItemSize" });

                    var mailboxStatisticsArchive = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, getMailboxStatisticsArchiveCommand).FirstOrDefault();

                    if (mailboxStatisticsArchive != null)
                    {
                        usage.ArchiveSizeInBytes = ParseMailboxByteQuantifiedSizeProperty(mailboxStatisticsArchive, "TotalItemSize");
                    }
                }

                // Get-MailboxFolderStatistics - FolderScope RecoverableItems - Properties to retrieve:
                if (litigationHoldEnabled)
                {
                    // The Recoverable Items size is queried only when the caller reports
                    // litigation hold. Otherwise LitigationSizeInBytes stays 0.
                    var getMailboxFolderStatisticsRecoverableItemsCommand = "Get-MailboxFolderStatistics -FolderScope RecoverableItems";
                    AddIdentityParameterIfNotNull(ref getMailboxFolderStatisticsRecoverableItemsCommand, mailboxName);
                    AddSelectParameterIfNotNull(ref getMailboxFolderStatisticsRecoverableItemsCommand, new List<string> { "FolderAndSubfolderSize" });

                    var recoverableItemsStatistics = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, getMailboxFolderStatisticsRecoverableItemsCommand).FirstOrDefault();

                    if (recoverableItemsStatistics != null)
                    {
                        usage.LitigationSizeInBytes = ParseMailboxByteQuantifiedSizeProperty(recoverableItemsStatistics, "FolderAndSubfolderSize");
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and null tells the caller that no usage figures are
                // available.
                TalleRex.Core.Log.WriteError("Error on GetMailboxStorageUsageDetailed. ", ex);
                usage = null;
            }

            return usage;
        }
        #endregion

        #region Recipients Mail flow
        /// <summary>
        /// GetCommandByType picks the cmdlet from the recipient type. The includer attaches
        /// AcceptAccounts and RejectAccounts to the query using the same executor. Unlike the other
        /// getters here, First() throws InvalidOperationException on an empty result, and no
        /// exception is caught.
        /// </summary>
        private T GetRecipientMailFlow<T>(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineRecipientType type)
            where T : ExchangeOnlineMailFlow, new()
        {
            string cmd = GetCommandByType(type);

            var executor = GetRunspaceExecutor(credentials);
            var includer = new ExchangeOnlineAccountIncluder(executor);

            IRunspaceCommandBuilder<ExchangeOnlineMailFlow> builder = new EoRunspaceCommand<ExchangeOnlineMailFlow>(cmd)
                .AddIdentity(identity)
                .IncludeProperty(x => x.AcceptAccounts, includer)
                .IncludeProperty(x => x.RejectAccounts, includer);

            return executor.Execute<T>(builder).First();
        }        
        #endregion

    }
}
