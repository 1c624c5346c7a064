/*
 * Reads and writes Exchange Online mailbox settings and mail contacts by running PowerShell
 * cmdlets for a tenant. Cmdlets go one of two ways: as typed commands through the executor from
 * GetRunspaceExecutor, or as raw command strings through
 * EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors. Raw strings put each value inside
 * single quotes and pass it through EscapeQuoted first. SetMailboxFeatures reads the current state
 * with GetMailboxFeatures, then sends client-access flags only where they differ, toggles the
 * archive only on change, and disables then re-enables unified messaging when its policy, SIP
 * identifier or phone number changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Text.RegularExpressions;
using TalleRex.Extensions;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.ExchangeOnlineServices.Enums;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines {
	public abstract partial class ExchangeOnline: HostingServiceProviderBase, IExchangeOnlineServer {
		/// <summary>
		/// Reads the auto-reply configuration; First throws if the cmdlet returns no object.
		/// </summary>
		public ExchangeOnlineOutOfOffice GetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity) {
			var executor = GetRunspaceExecutor(credentials);

			var command = new EoRunspaceCommand("Get-MailboxAutoReplyConfiguration").AddIdentity(identity);

			return executor.Execute<ExchangeOnlineOutOfOffice>(command).First();
		}

		/// <summary>
		/// Every parameter comes from the settings object, added to
		/// Set-MailboxAutoReplyConfiguration alongside the identity.
		/// </summary>
		public void SetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineOutOfOffice settings) {
			var executor = GetRunspaceExecutor(credentials);
			var command = new EoRunspaceCommand("Set-MailboxAutoReplyConfiguration").AddIdentity(identity).AddParametersFromObject(settings);

			executor.Execute(command);
		}

		/// <summary>
		/// Builds a feature snapshot from a fixed series of cmdlets. The single commands list is
		/// cleared before each reuse, so each pool call runs exactly one cmdlet. Policy lists come
		/// first, then the mailbox, client-access and unified-messaging data.
		/// </summary>
		public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName) {
			// The credentials returned here replace the argument, and every later call in this
			// method uses them.
			credentials = GetExchangeOnlineCredentials(credentials);
			var executor = GetRunspaceExecutor(credentials);
			var result = new ExchangeOnlineMailoboxFeatures();

			var commands = new List<string>();

			commands.Add("Get-RoleAssignmentPolicy");
			var roleAssignmentPolicies = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();
			// Role assignment policies are listed by Id, while retention and address book policies
			// below are listed by Name.
			result.RoleAssignmentPolicies = roleAssignmentPolicies.Select(x => x.GetPropertyValue<string>("Id")).ToList();

			commands.Clear();
			commands.Add("Get-RetentionPolicy");
			var retentionPolicies = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();
			result.RetentionPolicies = retentionPolicies.Select(x => x.GetPropertyValue<string>("Name")).ToList();

			commands.Clear();
			commands.Add("Get-AddressBookPolicy");
			var addressBookPolicies = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();
			result.AddressBookPolices = addressBookPolicies.Select(x => x.GetPropertyValue<string>("Name")).ToList();

			commands.Clear();
			// The mailbox name is escaped before it goes between single quotes, so O'Neil becomes
			// 'O''Neil' and still parses as one argument.
			commands.Add($"Get-Mailbox -Identity '{EscapeQuoted(mailboxName)}'");
			var mailboxPso = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).FirstOrDefault();

			result.CurrentRoleAssignmentPolicy = mailboxPso.GetPropertyValue<string>("RoleAssignmentPolicy");
			result.CurrentRetentionPolicy = mailboxPso.GetPropertyValue<string>("RetentionPolicy");
			result.CurrentAddressBookPolicy = mailboxPso.GetPropertyValue<string>("AddressBookPolicy");
			result.LitigationHold = mailboxPso.GetPropertyValue<bool>("LitigationHoldEnabled");
			// The archive counts as enabled whenever the mailbox reports a non-empty
			// ArchiveDatabase.
			result.ArchiveEnabled = !string.IsNullOrEmpty(mailboxPso.GetPropertyValue<string>("ArchiveDatabase"));
			result.UmEnabled = mailboxPso.GetPropertyValue<bool>("UMEnabled");
			result.HideFromAdressBook = mailboxPso.GetPropertyValue<bool>("HiddenFromAddressListsEnabled");
			var forwardingAddress = mailboxPso.GetPropertyValue<string>("ForwardingAddress");
			result.ForwardingEnabled = !string.IsNullOrEmpty(forwardingAddress);

			if (result.ForwardingEnabled) {
				// Resolves the forwarding address to a recipient account; First throws if
				// Get-Recipient finds none.
				var command = new EoRunspaceScript("Get-Recipient").AddIdentity(forwardingAddress);
				result.ForwardingTo = executor.Execute<ExchangeOnlineAccount>(command).First();
				result.DeliverToMailboxAndForward = mailboxPso.GetPropertyValue<ExchangeOnlineMailoboxFeatures, bool>(f => f.DeliverToMailboxAndForward);
			}

			commands.Clear();
			commands.Add($"Get-CASMailbox -Identity '{EscapeQuoted(mailboxName)}'");
			var casPso = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).FirstOrDefault();
			// The -WhatIf switch tests whether litigation hold could be turned on without changing
			// the mailbox, and ExecuteShellCommandWhatIf turns that test into the boolean stored
			// below.
			var litigationHoldTestCommandText= $"Set-Mailbox -Identity '{EscapeQuoted(mailboxName)}' -LitigationHoldEnabled $true -WhatIf";
			result.LitigationHoldAvailable = EoRunspacePool.Instance.ExecuteShellCommandWhatIf(credentials, litigationHoldTestCommandText);
			result.ImapEnabled = casPso.GetPropertyValue<bool>("ImapEnabled");
			result.PopEnabled = casPso.GetPropertyValue<bool>("PopEnabled");
			result.MapiEnabled = casPso.GetPropertyValue<bool>("MapiEnabled");
			result.OwaEnabled = casPso.GetPropertyValue<bool>("OWAEnabled");
			result.OWAforDevicesEnabled = casPso.GetPropertyValue<bool>("OWAforDevicesEnabled");
			result.ActiveSyncEnabled = casPso.GetPropertyValue<bool>("ActiveSyncEnabled");

			commands.Clear();
			commands.Add("Get-UMDialPlan");
			// Dial plans are loaded before UM mailbox policies because each policy is linked to
			// its dial plan by matching names.
			var umDialPlans = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).
				Select(x => new ExchangeOnlineUmDialPlan() {
					Name = x.GetPropertyValue<string>("Name"),
					Digits = x.GetPropertyValue<int>("NumberOfDigitsInExtension"),
					SipResourceIdentifierRequired = x.GetPropertyValue<bool>("SipResourceIdentifierRequired"),
					UriType = x.GetPropertyValue<ExchangeOnlineUmDialPlanUriTypes>("URIType")
				}).ToList();

			commands.Clear();
			commands.Add("Get-UMMailboxPolicy");
			result.UmMailboxPolicies = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).
			Select(x => new ExchangeOnlineUmMailboxPolicy() {
				Id = x.GetPropertyValue<string>("Id"),
				UmDialPlan = umDialPlans.Single( p => p.Name == x.GetPropertyValue<string>("UMDialPlan"))
			}).ToList();

			// UM mailbox details are fetched only for UM-enabled mailboxes; otherwise
			// SipResourceIdentifier, PhoneNumber and CurrentUmMailboxPolicy keep their defaults.
			if (result.UmEnabled) {
				commands.Clear();
				commands.Add($"Get-UMMailbox -Identity '{EscapeQuoted(mailboxName)}'");
				var umMailboxPso = EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).FirstOrDefault();
				result.SipResourceIdentifier = umMailboxPso.GetPropertyValue<string>("SIPResourceIdentifier");
				result.PhoneNumber = umMailboxPso.GetPropertyValue<string>("PhoneNumber");
				result.CurrentUmMailboxPolicy = umMailboxPso.GetPropertyValue<string>("UMMailboxPolicy");
			}
			return result;
		}

		public void SetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features) {
			credentials = GetExchangeOnlineCredentials(credentials);
			var executor = GetRunspaceExecutor(credentials);

			// The current state is read first so later steps can compare against it and skip
			// values that have not changed.
			var currentMailboxFeatures = GetMailboxFeatures(credentials, mailboxName);

			var commands = new List<string>();

			// Empty policy names become null through ToNullIfEmpty, and ForwardingAddress is sent
			// as null when forwarding is off.
			var setMailboxCommand = new EoRunspaceCommand(SetCommandByType(ExchangeOnlineRecipientType.UserMailbox)).AddIdentity(mailboxName)
				.AddParameter("HiddenFromAddressListsEnabled", features.HideFromAdressBook)
				.AddParameter("RetentionPolicy", features.CurrentRetentionPolicy.ToNullIfEmpty())
				.AddParameter("AddressBookPolicy", features.CurrentAddressBookPolicy.ToNullIfEmpty())
				.AddParameter("ForwardingAddress", features.ForwardingEnabled ? features.ForwardingTo.PrimaryEmailAddress : null)
				.AddParameter("DeliverToMailboxAndForward", features.DeliverToMailboxAndForward);

			if (features.ForwardingEnabled) {
				// When forwarding to a recipient, ForwardingSmtpAddress is also sent as null
				// alongside ForwardingAddress.
				setMailboxCommand.AddParameter("ForwardingSmtpAddress", null);
			}

			executor.Execute(setMailboxCommand);

			commands.Clear();

			var setConsasCommmand = $"Set-CASMailbox -Identity '{EscapeQuoted(mailboxName)}'";

			// Each flag is appended only when the wanted value differs from the current one. For
			// example, OwaEnabled true against current true adds nothing. If all six match, the
			// cmdlet runs with the identity alone.
			AddParameter(ref setConsasCommmand, "OWAEnabled", features.OwaEnabled, currentMailboxFeatures.OwaEnabled);
			AddParameter(ref setConsasCommmand, "ImapEnabled", features.ImapEnabled, currentMailboxFeatures.ImapEnabled);
			AddParameter(ref setConsasCommmand, "PopEnabled", features.PopEnabled, currentMailboxFeatures.PopEnabled);
			AddParameter(ref setConsasCommmand, "MapiEnabled", features.MapiEnabled, currentMailboxFeatures.MapiEnabled);
			AddParameter(ref setConsasCommmand, "OWAforDevicesEnabled", features.OWAforDevicesEnabled, currentMailboxFeatures.OWAforDevicesEnabled);
			AddParameter(ref setConsasCommmand, "ActiveSyncEnabled", features.ActiveSyncEnabled, currentMailboxFeatures.ActiveSyncEnabled);
			commands.Add(setConsasCommmand);
			EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();

			// The archive is enabled or disabled only when its wanted state differs from the
			// current one; the disable path adds -Confirm:$false to suppress the prompt.
			if (features.ArchiveEnabled != currentMailboxFeatures.ArchiveEnabled) {
				commands.Clear();
				commands.Add($"{(features.ArchiveEnabled ? "Enable-Mailbox" : "Disable-Mailbox -Confirm:$false")} -Identity '{EscapeQuoted(mailboxName)}' -Archive");
				EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();
			}

			commands.Clear();

			// With a policy wanted, a change of policy, SIP identifier or phone number disables UM
			// (only if it is currently on) and enables it again with the new values. With no
			// policy wanted but one in place, UM is disabled. With both empty, nothing runs.
			if (!string.IsNullOrEmpty(features.CurrentUmMailboxPolicy)) {
				if (features.CurrentUmMailboxPolicy != currentMailboxFeatures.CurrentUmMailboxPolicy ||
					(
						features.CurrentUmMailboxPolicy == currentMailboxFeatures.CurrentUmMailboxPolicy &&
						(features.SipResourceIdentifier != currentMailboxFeatures.SipResourceIdentifier || features.PhoneNumber != currentMailboxFeatures.PhoneNumber)
					)) {
					if (currentMailboxFeatures.UmEnabled) {
						DisableUmMessaging(credentials, mailboxName);
					}

					EnableUmMessaging(credentials, mailboxName, features);
				}
			} else if (string.IsNullOrEmpty(features.CurrentUmMailboxPolicy) && !string.IsNullOrEmpty(currentMailboxFeatures.CurrentUmMailboxPolicy)) {
				DisableUmMessaging(credentials, mailboxName);
			}
		}

		private void EnableUmMessaging(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features) {
			// The policy is always sent, while the extension and SIP identifier are appended only
			// when non-empty, through the string overload with no old value.
			var command = $"Enable-UMMailbox -Identity '{EscapeQuoted(mailboxName)}' -UMMailboxPolicy '{EscapeQuoted(features.CurrentUmMailboxPolicy)}'";
			AddParameterIfNotNull(ref command, "Extensions", features.PhoneNumber);
			AddParameterIfNotNull(ref command, "SIPResourceIdentifier", features.SipResourceIdentifier);
			var commands = new List<string> { command };
			EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();
		}

		private static void DisableUmMessaging(ExchangeOnlineCredentials credentials, string mailboxName) {
			// -Confirm:$false keeps the cmdlet from waiting on a prompt.
			var command = $"Disable-UMMailbox -Identity '{EscapeQuoted(mailboxName)}' -Confirm:$false";
			var commands = new List<string> { command };
			EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(credentials, commands).ToList();
		}

		private static string EscapeQuoted(string value) {
			// Doubles each apostrophe and typographic single quote, since $0$0 repeats the matched
			// character. PowerShell treats all of these as single-quote characters, so doubling
			// them keeps the value literal inside '...'. Null comes back as null.
			return value == null ? null : Regex.Replace(value, "['\u2018\u2019\u201A\u201B]", "$0$0");
		}

		/// <summary>
		/// A null or empty list adds nothing. One element goes to the string overload, which skips
		/// empty values. Several elements are quoted and joined, e.g. a and b give " -Name 'a',
		/// 'b'".
		/// </summary>
		private void AddParameterIfNotNull(ref string command, string paramter, List<string> values) {
			if (values != null && values.Any()) {
				if (values.Count == 1) {
					AddParameterIfNotNull(ref command, paramter, values.FirstOrDefault());
				} else {
					command += $" -{paramter} {string.Join(", ", values.Select(s => "'" + EscapeQuoted(s) + "'"))}";
				}
			}
		}

		/// <summary>
		/// Appends the quoted value only when it is non-empty and differs from oldValue; with
		/// oldValue left null, any non-empty value is appended.
		/// </summary>
		private void AddParameterIfNotNull(ref string command, string paramter, string value, string oldValue = null) {
			if (!string.IsNullOrEmpty(value) && value != oldValue) {
				command += $" -{paramter} '{EscapeQuoted(value)}'";
			}
		}

		/// <summary>
		/// The bool is compared with a nullable old value, so a null oldValue always appends. The
		/// value renders as $True or $False, e.g. " -PopEnabled $False".
		/// </summary>
		private void AddParameter(ref string command, string paramter, bool value, bool? oldValue = null) {
			if (value != oldValue) {
				command += $" -{paramter} ${value}";
			}
		}

		private void AddConfirmParameter(ref string command) {
			// Appends -Confirm:$false unless the command already contains it, so calling this
			// twice adds the switch only once.
			if (!command.Contains("-Confirm:$false")) {
				command += " -Confirm:$false";
			}
		}

		#region IMailClient

		/// <summary>
		/// Returns true without contacting the service.
		/// </summary>
		public bool TestConnection() {
			return true;
		}

		#endregion

		#region Account

		public ExchangeOnlineAccount GetAccount(ExchangeOnlineCredentials credentials, string identity) {
			// A null or empty identity returns null before any executor is created.
			if (string.IsNullOrEmpty(identity)) {
				return null;
			}

			var executor = GetRunspaceExecutor(credentials);

			return GetAccount(executor, identity);
		}

		private ExchangeOnlineAccount GetAccount(IRunspaceExecutor executor, string identity) {
			var command = new EoRunspaceCommand("Get-Recipient").AddIdentity(identity);

			// FirstOrDefault yields null when Get-Recipient returns no match.
			return executor.Execute<ExchangeOnlineAccount>(command).FirstOrDefault();
		}

		#endregion

		#region Contact

		public List<ExchangeOnlineContactsTableItem> GetMailContacts(ExchangeOnlineCredentials credentials, long filter) {
			var executor = GetRunspaceExecutor(credentials);

			IRunspaceScriptBuilder<object> command = new EoRunspaceScript("Get-Contact");

			// The numeric filter is cast to the enum. MailContacts excludes addresses starting
			// with "journaling", JournalRuleContacts keeps only those, and any other value adds no
			// filter, so Get-Contact returns every contact.
			switch ((ExchangeOnlineContactsFilter)filter) {
				case ExchangeOnlineContactsFilter.MailContacts:
					command = command.AddParameter("Filter", "{-not(WindowsEmailAddress -like 'journaling*')}");
					break;
				case ExchangeOnlineContactsFilter.JournalRuleContacts:
					command = command.AddParameter("Filter", "{WindowsEmailAddress -like 'journaling*'}");
					break;
			}

			return executor.Execute<ExchangeOnlineContactsTableItem>(command).ToList();
		}

		public void RemoveContact(ExchangeOnlineCredentials credentials, string identity) {
			var executor = GetRunspaceExecutor(credentials);

			// Removes the mail contact with the confirm option that AddConfirm attaches.
			var command = new EoRunspaceCommand("Remove-MailContact").AddIdentity(identity).AddConfirm();

			executor.Execute(command);
		}

		public void CreateContact(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact) {
			var executor = GetRunspaceExecutor(credentials);

			// Every New-MailContact parameter comes from the newContact object.
			var command = new EoRunspaceCommand("New-MailContact").AddParametersFromObject(newContact);

			executor.Execute(command);
		}

		public ExchangeOnlineContact GetContact(ExchangeOnlineCredentials credentials, string identity) {
			var executor = GetRunspaceExecutor(credentials);

			// Manager is resolved into an account through an includer that shares this executor.
			var contactCommand = new EoRunspaceCommand<ExchangeOnlineContact>("Get-Contact")
				.AddIdentity(identity)
				.IncludeProperty(x => x.Manager, new ExchangeOnlineAccountIncluder(executor));

			var item = executor.Execute<ExchangeOnlineContact>(contactCommand).First();

			var command = new EoRunspaceCommand("Get-MailContact").AddIdentity(identity);
			// The Get-MailContact result supplies further properties, which FillProperties copies
			// onto the contact from Get-Contact. First throws if either cmdlet returns nothing.
			var result = executor.Execute(command).First();

			item = result.FillProperties(item);

			return item;
		}

		#endregion
	}
}
