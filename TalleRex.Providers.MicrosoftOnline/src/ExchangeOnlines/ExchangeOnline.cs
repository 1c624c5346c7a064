/*
 * Manages Exchange Online mailboxes for a tenant by running Exchange PowerShell cmdlets. It reads,
 * creates, enables, disables and updates mailboxes, public folders, contact details, custom
 * attributes, mail tips, e-mail addresses and mail flow. Commands go out on one of two paths:
 * typed EoRunspaceCommand/EoRunspaceScript objects run by an IRunspaceExecutor, or raw PowerShell
 * strings sent through the shared EoRunspacePool.Instance singleton. On both paths, the caller's
 * credentials keep only their TenantPrincipalName. The user name and password come from the
 * derived class's tenant-admin or partner properties. PSObject results are read by property name
 * through the field helpers and returned as mailbox data objects.
 */
namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    using TalleRex.Extensions;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using TalleRex.Providers.Common;

    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        /// <summary>
        /// Prefix of the proxy-address entries that GetMailboxEmailAddress keeps. Its own value is
        /// lower case, so entries are lower-cased before they are compared with it.
        /// </summary>
        private const string SmtpProtocol = "smtp:";

        /// <summary>
        /// Derived classes supply these four secrets. The tenant-admin pair is used first, and each
        /// partner value is used only where the matching tenant-admin value is null.
        /// </summary>
        protected abstract string PartnerUserName { get; }

        protected abstract string PartnerPassword { get; }

        protected abstract string MsolTenantAdminUserName { get; }

        protected abstract string MsolTenantAdminPassword { get; }

        public bool CheckAccountCredentials(
            string username,
            string password)
        {
            return true;
        }

        /// <summary>
        /// Reads a named member of a PowerShell result object and expects that member to be present
        /// on the object.
        /// </summary>
        internal object GetPSObjectProperty(PSObject obj, string name)
        {
            return obj.Members[name].Value;
        }

        /// <summary>
        /// Turns a property value into a string, returning null for a null value instead of
        /// throwing.
        /// </summary>
        internal string ObjToString(object obj)
        {
            string result = null;

            if (obj != null)
            {
                result = obj.ToString();
            }

            return result;
        }

        /// <summary>
        /// Lazily yields the values of CustomAttribute1 through CustomAttribute15, in that order,
        /// so the list always has 15 entries even when some are null.
        /// </summary>
        internal IEnumerable<string> GetAttributes(PSObject item)
        {
            int count = 15;

            for (int i = 0; i < count; i++)
            {
                yield return GetFieldStringValue(item, "CustomAttribute" + (i + 1));
            }
        }

        public string GetFieldStringValue(PSObject item, string fieldName)
        {
            return this.ObjToString(this.GetPSObjectProperty(item, fieldName));
        }

        /// <summary>
        /// Convert.ChangeType cannot turn a null value into a value type such as bool, so an empty
        /// property read as bool throws instead of returning false.
        /// </summary>
        public T GetFieldValue<T>(PSObject item, string fieldName)
        {
            return (T)Convert.ChangeType(this.GetPSObjectProperty(item, fieldName), typeof(T));
        }

        // Keys each mailbox by its Name in lower case and gives it the Get-User row of the same name,
        // or of the name before an underscore suffix.
        private Dictionary<string, MaiboxShellResult> PairMailboxesWithUsers(List<PSObject> mailboxes, List<PSObject> users)
        {
            Dictionary<string, MaiboxShellResult> allResult = new Dictionary<string, MaiboxShellResult>();
            // Dictionary.Add throws if two mailboxes have names that differ only in case, because
            // keys are lower-cased first.
            mailboxes.ForEach(mailbox => allResult.Add(GetFieldStringValue(mailbox, "Name").ToLower(), new MaiboxShellResult() { Mailbox = mailbox }));
            users.ForEach(user =>
            {
                string name = (GetFieldStringValue(user, "Name")?.ToLower() ?? "");
                if (allResult.ContainsKey(name))
                    allResult[name].User = user;
                else
                {
                    // A user name with no direct match is cut at its first underscore, so "jdoe_2"
                    // is tried again as "jdoe". A name without an underscore stays the same and
                    // simply finds no match.
                    name = name.Split('_').First();
                    if (allResult.ContainsKey(name))
                        allResult[name].User = user;
                }
            });
            return allResult;
        }

        /// <summary>
        /// Builds new credentials instead of changing the caller's object. Each field is chosen on
        /// its own, so a null tenant-admin password falls back to the partner password even when
        /// the tenant-admin user name is set.
        /// </summary>
        private ExchangeOnlineCredentials GetExchangeOnlineCredentials(ExchangeOnlineCredentials credentials)
        {
            return new ExchangeOnlineCredentials
            {
                UserName = this.MsolTenantAdminUserName ?? this.PartnerUserName,
                Password = this.MsolTenantAdminPassword ?? this.PartnerPassword,
                TenantPrincipalName = credentials.TenantPrincipalName
            };
        }

        /// <summary>
        /// Uses the same credential substitution as GetExchangeOnlineCredentials and wraps the
        /// result in a new executor for the typed command path.
        /// </summary>
        private IRunspaceExecutor GetRunspaceExecutor(ExchangeOnlineCredentials credentials)
        {
            credentials = new ExchangeOnlineCredentials
            {
                UserName = this.MsolTenantAdminUserName ?? this.PartnerUserName,
                Password = this.MsolTenantAdminPassword ?? this.PartnerPassword,
                TenantPrincipalName = credentials.TenantPrincipalName
            };

            return new EoRunspaceExecutor(credentials);
        }

        public List<ExchangeOnlineMailboxTableItem> GetExchangeOnlineMailBoxes(
            ExchangeOnlineCredentials credentials,
            string userPrincipalName = null)
        {
            IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
            var command = new EoRunspaceCommand("Get-Mailbox");
            // Without a user principal name the command has no identity, so every mailbox visible
            // to the tenant is returned.
            if (!string.IsNullOrEmpty(userPrincipalName)) command.AddIdentity(userPrincipalName);
            return executor.Execute<ExchangeOnlineMailboxTableItem>(command).ToList();
        }

        public List<ExchangeOnlinePublicFolder> GetExchangeOnlinePublicFolders(
            ExchangeOnlineCredentials credentials)
        {
            try
            {
                IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
                var command = new EoRunspaceCommand("Get-PublicFolder");
                command.AddParameter("GetChildren", new SwitchParameter(true));
                return executor.Execute<ExchangeOnlinePublicFolder>(command).ToList();
            }
            catch (System.Exception ex)
            {
                // The error text is searched for "HoldForMigration", and in that case an empty
                // list is returned. Any other failure is rethrown with its original stack trace.
                if (ex.ToString().Contains("HoldForMigration"))
                {
                    return new List<Base.ExchangeOnlineServices.ExchangeOnlinePublicFolder>();
                }
                throw;
            }
        }

        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(
            ExchangeOnlineCredentials credentials,
            string identity)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            string cmd = "Get-Mailbox";
            this.AddParameterIfNotNull(ref cmd, "Identity", identity);

            // First() throws when the command returns no objects, so a missing mailbox ends in an
            // exception and not in null.
            return EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd)
                .First().ConvertTo<ExchangeOnlineMailbox>();
        }

        public void EnableMailbox(
            ExchangeOnlineCredentials credentials,
            string identity)
        {
            IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);

            var command = new EoRunspaceScript("Enable-Mailbox")
                .AddIdentity(identity);

            executor.Execute(command);
        }

        public void DisableMailbox(
            ExchangeOnlineCredentials credentials,
            string identity)
        {
            IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);

            // The Archive switch is added with no value, so disabling also covers the mailbox's
            // archive.
            var command = new EoRunspaceScript("Disable-Mailbox")
                .AddIdentity(identity)
                .AddParameterWithoutValue("Archive")
                .AddConfirm();

            executor.Execute(command);
        }

        public ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            // The mailbox and its user are fetched in two separate calls and then joined by name
            // through PairMailboxesWithUsers.
            var cmd = new List<string>() { "Get-Mailbox -Identity '" + EscapeSingleQuoted(mailboxName) + "'" };
            List<PSObject> recipients = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd).ToList();

            cmd.Clear();
            cmd.Add("Get-Mailbox -Identity '" + EscapeSingleQuoted(mailboxName) + "' | Get-User");
            List<PSObject> users = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd).ToList();

            Dictionary<string, MaiboxShellResult> allResult = PairMailboxesWithUsers(recipients, users);

            // FirstOrDefault returns null when no mailbox came back. A mailbox without a paired
            // user gets empty first name, initials and last name.
            return allResult.Values.Select(item => new ExchangeOnlineMailboxGeneral
            {
                Alias = GetFieldStringValue(item.Mailbox, "Alias"),
                DisplayName = GetFieldStringValue(item.Mailbox, "DisplayName"),
                CustomAttributes = GetAttributes(item.Mailbox).ToList(),
                FirstName = item.User == null ? "" : GetFieldStringValue(item.User, "FirstName"),
                Initials = item.User == null ? "" : GetFieldStringValue(item.User, "Initials"),
                LastName = item.User == null ? "" : GetFieldStringValue(item.User, "LastName"),
                HideFromAdressBook = this.GetFieldValue<bool>(item.Mailbox, "HiddenFromAddressListsEnabled")
            }).FirstOrDefault();
        }
        
        public ResultObject CreateMailbox(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            string password,
            ExchangeOnlineMailboxShortGeneral generalInformation)
        {
            // IsSuccess starts as true, and the result object is passed to ExecuteShellCommands
            // along with the commands.
            ResultObject result = new ResultObject { IsSuccess = true };
            credentials = this.GetExchangeOnlineCredentials(credentials);
            
            List<string> cmd = new List<string>();
            // This command sets the PowerShell variable $secureString, which the New-Mailbox
            // command uses. The two commands must stay in this order in the same list.
            cmd.Add(string.Format("$secureString = ConvertTo-SecureString -String '{0}' -AsPlainText -Force", EscapeSingleQuoted(password)));
            // Placeholder {0} appears twice, so the alias is also used as the mailbox Name. The
            // mailboxName argument becomes the MicrosoftOnlineServicesID.
            cmd.Add(string.Format("New-Mailbox -Alias '{0}' -Name '{0}' -DisplayName '{1}' -FirstName '{2}' -LastName '{3}' -Initials '{4}' -MicrosoftOnlineServicesID '{5}' -Password $secureString", EscapeSingleQuoted(generalInformation.Alias), EscapeSingleQuoted(generalInformation.DisplayName), EscapeSingleQuoted(generalInformation.FirstName), EscapeSingleQuoted(generalInformation.LastName), EscapeSingleQuoted(generalInformation.Initials), EscapeSingleQuoted(mailboxName)));
            EoRunspacePool.Instance.ExecuteShellCommands(credentials, cmd, result);
            return result;
        }

        public void SetMailboxGeneralInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxShortGeneral generalInformation)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);
            
            // The bool is formatted after a literal dollar sign, so true becomes $True and false
            // becomes $False in the script.
            string cmdSetMailboxCmd = string.Format ("Get-Mailbox -Identity '{0}' | Set-Mailbox -Alias '{1}' -DisplayName '{2}' -HiddenFromAddressListsEnabled ${3}",
            EscapeSingleQuoted(mailboxName), EscapeSingleQuoted(generalInformation.Alias), EscapeSingleQuoted(generalInformation.DisplayName), generalInformation.HideFromAdressBook);
            string cmdSetUserCmd = string.Format("Get-Mailbox -Identity '{0}' | Get-User | Set-User -FirstName '{1}' -LastName '{2}' -Initials '{3}'",
                EscapeSingleQuoted(mailboxName), EscapeSingleQuoted(generalInformation.FirstName), EscapeSingleQuoted(generalInformation.LastName), EscapeSingleQuoted(generalInformation.Initials));

            // Mailbox fields are set before user fields. Both commands look the mailbox up by the
            // same identity.
            var cmd = new List<string> { cmdSetMailboxCmd, cmdSetUserCmd };
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd);
        }

        public ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            var cmd = new List<string>() { string.Format("Get-Mailbox -Identity '{0}'", EscapeSingleQuoted(mailboxName)) };
            List<PSObject> recipients = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd).ToList();

            cmd.Clear();
            cmd.Add(string.Format("Get-Mailbox -Identity '{0}' | Get-User", EscapeSingleQuoted(mailboxName)));
            List<PSObject> users = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd).ToList();

            Dictionary<string, MaiboxShellResult> allResult = PairMailboxesWithUsers(recipients, users);
            
            // The user row supplies all the contact fields. Several names differ from the
            // properties read: Country comes from CountryOrRegion, State from StateOrProvince,
            // Street from StreetAddress and WorkPhone from Phone.
            return allResult.Values.Select(item => new ExchangeOnlineMailboxContactInformation
            {
                City = GetFieldStringValue(item.User, "City"),
                Country = GetFieldStringValue(item.User, "CountryOrRegion"),
                Fax = GetFieldStringValue(item.User, "Fax"),
                HomePhone = GetFieldStringValue(item.User, "HomePhone"),
                MobilePhone = GetFieldStringValue(item.User, "MobilePhone"),
                Notes = GetFieldStringValue(item.User, "Notes"),
                PostalCode = GetFieldStringValue(item.User, "PostalCode"),
                State = GetFieldStringValue(item.User, "StateOrProvince"),
                Street = GetFieldStringValue(item.User, "StreetAddress"),
                WebPage = GetFieldStringValue(item.User, "WebPage"),
                WorkPhone = GetFieldStringValue(item.User, "Phone"),
                Office = GetFieldStringValue(item.User, "Office")
            }).FirstOrDefault();
        }

        public void SetMailBoxContactInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxContactInformation contactInformation)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            // All twelve contact fields are sent on every call, so a null or empty value in
            // contactInformation is written as an empty string and not left unchanged.
            string cmd = string.Format("Get-Mailbox -Identity '{0}' | Get-User | Set-User -City '{1}' -CountryOrRegion '{2}' -Fax '{3}' -HomePhone '{4}' -MobilePhone '{5}' -Notes '{6}' -PostalCode '{7}' -StateOrProvince '{8}' -StreetAddress '{9}' -WebPage '{10}' -Phone '{11}' -Office '{12}'",
                EscapeSingleQuoted(mailboxName), EscapeSingleQuoted(contactInformation.City), EscapeSingleQuoted(contactInformation.Country), EscapeSingleQuoted(contactInformation.Fax), EscapeSingleQuoted(contactInformation.HomePhone), EscapeSingleQuoted(contactInformation.MobilePhone), 
                EscapeSingleQuoted(contactInformation.Notes), EscapeSingleQuoted(contactInformation.PostalCode), EscapeSingleQuoted(contactInformation.State), EscapeSingleQuoted(contactInformation.Street), EscapeSingleQuoted(contactInformation.WebPage), 
                EscapeSingleQuoted(contactInformation.WorkPhone), EscapeSingleQuoted(contactInformation.Office));

            var cmdList = new List<string> { cmd };
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmdList);
        }

        public void SetMailBoxCustomAttributes(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            string cmd = string.Format("Get-Mailbox -Identity '{0}' | Set-Mailbox ", EscapeSingleQuoted(mailboxName));
            // List index i sets CustomAttribute(i+1). A list of three values sets only
            // CustomAttribute1 to CustomAttribute3 and leaves the others unchanged, and an empty
            // list sends Set-Mailbox with no attribute parameters.
            for (int i = 0; i < attributes.CustomAttributes.Count(); i++)
            {
                cmd += string.Format("-CustomAttribute{0} '{1}' ", i+1, EscapeSingleQuoted(attributes.CustomAttributes[i]));
            }

            var cmdList = new List<string> { cmd };
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmdList);
        }

        public ExchangeOnlineMailboxMailTips GetMailBoxMailTip(
            ExchangeOnlineCredentials credentials,
            string mailboxName)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            var cmd = new List<string>() { string.Format("Get-Mailbox -Identity '{0}'", EscapeSingleQuoted(mailboxName)) };
            List<PSObject> recipients = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd).ToList();

            cmd.Clear();
            cmd.Add(string.Format("Get-Mailbox -Identity '{0}' | Get-User", EscapeSingleQuoted(mailboxName)));
            List<PSObject> users = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmd).ToList();

            Dictionary<string, MaiboxShellResult> allResult = new Dictionary<string, MaiboxShellResult>();
            // Unlike PairMailboxesWithUsers, this keys by the exact Name, and only the mailbox's
            // MailTip property is read.
            recipients.ForEach(mailbox => allResult.Add(GetFieldStringValue(mailbox, "Name"), new MaiboxShellResult() { Mailbox = mailbox }));
            users.ForEach(user => allResult[GetFieldStringValue(user, "Name")].User = user);

            return allResult.Values.Select(item => new ExchangeOnlineMailboxMailTips
            {
                MailTips = GetFieldStringValue(item.Mailbox, "MailTip"),
            }).FirstOrDefault();
        }

        public void SetMailBoxMailTip(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxMailTips mailtip)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);

            string cmd = string.Format("Get-Mailbox -Identity '{0}' | Set-Mailbox -MailTip '{1}'", EscapeSingleQuoted(mailboxName), EscapeSingleQuoted(mailtip.MailTips));

            var cmdList = new List<string> { cmd };
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmdList);
        }

        public void SetMailboxType(string identity, string accountType, ExchangeOnlineCredentials credentials)
        {
            // Unlike the other setters, this keeps the caller's credentials when they already
            // carry a user name. The configured accounts are used only when UserName is null or
            // empty.
            if (string.IsNullOrEmpty(credentials.UserName))
                credentials = this.GetExchangeOnlineCredentials(credentials);

            string cmd = string.Format("Get-Mailbox -Identity '{0}' | Set-Mailbox -Type '{1}'", EscapeSingleQuoted(identity), EscapeSingleQuoted(accountType));
            var cmdList = new List<string> { cmd };
            EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, cmdList);
        }

        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(
            ExchangeOnlineCredentials credentials,
            string identity)
        {
            IRunspaceExecutor executor = this.GetRunspaceExecutor(credentials);
            var command = new EoRunspaceCommand("Get-Mailbox").AddIdentity(identity);
            ExchangeOnlineMailbox mailbox;
            
            // The mailbox is read first to get its PrimaryEmailAddress. If the mailbox is missing
            // or the call throws for any reason, the method returns an empty list instead of
            // failing.
            try
            {
                mailbox = executor.Execute<ExchangeOnlineMailbox>(command).FirstOrDefault();
                if (mailbox == null)
                {
                    return new List<ExchangeOnlineEmailAddress>();
                }
            }
            catch (Exception)
            {
                return new List<ExchangeOnlineEmailAddress>();
            }

            var script = new EoRunspaceScript<ExchangeOnlineMailbox>("Get-Mailbox")
                .AddIdentity(identity)
                .Select(x => x.EmailAddresses);
            return executor.Execute(script)
                .Where(x => x.ToString().ToLowerInvariant().StartsWith(SmtpProtocol))
                .Select(
                    x =>
                        new ExchangeOnlineEmailAddress
                        {
                            EmailAddress = x.ToString(),
                            IsPrimary =
                                mailbox.PrimaryEmailAddress.ToLowerInvariant() ==
                                    x.ToString().ToLowerInvariant().Replace(SmtpProtocol, string.Empty)
                        }).ToList();
        }

        public void SetMailBoxAddresses(
            ExchangeOnlineCredentials credentials,
            string identity,
            List<ExchangeOnlineEmailAddress> addresses)
        {
            // The current addresses are read first so that the update can compare the old list
            // with the requested one.
            var oldAddresses = this.GetMailboxEmailAddress(credentials, identity);
            this.UpdateRecipientEmailAddresses(credentials, ExchangeOnlineRecipientType.UserMailbox, identity, oldAddresses, addresses);
        }

        public void AddMailBoxAddress(
            ExchangeOnlineCredentials credentials,
            string identity,
            string address,
            ExchangeOnlineRecipientType recipientType)
        {
            // The caller chooses the recipient type here, while the other mailbox address methods
            // always use UserMailbox.
            this.AddRecipientEmailAddress(credentials, recipientType, identity, address);
        }

        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(
            ExchangeOnlineCredentials credentials,
            string identity)
        {
            credentials = this.GetExchangeOnlineCredentials(credentials);
            // Passes the already substituted credentials to the shared recipient mail-flow reader
            // with the UserMailbox type.
            return this.GetRecipientMailFlow<ExchangeOnlineMailboxMailFlow>(
                credentials,
                identity,
                ExchangeOnlineRecipientType.UserMailbox);
        }

        public void SetMailboxMailFlow(
            ExchangeOnlineCredentials credentials,
            string identity,
            ExchangeOnlineMailboxMailFlow mailFlow)
        {
            // Credentials are replaced in the same way as in GetMailboxMailFlow before the shared
            // recipient setter runs.
            credentials = this.GetExchangeOnlineCredentials(credentials);
            this.SetRecipientMailFlow(credentials, identity, ExchangeOnlineRecipientType.UserMailbox, mailFlow);
        }
    }
}
