/*
 * Connects hosting packages, their domains and their mailboxes to an external Email Security
 * provider, and keeps local state such as database flags, DataTables and DTO fields in line with
 * what the provider reports. Almost every public method follows the same path: GetServiceId
 * resolves the package's Email Security service, ResourceGroupDisabled turns a zero id into an
 * early neutral return, and GetServer builds the provider proxy that answers GetUsers and similar
 * calls. Quota checks compare a package's allocated quota with a used count taken from the
 * provider or the database, and a negative allocation skips the check. Delivery routes are
 * database records whose destination lists are compared with each domain's provider-side
 * destinations, both to label domains and to block route deletion while a route is still in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Data;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers;
using TalleRex.Providers.EmailSecurity;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Mail;
using TalleRex.Providers.OS;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// All members are static, so instances carry no state and every call works only through its
	/// arguments, SecurityContext and the database.
	/// </summary>
	public class EmailSecurityController
	{
		/// <summary>
		/// Placeholder that GetDomainInfo writes into DomainInfo.EmailSecurityPassword in place of
		/// a real password, and that UpdateDomain recognises and turns into null so the stored
		/// password is left unchanged.
		/// </summary>
		private static readonly string defaultPassword = "5)^KN$w/:9rH";
		
		public EmailSecurityController()
		{
		}

		/// <summary>
		/// Builds a provider proxy for one service id, configured by ServiceProviderProxy.Init.
		/// Each call creates a new proxy, so methods that make several provider calls keep one
		/// instance in a local variable.
		/// </summary>
		internal static TalleRex.Providers.EmailSecurity.EmailSecurity GetServer(int serviceId)
		{
			TalleRex.Providers.EmailSecurity.EmailSecurity emailSecurity = new TalleRex.Providers.EmailSecurity.EmailSecurity();
			ServiceProviderProxy.Init(emailSecurity, serviceId, null);
			List<string> strs = new List<string>(emailSecurity.Settings.Settings);
			emailSecurity.Settings.Settings = strs.ToArray() as String[];
			return emailSecurity;
		}

		/// <summary>
		/// Returns the id of the service that the package uses for the "EmailSecurity" resource
		/// group. A package without such a service yields 0.
		/// </summary>
		private static int GetServiceId(int packageId)
		{
			return PackageController.GetPackageServiceId(packageId, "EmailSecurity");
		}

		/// <summary>
		/// A service id of 0 is the signal on which each public caller returns its neutral value
		/// (null, false, 0 or nothing) before any provider call.
		/// </summary>
		private static bool ResourceGroupDisabled(int serviceId)
		{
			return serviceId == 0;
		}

		/// <summary>
		/// Returns null when the package has no Email Security service. Otherwise it wraps the
		/// service's "ExternalFQDN" setting.
		/// </summary>
		public static ExternalFQDN GetEmailSecurityServiceMXRecord(int packageId)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return null;
			}
			EmailSecurityController.GetServer(serviceId);
			return new ExternalFQDN(ServerController.GetServiceSettings(serviceId)["ExternalFQDN"]);
		}

		/// <summary>
		/// A domain counts as protected when the provider returns at least one domain-role user for
		/// that exact name. A null or empty result gives false.
		/// </summary>
		public static bool IsDomainEmailSecurityEnabled(int packageId, string domain)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return false;
			}
			EmailSecurityUser[] users = EmailSecurityController.GetServer(serviceId).GetUsers(EmailSecurityUserRole.domain, null, new string[] { domain });
			return users != null && (int)users.Length != 0;
		}

		/// <summary>
		/// The table must already have "DomainName" and "MX" columns and must not yet have the
		/// three columns added here, since DataColumnCollection.Add throws on a duplicate name.
		/// Rows are first reset to unprotected/invalid so that an early return still leaves
		/// consistent values.
		/// </summary>
		public static void GetDomainsInfo(int packageId, DataTable t)
		{
			t.Columns.Add("Security", typeof(Boolean));
			t.Columns.Add("ValidMX", typeof(Boolean));
			t.Columns.Add("MXToolTip", typeof(String));
			foreach (DataRow row in t.Rows)
			{
				row["Security"] = false;
				row["ValidMX"] = false;
				row["MXToolTip"] = "";
			}
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
			// Expected MX value, taken from the service's "ExternalFQDN" setting and compared with
			// each row's MX through ExternalFQDN's != operator.
			ExternalFQDN externalFQDN = new ExternalFQDN(ServerController.GetServiceSettings(serviceId)["ExternalFQDN"]);
			List<string> strs = new List<string>();
			foreach (DataRow row1 in t.Rows)
			{
				strs.Add(row1["DomainName"].ToString());
			}
			// One bulk provider query for every domain in the table, so that each row is not
			// queried separately.
			EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.domain, null, strs.ToArray());
			if (users != null)
			{
				foreach (DataRow row2 in t.Rows)
				{
					// Matching is case-insensitive, so a provider username "Example.COM" marks the
					// row "example.com" as protected.
					row2["Security"] = users.Any<EmailSecurityUser>((EmailSecurityUser d) => String.Compare(d.username, row2["DomainName"].ToString(), true) == 0);
					ExternalFQDN externalFQDN1 = new ExternalFQDN(row2["MX"]);
					if (externalFQDN != externalFQDN1)
					{
						// With no expected FQDN configured, a mismatch gets no tooltip and ValidMX
						// stays false.
						if (externalFQDN.Count == 0)
						{
							continue;
						}
						// The tooltip reads "<current MX> should be <expected>". An empty current
						// MX leaves only " should be <expected>".
						row2["MXToolTip"] = (String)string.Concat((externalFQDN1.Count == 0 ? "" : externalFQDN1.ToString()), " should be ", externalFQDN.ToString());
					}
					else
					{
						row2["ValidMX"] = true;
					}
				}
			}
		}

		/// <summary>
		/// Turns protection on or off for one domain from the flags on the DomainInfo. It returns 0
		/// when done or when the package lacks the "EmailSecurity" group, and a negative code when
		/// a rule blocks the change. Provider failures on add are thrown.
		/// </summary>
		public static int UpdateDomain(DomainInfo domain)
		{
			int packageId = domain.PackageId;
			PackageContext packageContext = PackageController.GetPackageContext(packageId);
			if (!packageContext.Groups.ContainsKey("EmailSecurity"))
			{
				return 0;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(EmailSecurityController.GetServiceId(packageId));
			UserInfo user = UserController.GetUser(PackageController.GetPackage(packageId).UserId);
			// Destinations come from the package route whose ID equals the domain's selected route
			// id. If no route matches, destinations is null and is passed on as such.
			string[] destinations = EmailSecurityController.GetEmailSecurityRoutesByPackageId(packageId).FirstOrDefault<EmailSecurityRoute>((EmailSecurityRoute r) => r.ID == domain.EmailSecurityRouteId)?.Destinations;
			if (!domain.EmailSecurity)
			{
				// Disabling is refused while the provider still lists mailbox users for this
				// domain (the domain name goes in the second GetUsers argument). This keeps the
				// domain from being removed from under protected mailboxes.
				EmailSecurityUser[] usersArray = server.GetUsers(EmailSecurityUserRole.mailbox, domain.DomainName, null);
				if (usersArray != null && (int)usersArray.Length != 0)
				{
					return -4003;
				}
				server.DeleteDomain(domain.DomainName);
			}
			else
			{
				// Counts protected domains in the package other than this one. Example: allocation
				// 3, with this domain plus two others already protected, gives num = 2, so
				// re-saving passes. Three others gives num = 3 and the call returns -4001.
				int quotaAllocatedValue = packageContext.Quotas["EmailSecurity.Domains"].QuotaAllocatedValue;
				int num = 0;
				List<DomainInfo> domains = ServerController.GetDomains(domain.PackageId);
				if (domains != null)
				{
					EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.domain, null, domains.Select<DomainInfo, string>((DomainInfo d) => d.DomainName).Where<string>((string d) => String.Compare(d, domain.DomainName, true) != 0).ToArray<string>());
					if (users != null)
					{
						num = (int)users.Length;
					}
				}
				if (quotaAllocatedValue >= 0 && num >= quotaAllocatedValue)
				{
					return -4001;
				}
				// The contact email falls back to the package owner's email when none was entered.
				String str = domain.EmailSecurityEmail;
				if (String.IsNullOrEmpty(str))
				{
					str = user.Email;
				}
				String str1 = domain.EmailSecurityPassword;
				// The placeholder means "unchanged", so null is passed on and only a newly typed
				// password reaches the provider.
				if (str1 == EmailSecurityController.defaultPassword)
				{
					str1 = null;
				}
				EmailSecurityUser user1 = server.GetUser(null, domain.DomainName);
				if (user1 != null)
				{
					// For an existing domain user with the same email, only the password is
					// updated, and only when a new one was given. A different email replaces the
					// user's email together with the password, which may be null.
					if (user1.email == str)
					{
						if (!String.IsNullOrEmpty(str1))
						{
							server.SetDomainUserPassword(domain.DomainName, str1);
						}
					}
					else
					{
						server.SetDomainUser(domain.DomainName, str1, str);
					}
				}
				else
				{
					// A conflict status is accepted like success, so a domain that the provider
					// already has does not fail the update.
					EmailSecurityResult result = server.AddDomain(domain.DomainName, str1, str, destinations);
					if (result.Status != EmailSecurityStatus.success && result.Status != EmailSecurityStatus.conflict)
					{
						throw new Exception(result.Result);
					}
				}
				// These three calls run on every enable path, so the admin contact, the contact
				// email and the route destinations are rewritten even when the user already
				// existed.
				server.SetDomainAdminContact(domain.DomainName, domain.EmailSecurityAdminContact);
				server.SetDomainContact(domain.DomainName, str);
				server.SetDomainDestinations(domain.DomainName, destinations);
			}
			return 0;
		}

		/// <summary>
		/// Removes the domain from the provider only when the package has an Email Security
		/// service. It makes no quota or mailbox checks, unlike the disable path of UpdateDomain.
		/// </summary>
		public static void DeleteDomain(DomainInfo domain)
		{
			int serviceId = EmailSecurityController.GetServiceId(domain.PackageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			EmailSecurityController.GetServer(serviceId).DeleteDomain(domain.DomainName);
		}

		/// <summary>
		/// Fills the Email Security fields of a DomainInfo from the provider. The password is set
		/// to the placeholder, not read, and the admin contact is copied only when the provider
		/// call reports success.
		/// </summary>
		public static void GetDomainInfo(DomainInfo domain)
		{
			int packageId = domain.PackageId;
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
			EmailSecurityUser user = server.GetUser(null, domain.DomainName);
			if (user != null)
			{
				domain.EmailSecurity = true;
				domain.EmailSecurityEmail = user.email;
				domain.EmailSecurityPassword = EmailSecurityController.defaultPassword;
				EmailSecurityResult domainAdminContact = server.GetDomainAdminContact(domain.DomainName);
				if (domainAdminContact.Status == EmailSecurityStatus.success)
				{
					domain.EmailSecurityAdminContact = domainAdminContact.Result;
				}
			}
			// Destinations are read even when no domain user exists, so a domain can show a route
			// without being marked as protected.
			string[] domainDestinations = server.GetDomainDestinations(domain.DomainName);
			domain.EmailSecurityDestinations = domainDestinations;
			// The loop does not stop at the first match. When several package routes have the same
			// destinations, the last one in GetEmailSecurityRoutesByPackageId order sets RouteId
			// and RouteName.
			foreach (EmailSecurityRoute routesByPackageId in EmailSecurityController.GetEmailSecurityRoutesByPackageId(packageId))
			{
				if (!routesByPackageId.CompareDestinations(domainDestinations))
				{
					continue;
				}
				domain.EmailSecurityRouteId = routesByPackageId.ID;
				domain.EmailSecurityRouteName = routesByPackageId.Name;
			}
		}

		/// <summary>
		/// Variant for bulk listing. The caller passes the candidate routes once instead of having
		/// them rebuilt for each domain, and the admin contact is not read. Any exception is logged
		/// with the domain name and swallowed, so one failing domain leaves the DTO partly filled
		/// and does not stop the caller's loop.
		/// </summary>
		public static void GetDomainInfo(DomainInfo domain, List<EmailSecurityRoute> emailSecurityRoutes)
		{
			try
			{
				int serviceId = EmailSecurityController.GetServiceId(domain.PackageId);
				if (EmailSecurityController.ResourceGroupDisabled(serviceId))
				{
					return;
				}
				TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
				EmailSecurityUser user = server.GetUser(null, domain.DomainName);
				if (user != null)
				{
					domain.EmailSecurity = true;
					domain.EmailSecurityEmail = user.email;
					domain.EmailSecurityPassword = EmailSecurityController.defaultPassword;
				}
				string[] domainDestinations = server.GetDomainDestinations(domain.DomainName);
				domain.EmailSecurityDestinations = domainDestinations;
				foreach (EmailSecurityRoute emailSecurityRoute in emailSecurityRoutes)
				{
					if (!emailSecurityRoute.CompareDestinations(domainDestinations))
					{
						continue;
					}
					domain.EmailSecurityRouteId = emailSecurityRoute.ID;
					domain.EmailSecurityRouteName = emailSecurityRoute.Name;
				}
			}
			catch (Exception exception)
			{
				Exception exception1 = exception;
				TaskManager.WriteError(exception1, "Get email security domain info for: '" + domain.DomainName + "'", new string[0]);
			}
		}

		/// <summary>
		/// Same check as IsDomainEmailSecurityEnabled, but for a mailbox-role user with the full
		/// email address as its name.
		/// </summary>
		public static bool IsEmailSecurityEnabled(int packageId, string mailboxEmailAddress)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return false;
			}
			EmailSecurityUser[] users = EmailSecurityController.GetServer(serviceId).GetUsers(EmailSecurityUserRole.mailbox, null, new string[] { mailboxEmailAddress });
			return users != null && (int)users.Length != 0;
		}

		/// <summary>
		/// Sets mailbox.Security only to true. A mailbox the provider does not know keeps whatever
		/// value it already had.
		/// </summary>
		public static void GetMailboxInfo(int packageId, ExchangeAccount account, ExchangeMailbox mailbox)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			EmailSecurityUser[] users = EmailSecurityController.GetServer(serviceId).GetUsers(EmailSecurityUserRole.mailbox, null, new string[] { account.PrimaryEmailAddress });
			if (users != null && (int)users.Length != 0)
			{
				mailbox.Security = true;
			}
		}

		/// <summary>
		/// Same as the Exchange overload, but keyed on MailAccount.Name, which is used as the full
		/// email address here.
		/// </summary>
		public static void GetMailboxInfo(int packageId, MailAccount account)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			EmailSecurityUser[] users = EmailSecurityController.GetServer(serviceId).GetUsers(EmailSecurityUserRole.mailbox, null, new string[] { account.Name });
			if (users != null && (int)users.Length != 0)
			{
				account.Security = true;
			}
		}

		/// <summary>
		/// The used count comes from GetEmailSecurityQuotaUsedValue. It covers all Exchange and
		/// Exchange Online mailboxes of the package and includes this one if it is already
		/// protected. If that count fails it returns int.MaxValue, so any non-negative allocation
		/// then yields -4002.
		/// </summary>
		public static int UpdateMailbox(int packageId, ExchangeOnlineAccount account, bool security)
		{
			PackageContext packageContext = PackageController.GetPackageContext(packageId);
			if (!packageContext.Groups.ContainsKey("EmailSecurity"))
			{
				return 0;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(EmailSecurityController.GetServiceId(packageId));
			if (security)
			{
				int quotaAllocatedValue = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
				int quotaUsedValue = EmailSecurityController.GetEmailSecurityQuotaUsedValue(server, packageId);
				if (quotaAllocatedValue >= 0 && quotaUsedValue >= quotaAllocatedValue)
				{
					return -4002;
				}
				string[] strArrays = account.PrimaryEmailAddress.Split(new char[] { '@' });
				EmailSecurityResult emailSecurityResult = server.AddEmail(strArrays[0], strArrays[1], null);
				if (emailSecurityResult.Status != EmailSecurityStatus.success && emailSecurityResult.Status != EmailSecurityStatus.conflict)
				{
					throw new Exception(emailSecurityResult.Result);
				}
			}
			else
			{
				// Disabling deletes the provider entry directly, with no quota or existence check.
				server.DeleteEmail(account.PrimaryEmailAddress);
			}
			return 0;
		}

		/// <summary>
		/// Same flow as the Exchange Online overload, for an on-premises ExchangeAccount.
		/// </summary>
		public static int UpdateMailbox(int packageId, ExchangeAccount account, bool security)
		{
			PackageContext packageContext = PackageController.GetPackageContext(packageId);
			if (!packageContext.Groups.ContainsKey("EmailSecurity"))
			{
				return 0;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(EmailSecurityController.GetServiceId(packageId));
			if (security)
			{
				int quotaAllocatedValue = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
				int quotaUsedValue = EmailSecurityController.GetEmailSecurityQuotaUsedValue(server, packageId);
				if (quotaAllocatedValue >= 0 && quotaUsedValue >= quotaAllocatedValue)
				{
					return -4002;
				}
				string[] strArrays = account.PrimaryEmailAddress.Split(new char[] { '@' });
				EmailSecurityResult emailSecurityResult = server.AddEmail(strArrays[0], strArrays[1], null);
				if (emailSecurityResult.Status != EmailSecurityStatus.success && emailSecurityResult.Status != EmailSecurityStatus.conflict)
				{
					throw new Exception(emailSecurityResult.Result);
				}
			}
			else
			{
				server.DeleteEmail(account.PrimaryEmailAddress);
			}
			return 0;
		}

		/// <summary>
		/// Unlike the Exchange overloads, the enable flag comes from account.Security, and the used
		/// count is built from this package's mail accounts alone.
		/// </summary>
		public static int UpdateMailbox(int packageId, MailAccount account)
		{
			PackageContext packageContext = PackageController.GetPackageContext(packageId);
			if (!packageContext.Groups.ContainsKey("EmailSecurity"))
			{
				return 0;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(EmailSecurityController.GetServiceId(packageId));
			if (account.Security)
			{
				int quotaAllocatedValue = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
				int length = 0;
				List<MailAccount> mailAccounts = MailServerController.GetMailAccounts(packageId, false);
				if (mailAccounts != null)
				{
					// The account being saved is left out of the count, case-insensitively, so
					// re-enabling an account that is already protected does not count against its
					// own quota.
					EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.mailbox, null, mailAccounts.Select<MailAccount, string>((MailAccount m) => m.Name).Where<string>((string m) => String.Compare(m, account.Name, true) != 0).ToArray<string>());
					if (users != null)
					{
						length = (int)users.Length;
					}
				}
				if (quotaAllocatedValue >= 0 && length >= quotaAllocatedValue)
				{
					return -4002;
				}
				string[] strArrays = account.Name.Split(new char[] { '@' });
				EmailSecurityResult emailSecurityResult = server.AddEmail(strArrays[0], strArrays[1], null);
				if (emailSecurityResult.Status != EmailSecurityStatus.success && emailSecurityResult.Status != EmailSecurityStatus.conflict)
				{
					throw new Exception(emailSecurityResult.Result);
				}
			}
			else
			{
				server.DeleteEmail(account.Name);
			}
			return 0;
		}

		/// <summary>
		/// Removes the mailbox's provider entry by primary address when the package has an Email
		/// Security service.
		/// </summary>
		public static void DeleteMailbox(int packageId, ExchangeAccount account)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			EmailSecurityController.GetServer(serviceId).DeleteEmail(account.PrimaryEmailAddress);
		}

		/// <summary>
		/// Same as the Exchange overload, but takes the address string directly.
		/// </summary>
		public static void DeleteMailbox(int packageId, string account)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			EmailSecurityController.GetServer(serviceId).DeleteEmail(account);
		}

		/// <summary>
		/// Marks each account on the page as protected through one bulk GetUsers call. Then, for
		/// each account, it calls IsDailyJournalEmailEnabled, which makes a provider request and
		/// also writes the journal flag to the database for that item.
		/// </summary>
		public static void GetMailboxesInfo(int itemId, int packageId, ExchangeAccountsPaged result)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
			List<string> strs = new List<string>();
			ExchangeAccount[] pageItems = result.PageItems;
			for (int i = 0; i < (int)pageItems.Length; i++)
			{
				strs.Add(pageItems[i].PrimaryEmailAddress);
			}
			EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.mailbox, null, strs.ToArray());
			// When the provider returns null, neither Security nor DailyJournalEmailEnabled is
			// touched on any page item.
			if (users != null)
			{
				ExchangeAccount[] exchangeAccountArray = result.PageItems;
				for (int j = 0; j < (int)exchangeAccountArray.Length; j++)
				{
					ExchangeAccount pageItem = exchangeAccountArray[j];
					pageItem.Security = users.Any<EmailSecurityUser>((EmailSecurityUser a) => String.Compare(a.username, pageItem.PrimaryEmailAddress, true) == 0);
					pageItem.DailyJournalEmailEnabled = EmailSecurityController.IsDailyJournalEmailEnabled(server, itemId, packageId, pageItem.PrimaryEmailAddress);
				}
			}
		}

		/// <summary>
		/// Same two-step enrichment as GetMailboxesInfo, for Exchange Online table items. The
		/// per-item journal check likewise updates the database as a side effect.
		/// </summary>
		public static void GetExchangeOnlineMailboxesInfo(int itemId, int packageId, ExchangeOnlineMailboxesPaged result)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
			string[] array = result.Items
				.Select(x => x.PrimaryEmailAddress).ToArray();
			EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.mailbox, null, array);
			if (users != null)
			{
				foreach (ExchangeOnlineMailboxTableItem item in result.Items)
				{
					item.EmailSecurityEnabled = users.Any<EmailSecurityUser>((EmailSecurityUser a) => String.Compare(a.username, item.PrimaryEmailAddress, true) == 0);
					item.DailyJournalEmailEnabled = EmailSecurityController.IsDailyJournalEmailEnabled(server, itemId, packageId, item.PrimaryEmailAddress);
				}
			}
		}

		/// <summary>
		/// Builds one report row per dictionary entry (account id to primary address). The journal
		/// flag comes only from the database list read once up front, not from the provider.
		/// </summary>
		public static List<EmailSecurityMailboxData> GetMailboxesInfoReport(int itemId, int packageId, Dictionary<int, string> primaryEmailAddresses)
		{
			var res = new List<EmailSecurityMailboxData>();
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
				return res;

			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
			var dailRepEnListAll = DataProvider.GetExchangeAccountDailyJournalEmailEnabled(itemId);

			// Addresses go to the provider in chunks of 50. For example, 120 entries give i = 0,
			// 50, 100 and chunks of 50, 50 and 20.
			for (int i = 0; i < primaryEmailAddresses.Count; i += 50)
			{
				try
				{
					var chunk = primaryEmailAddresses.Skip(i).Take(50);

					// Blank addresses are left out of the query. Their rows are still added, with
					// EmailSecurityEnabled forced to false.
					EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.mailbox, null, 
						chunk.Where(x => !string.IsNullOrWhiteSpace(x.Value)).Select(x => x.Value).ToArray());
					// A null provider answer becomes an empty array, so the chunk's rows are still
					// added as unprotected.
					if (users == null)
						users = new EmailSecurityUser[0];
					foreach (var el in chunk)
					{
						try
						{
							var dailyEnabOrDi = dailRepEnListAll.FirstOrDefault(x => x.AccountID == el.Key);

							res.Add(new EmailSecurityMailboxData
							{
								AccountId = el.Key,
								PrimaryEmailAddress = el.Value,
								EmailSecurityEnabled = !string.IsNullOrWhiteSpace(el.Value) ? users.Any(a => String.Compare(a.username, el.Value, true) == 0) : false,
								DailyJournalEmailEnabled = dailyEnabOrDi != null
							});
						}
						catch (Exception exc)
						{
							// A failing row is logged and skipped, and the rest of the chunk
							// continues.
							TaskManager.WriteError(exc);
						}
					}
				}
				catch (Exception exc)
				{
					// A failing chunk is logged and its rows are missing from the result, while
					// later chunks are still processed.
					TaskManager.WriteError(exc);
				}

			}

			return res;
		}

		/// <summary>
		/// DataTable variant keyed on the "ItemName" column. It adds the "Security" column only if
		/// it is missing and resets it to false before the early return, so a second call on the
		/// same table works.
		/// </summary>
		public static void GetMailboxesInfo(int packageId, DataTable t)
		{
			if (t.Columns["Security"] == null)
			{
				t.Columns.Add("Security", typeof(Boolean));
			}
			foreach (DataRow row in t.Rows)
			{
				row["Security"] = false;
			}
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);
			List<string> strs = new List<string>();
			foreach (DataRow row1 in t.Rows)
			{
				strs.Add(row1["ItemName"].ToString());
			}
			EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.mailbox, null, strs.ToArray());
			if (users != null)
			{
				foreach (DataRow row2 in t.Rows)
				{
					row2["Security"] = users.Any<EmailSecurityUser>((EmailSecurityUser d) => String.Compare(d.username, row2["ItemName"].ToString(), true) == 0);
				}
			}
		}

		/// <summary>
		/// Returns null unless the caller's account is active, packageId is positive and the
		/// requested object belongs to that package. Only then is the provider asked for a ticket
		/// for the domain name or mailbox address.
		/// </summary>
		public static EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id)
		{
			if (SecurityContext.CheckAccount(DemandAccount.IsActive) < 0)
			{
				return null;
			}
			if (packageId <= 0)
			{
				return null;
			}
			string str = null;
			if (role == EmailSecurityUserRole.domain)
			{
				// For the domain role, id is parsed as a numeric domain id, and the domain must
				// belong to the same package as packageId.
				DomainInfo domain = ServerController.GetDomain(Utils.ParseInt(id, 0), true);
				if (domain == null)
				{
					return null;
				}
				if (packageId != domain.PackageId)
				{
					return null;
				}
				str = domain.DomainName;
			}
			if (role == EmailSecurityUserRole.mailbox)
			{
				if (String.IsNullOrEmpty(id))
				{
					return null;
				}
				int at = id.LastIndexOf('@');
				if (at < 0)
				{
					return null;
				}
				string mailboxDomain = id.Substring(at + 1);
				List<DomainInfo> packageDomains = ServerController.GetDomains(packageId);
				if (packageDomains == null || !packageDomains.Any<DomainInfo>((DomainInfo d) => String.Compare(d.DomainName, mailboxDomain, true) == 0))
				{
					return null;
				}
				// For a role other than domain or mailbox, str stays null when the provider is
				// called.
				str = id;
			}
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return null;
			}
			return EmailSecurityController.GetServer(serviceId).GetAuthticket(str);
		}

		/// <summary>
		/// Creates a route when ID is 0, which additionally demands an admin account, or updates an
		/// existing one. It returns the negative CheckAccount code or -107 on a refused check, and
		/// otherwise the value from the data provider.
		/// </summary>
		public static int SetEmailSecurityRoute(EmailSecurityRoute route)
		{
			DemandAccount demandAccount = DemandAccount.IsActive;
			if (route.ID == 0)
			{
				demandAccount = demandAccount | DemandAccount.IsAdmin;
			}
			int num = SecurityContext.CheckAccount(demandAccount);
			if (num < 0)
			{
				return num;
			}
			int num1;
			if (route.ID == 0)
			{
				num1 = DataProvider.AddEmailSecurityRoute(route.UserID, route.Name, route.DisplayName, route.Route, route.RouteType, route.SmartHostAuthMechanism, route.RequireTls, route.AuthUsername, route.AuthPassword, route.Port, route.MaxMessageSize);
			}
			else
			{
				// Both the route's stored owner and the owner in the incoming object must be
				// manageable by the caller, so a route cannot be moved from or to a user outside
				// the caller's reach.
				if (!EmailSecurityController.CanManageRouteOwner(EmailSecurityController.GetEmailSecurityRoute(route.ID).UserID) || !EmailSecurityController.CanManageRouteOwner(route.UserID))
				{
					return -107;
				}
				num1 = DataProvider.UpdateEmailSecurityRoute(route.ID, route.UserID, route.Name, route.DisplayName, route.Route, route.RouteType, route.SmartHostAuthMechanism, route.RequireTls, route.AuthUsername, route.AuthPassword, route.Port, route.MaxMessageSize);
			}
			return num1;
		}

		/// <summary>
		/// Reports whether a route is still in use. The result is success when nothing depends on
		/// it, conflict with a comma-separated list of domain names when something does, and failed
		/// with the exception text if anything throws.
		/// </summary>
		public static EmailSecurityResult CheckUseEmailSecurityRoute(int id)
		{
			EmailSecurityResult emailSecurityResult;
			try
			{
				EmailSecurityRoute emailSecurityRouteInternal = EmailSecurityController.GetEmailSecurityRouteInternal(id);
				List<string> strs = new List<string>();
				// Owner ids 0 and 1 take the system-level branch. If another system-level route
				// has identical destinations, the route is treated as covered and success is
				// returned at once.
				if (emailSecurityRouteInternal.UserID <= 1)
				{
					if (!EmailSecurityController.GetEmailSecurityRoutes(0, true).Any<EmailSecurityRoute>((EmailSecurityRoute r) => {
						if (emailSecurityRouteInternal.ID == r.ID)
						{
							return false;
						}
						return r.CompareDestinations(emailSecurityRouteInternal.Destinations);
					}))
					{
						// Otherwise every provider domain on every non-virtual server's Email
						// Security services is listed, and each domain whose provider destinations
						// match this route is collected.
						foreach (ServerInfo server in ServerController.GetServers())
						{
							if (server.VirtualServer)
							{
								continue;
							}
							foreach (ServiceInfo servicesByServerIdGroupName in ServerController.GetServicesByServerIdGroupName(server.ServerId, "EmailSecurity"))
							{
								TalleRex.Providers.EmailSecurity.EmailSecurity emailSecurityServer = EmailSecurityController.GetServer(servicesByServerIdGroupName.ServiceId);
								EmailSecurityUser[] emailSecurityUserArray = emailSecurityServer.GetUsers(EmailSecurityUserRole.domain, null, null);
								if (emailSecurityUserArray == null)
								{
									continue;
								}
								EmailSecurityUser[] emailSecurityUserArray1 = emailSecurityUserArray;
								for (int i = 0; i < (int)emailSecurityUserArray1.Length; i++)
								{
									EmailSecurityUser emailSecurityUser = emailSecurityUserArray1[i];
									String[] domainDestinations = emailSecurityServer.GetDomainDestinations(emailSecurityUser.username);
									if (!emailSecurityRouteInternal.CompareDestinations(domainDestinations))
									{
										continue;
									}
									strs.Add(emailSecurityUser.username);
								}
							}
						}
						// Domains of package 1 whose RouteId points at this route are added as
						// well, even when their provider destinations differ.
						List<DomainInfo> domains = ServerController.GetDomains(1);
						if (domains != null)
						{
							strs.AddRange(
								from d in domains
								where d.RouteId == id
								select d.DomainName);
						}
						if (strs.Count == 0)
						{
							emailSecurityResult = new EmailSecurityResult()
							{
								Status = EmailSecurityStatus.success
							};
							return emailSecurityResult;
						}
						emailSecurityResult = new EmailSecurityResult()
						{
							Status = EmailSecurityStatus.conflict,
							Result = String.Join(", ", strs.ToArray())
						};
						return emailSecurityResult;
					}
					else
					{
						emailSecurityResult = new EmailSecurityResult()
						{
							Status = EmailSecurityStatus.success
						};
						return emailSecurityResult;
					}
				}
				else
				{
					// User-owned route: it counts as covered only if every owner package with an
					// Email Security service has another route with the same destinations. The
					// loop stops at the first package without one.
					List<PackageInfo> packages = PackageController.GetPackages(emailSecurityRouteInternal.UserID);
					bool routeCovered = false;
					foreach (PackageInfo package in packages)
					{
						if (EmailSecurityController.GetServiceId(package.PackageId) <= 0)
						{
							continue;
						}
						routeCovered = EmailSecurityController.GetEmailSecurityRoutesByPackageId(package.PackageId).Any<EmailSecurityRoute>((EmailSecurityRoute r) => {
							if (emailSecurityRouteInternal.ID == r.ID)
							{
								return false;
							}
							return r.CompareDestinations(emailSecurityRouteInternal.Destinations);
						});
						if (!routeCovered)
						{
							break;
						}
					}
					// routeCovered stays false when no package has a service, so that case falls
					// through to the domain scan, which then finds nothing and returns success.
					if (routeCovered)
					{
						emailSecurityResult = new EmailSecurityResult()
						{
							Status = EmailSecurityStatus.success
						};
						return emailSecurityResult;
					}
					else
					{
						foreach (PackageInfo packageInfo in packages)
						{
							int serviceId = EmailSecurityController.GetServiceId(packageInfo.PackageId);
							if (serviceId == 0)
							{
								continue;
							}
							TalleRex.Providers.EmailSecurity.EmailSecurity server1 = EmailSecurityController.GetServer(serviceId);
							List<DomainInfo> domainInfos = ServerController.GetDomains(packageInfo.PackageId);
							if (domainInfos == null)
							{
								continue;
							}
							// For each package, domains that reference the route by RouteId and
							// provider domains whose destinations match are both collected. A
							// domain meeting both tests appears twice in the list.
							strs.AddRange(
								from d in domainInfos
								where d.RouteId == id
								select d.DomainName);
							EmailSecurityUser[] users = server1.GetUsers(EmailSecurityUserRole.domain, null, domainInfos.Select<DomainInfo, string>((DomainInfo d) => d.DomainName).ToArray<string>());
							if (users == null)
							{
								continue;
							}
							EmailSecurityUser[] emailSecurityUserArray2 = users;
							for (int j = 0; j < (int)emailSecurityUserArray2.Length; j++)
							{
								EmailSecurityUser emailSecurityUser1 = emailSecurityUserArray2[j];
								String[] destinations = server1.GetDomainDestinations(emailSecurityUser1.username);
								if (!emailSecurityRouteInternal.CompareDestinations(destinations))
								{
									continue;
								}
								strs.Add(emailSecurityUser1.username);
							}
						}
						if (strs.Count == 0)
						{
							emailSecurityResult = new EmailSecurityResult()
							{
								Status = EmailSecurityStatus.success
							};
							return emailSecurityResult;
						}
						emailSecurityResult = new EmailSecurityResult()
						{
							Status = EmailSecurityStatus.conflict,
							Result = String.Join(", ", strs.ToArray())
						};
						return emailSecurityResult;
					}
				}
			}
			catch (Exception exception)
			{
				Exception exception1 = exception;
				// The error is written inside its own short task, StartTask, WriteError and
				// CompleteTask, so it is logged even when no task is active.
				TaskManager.StartTask("EmailSecurity", "CheckUseEmailSecurityRoute");
				TaskManager.WriteError(exception1);
				TaskManager.CompleteTask();
				emailSecurityResult = new EmailSecurityResult()
				{
					Result = exception1.ToString(),
					Status = EmailSecurityStatus.failed
				};
			}
			return emailSecurityResult;
		}

		/// <summary>
		/// Deleting id 0 demands admin. A failed account check comes back as an error result with
		/// the numeric code as text, while permission failures on the route owner are thrown.
		/// </summary>
		public static EmailSecurityResult DeleteEmailSecurityRoute(int id)
		{
			DemandAccount demandAccount = DemandAccount.IsActive;
			if (id == 0)
			{
				demandAccount = demandAccount | DemandAccount.IsAdmin;
			}
			int num = SecurityContext.CheckAccount(demandAccount);
			if (num < 0)
			{
				return new EmailSecurityResult()
				{
					Status = EmailSecurityStatus.error,
					Result = num.ToString()
				};
			}
			else
			{
				int routeOwnerId = EmailSecurityController.GetEmailSecurityRoute(id).UserID;
				// Routes owned by user 0 are system-level, and only the Administrator role may
				// delete them.
				if (routeOwnerId == 0 && !SecurityContext.User.IsInRole("Administrator"))
				{
					throw new Exception("You can't edit System Level route");
				}
				if (!EmailSecurityController.CanManageRouteOwner(routeOwnerId))
				{
					throw new Exception("You can't edit this route");
				}
				// Deletion happens only when CheckUseEmailSecurityRoute reports success. A
				// conflict or failure result is passed back unchanged and the record stays.
				EmailSecurityResult emailSecurityResult = EmailSecurityController.CheckUseEmailSecurityRoute(id);
				if (emailSecurityResult.Status != EmailSecurityStatus.success)
				{
					return emailSecurityResult;
				}
				else
				{
					DataProvider.DeleteEmailSecurityRoute(id);
					return new EmailSecurityResult()
					{
						Status = EmailSecurityStatus.success
					};
				}
			}
		}

		/// <summary>
		/// Administrators may manage any owner. Others may manage themselves and users that
		/// UserController.GetUser returns for them, but never owner 0.
		/// </summary>
		private static bool CanManageRouteOwner(int userId)
		{
			if (SecurityContext.User.IsInRole("Administrator"))
			{
				return true;
			}
			if (userId == 0)
			{
				return false;
			}
			if (userId == SecurityContext.User.UserId)
			{
				return true;
			}
			// GetUser returns the account only to itself, to one of its owners or to their peers.
			return UserController.GetUser(userId) != null;
		}

		/// <summary>
		/// Reads one route from the database, without any access check. Ids of 0 or below return
		/// null without a query.
		/// </summary>
		internal static EmailSecurityRoute GetEmailSecurityRouteInternal(int id)
		{
			if (id <= 0)
			{
				return null;
			}
			return ObjectUtils.FillObjectFromDataReader<EmailSecurityRoute>(DataProvider.GetEmailSecurityRoute(id));
		}

		/// <summary>
		/// Public read with an account check. An id of 0 demands admin, and a failed check returns
		/// null, as does an id of 0 or below through the internal reader.
		/// </summary>
		public static EmailSecurityRoute GetEmailSecurityRoute(int id)
		{
			DemandAccount demandAccount = DemandAccount.IsActive;
			if (id == 0)
			{
				demandAccount = demandAccount | DemandAccount.IsAdmin;
			}
			if (SecurityContext.CheckAccount(demandAccount) < 0)
			{
				return null;
			}
			return EmailSecurityController.GetEmailSecurityRouteInternal(id);
		}

		/// <summary>
		/// A UserID of 0 demands admin. includeSystemLevel is passed to the database query
		/// unchanged, and a failed account check returns null.
		/// </summary>
		public static List<EmailSecurityRoute> GetEmailSecurityRoutes(int UserID, bool includeSystemLevel)
		{
			DemandAccount demandAccount = DemandAccount.IsActive;
			if (UserID == 0)
			{
				demandAccount = demandAccount | DemandAccount.IsAdmin;
			}
			if (SecurityContext.CheckAccount(demandAccount) < 0)
			{
				return null;
			}
			return ObjectUtils.CreateListFromDataReader<EmailSecurityRoute>(DataProvider.GetEmailSecurityRoutes(UserID, includeSystemLevel));
		}

		/// <summary>
		/// Follows a mail or Exchange service's settings to its route. The "EmailSecurity" setting
		/// must parse as true and "EmailSecurityRoutes" must hold a positive route id, otherwise
		/// null.
		/// </summary>
		private static EmailSecurityRoute GetEmailSecurityRouteByServiceId(int serviceId)
		{
			if (serviceId == 0)
			{
				return null;
			}
			StringDictionary serviceSettings = ServerController.GetServiceSettings(serviceId);
			if (serviceSettings == null)
			{
				return null;
			}
			if (!Utils.ParseBool(serviceSettings["EmailSecurity"], false))
			{
				return null;
			}
			int num = Utils.ParseInt(serviceSettings["EmailSecurityRoutes"], 0);
			if (num <= 0)
			{
				return null;
			}
			return EmailSecurityController.GetEmailSecurityRouteInternal(num);
		}

		/// <summary>
		/// Collects the routes a package may use: first the routes configured on its Exchange and
		/// Mail services, then, if either quota allows it, all routes of the package owner
		/// including system-level ones. Nothing removes duplicates, so the same route can appear
		/// more than once.
		/// </summary>
		public static List<EmailSecurityRoute> GetEmailSecurityRoutesByPackageId(int packageId)
		{
			if (packageId <= 0)
			{
				return null;
			}
			if (SecurityContext.CheckAccount(DemandAccount.IsActive) < 0)
			{
				return null;
			}
			List<EmailSecurityRoute> emailSecurityRoutes = new List<EmailSecurityRoute>();
			int packageServiceId = PackageController.GetPackageServiceId(packageId, "Exchange");
			int num = PackageController.GetPackageServiceId(packageId, "Mail");
			EmailSecurityRoute emailSecurityRouteByServiceId = EmailSecurityController.GetEmailSecurityRouteByServiceId(packageServiceId);
			EmailSecurityRoute emailSecurityRouteByServiceId1 = EmailSecurityController.GetEmailSecurityRouteByServiceId(num);
			if (emailSecurityRouteByServiceId != null)
			{
				emailSecurityRoutes.Add(emailSecurityRouteByServiceId);
			}
			if (emailSecurityRouteByServiceId1 != null)
			{
				emailSecurityRoutes.Add(emailSecurityRouteByServiceId1);
			}
			PackageContext packageContext = PackageController.GetPackageContext(packageId);
			// If a quota indexer yields null, the ?. gives a null int?, which Convert.ToBoolean
			// treats as false but which the second test treats as not equal to 0, so the user
			// routes are added in that case.
			if (Convert.ToBoolean(packageContext.Quotas["EmailSecurity.CustomerRoutesAllowed"]?.QuotaAllocatedValue) || packageContext.Quotas["Exchange2013.SenderBasedRoutingDomains"]?.QuotaAllocatedValue != 0)
			{
				List<EmailSecurityRoute> emailSecurityRoutes1 = EmailSecurityController.GetEmailSecurityRoutes(PackageController.GetPackage(packageId).UserId, true);
				if (emailSecurityRoutes1 != null)
				{
					emailSecurityRoutes.AddRange(emailSecurityRoutes1);
				}
			}
			return emailSecurityRoutes;
		}


		/// <summary>
		/// Enables journal emails for one mailbox within the "EmailSecurity.DailyJournalEmails"
		/// quota. The used count comes from the database flags, not from the provider.
		/// </summary>
		public static int EnableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return 0;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);

			PackageContext packageContext = PackageController.GetPackageContext(packageId);
			if (!packageContext.Groups.ContainsKey("EmailSecurity"))
			{
				return 0;
			}

			// Example: allocation 10 and 10 flagged accounts across the package's organizations
			// returns -4004. A negative allocation skips the check.
			int quotaAllocatedValue = packageContext.Quotas["EmailSecurity.DailyJournalEmails"].QuotaAllocatedValue;
			int quotaUsedValue = EmailSecurityController.GetDailyJournalEmailQuotaUsedValue(packageId);
			if (quotaAllocatedValue >= 0 && quotaUsedValue >= quotaAllocatedValue)
			{
				return -4004;
			}

			// A mailbox address without '@' makes parts[1] throw IndexOutOfRangeException before
			// any provider call.
			string[] parts = mailboxEmailAddress.Split('@');
			string login = parts[0];
			string domain = parts[1];

			EmailSecurityResult result = server.EnableDailyRecipientProtectionReportWithServiceSettings(domain, login, mailboxEmailAddress, frequency);

			// A provider notFound status becomes -4007. notEnabled is accepted like success, and
			// any other status is thrown with the provider's text.
			if (result.Status == EmailSecurityStatus.notFound)
				return -4007;

			if (result.Status != EmailSecurityStatus.success && result.Status != EmailSecurityStatus.notEnabled)
			{
				throw new Exception(result.Result);
			}

			// The database flag is set only after the provider accepted the request, and the quota
			// count reads this same flag.
			DataProvider.UpdateExchangeAccountDailyJournalEmailEnabled(itemId, mailboxEmailAddress, true);

			return 0;
		}

		/// <summary>
		/// Mirror of EnableDailyJournalEmail without a quota or group check. The database flag is
		/// cleared only after the provider accepted the request.
		/// </summary>
		public static int DisableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return 0;
			}
			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);

			string[] parts = mailboxEmailAddress.Split('@');
			string login = parts[0];
			string domain = parts[1];

			EmailSecurityResult result = server.DisableRecipientProtectionReport(domain, login);

			if (result.Status == EmailSecurityStatus.notFound)
				return -4007;

			if (result.Status != EmailSecurityStatus.success && result.Status != EmailSecurityStatus.notEnabled)
			{
				throw new Exception(result.Result);
			}

			DataProvider.UpdateExchangeAccountDailyJournalEmailEnabled(itemId, mailboxEmailAddress, false);

			return 0;
		}

		/// <summary>
		/// Public wrapper that resolves the service and then delegates. Fetching the report also
		/// rewrites the database journal flag.
		/// </summary>
		public static EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int packageId, string mailboxEmailAddress)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return null;
			}

			TalleRex.Providers.EmailSecurity.EmailSecurity server = EmailSecurityController.GetServer(serviceId);

			return GetRecipientProtectionReport(server, itemId, packageId, mailboxEmailAddress);
		}

		/// <summary>
		/// Asks the provider and, through GetRecipientProtectionReport, writes the answer to the
		/// database. For a read without provider calls, see IsDailyJournalEmailEnabledDbCheckOnly.
		/// </summary>
		public static bool IsDailyJournalEmailEnabled(int itemId, int packageId, string mailboxEmailAddress)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return false;
			}

			return EmailSecurityController.IsDailyJournalEmailEnabled(EmailSecurityController.GetServer(serviceId), itemId, packageId, mailboxEmailAddress);
		}

		/// <summary>
		/// Reads the provider's report and stores its IsEnabled value as the database flag. A null
		/// report stores false, so reading also brings the database back in line with the provider.
		/// </summary>
		private static EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(TalleRex.Providers.EmailSecurity.EmailSecurity server, int itemId, int packageId, string mailboxEmailAddress)
		{
			bool flag = false;

			string[] parts = mailboxEmailAddress.Split('@');
			string login = parts[0];
			string domain = parts[1];

			EmailSecurityRecipientProtectionReport result = server.GetRecipientProtectionReport(domain, login);
			if (result != null)
			{
				flag = result.IsEnabled;
			}

			DataProvider.UpdateExchangeAccountDailyJournalEmailEnabled(itemId, mailboxEmailAddress, flag);

			return result;
		}

		/// <summary>
		/// A null report counts as disabled.
		/// </summary>
		private static bool IsDailyJournalEmailEnabled(TalleRex.Providers.EmailSecurity.EmailSecurity server, int itemId, int packageId, string mailboxEmailAddress)
		{
			EmailSecurityRecipientProtectionReport result = EmailSecurityController.GetRecipientProtectionReport(server, itemId, packageId, mailboxEmailAddress);

			if (result == null)
				return false;

			return result.IsEnabled;
		}

		/// <summary>
		/// Database-only check. Entries with an empty address are ignored, and addresses are
		/// compared after ToUpper, so case does not matter.
		/// </summary>
		public static bool IsDailyJournalEmailEnabledDbCheckOnly(int itemId, string mailboxEmailAddress)
		{
			var dailyJournalEmailEnabledModelList = DataProvider.GetExchangeAccountDailyJournalEmailEnabled(itemId);
			return dailyJournalEmailEnabledModelList.Any(x => !string.IsNullOrEmpty(x.PrimaryEmailAddress) && x.PrimaryEmailAddress.ToUpper() == mailboxEmailAddress.ToUpper());
		}

		/// <summary>
		/// Reads the "enabledailyjournalemails" service setting. A missing or unparseable value, or
		/// a package without a service, gives false.
		/// </summary>
		public static bool IsDailyJournalEmailsSettingsEnabled(int packageId)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);

			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return false;
			}

			bool res;
			if (bool.TryParse(ServerController.GetServiceSettings(serviceId)["enabledailyjournalemails"], out res))
			{
				return res;
			}

			return false;
		}

		/// <summary>
		/// Reads the "frequency" service setting as an integer and casts it to the enum, so the
		/// stored number must equal a member's value. Daily is returned when the setting is missing
		/// or not an integer.
		/// </summary>
		public static EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);

			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;
			}

			StringDictionary settings = ServerController.GetServiceSettings(serviceId);
			int res;
			if (settings.ContainsKey("frequency") && int.TryParse(settings["frequency"], out res))
			{
				return (EmailSecurityRecipientProtectionReportFrequencyEnum)res;
			}

			return EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;
		}

		/// <summary>
		/// Counts the package's mailboxes that the provider knows, across every organization's
		/// Exchange and Exchange Online accounts. The whole count runs inside its own task,
		/// completed in finally.
		/// </summary>
		public static int GetEmailSecurityQuotaUsedValue(TalleRex.Providers.EmailSecurity.EmailSecurity server, int packageId)
		{
			TaskManager.StartTask("EMAIL_SECURITY", "EMAIL_SECURITY_QUOTA_USED_VALUE", packageId);

			try
			{
				int value = 0;

				List<string> emailSecurityAccounts = new List<string>();

				List<Organization> organizations = OrganizationController.GetOrganizations(packageId, false);
				foreach (Organization organization in organizations)
				{
					ServiceProviderItem item = organization;

					//exch
					List<ExchangeAccount> accounts = ExchangeServerController.GetExchangeMailboxes(item.Id);
					if (accounts != null && accounts.Count > 0)
					{
						emailSecurityAccounts.AddRange(accounts.Select(m => m.PrimaryEmailAddress));
					}

					//exch online
					List<ExchangeAccount> ExchangeOnlineAccounts = ExchangeOnlineController.GetExchangeOnlineAccounts(item.Id, "");
					if (ExchangeOnlineAccounts != null && ExchangeOnlineAccounts.Count > 0)
					{
						emailSecurityAccounts.AddRange(ExchangeOnlineAccounts.Select(m => m.PrimaryEmailAddress));
					}
				}

				if (emailSecurityAccounts.Count > 0)
				{
					// Distinct removes duplicate addresses with the default case-sensitive
					// comparer before the single bulk provider query, which is skipped when no
					// accounts were found.
					EmailSecurityUser[] users = server.GetUsers(EmailSecurityUserRole.mailbox, null, emailSecurityAccounts.Distinct().ToArray());
					if (users != null)
					{
						value = users.Length;
					}
				}

				return value;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				// On any error the count is int.MaxValue, so quota comparisons in UpdateMailbox
				// treat the package as full rather than letting the enable go through.
				return int.MaxValue;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}

		/// <summary>
		/// Convenience overload that returns 0 for a package without an Email Security service and
		/// otherwise builds the proxy itself.
		/// </summary>
		public static int GetEmailSecurityQuotaUsedValue(int packageId)
		{
			int serviceId = EmailSecurityController.GetServiceId(packageId);
			if (EmailSecurityController.ResourceGroupDisabled(serviceId))
			{
				return 0;
			}
			return EmailSecurityController.GetEmailSecurityQuotaUsedValue(EmailSecurityController.GetServer(serviceId), packageId);
		}

		/// <summary>
		/// Adds up the database journal-flag rows of every organization in the package. Like the
		/// mailbox count, an error returns int.MaxValue so EnableDailyJournalEmail's quota check
		/// refuses.
		/// </summary>
		public static int GetDailyJournalEmailQuotaUsedValue(int packageId)
		{
			TaskManager.StartTask("EMAIL_SECURITY", "DAILY_JOURNAL_EMAIL_QUOTA_USED_VALUE", packageId);

			try
			{
				int value = 0;
				List<Organization> organizations = OrganizationController.GetOrganizations(packageId, false);
				foreach (Organization organization in organizations)
				{
					value += DataProvider.GetExchangeAccountDailyJournalEmailEnabled(((ServiceProviderItem)organization).Id).Count;
				}

				return value;
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
				return int.MaxValue;
			}
			finally
			{
				TaskManager.CompleteTask();
			}
		}
	}
}
