/*
 * Synchronizes organization users into Google domain shared contacts for each organization under a
 * parent package, then mails Excel reports of the outcome. Run asks RunSyncOfUsers for one report
 * entry per organization and passes that list first to the admin letter and then to the customer
 * letters. For each organization, the settings are checked, the refresh token is verified, users
 * are filtered by location and domain, and the directory's contacts are fetched once. That one
 * contacts list then goes through RunSyncForActiveUsers, which deletes duplicates from it and
 * creates or updates contacts, and then through RunSyncDeleteUsersByDomains, which deletes
 * contacts of departed users. Most failures are written to the task log and do not stop the run,
 * but an OperationCanceledException that reaches the organization loop is rethrown and ends it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;
using Google.Contacts;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Google;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Google;
using TalleRex.EnterpriseServer.Code.Google.Models;
using TalleRex.EnterpriseServer.Code.GoogleApi;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.Google
{
	/// <summary>
	/// Only the injected services are kept as fields; per-run data such as report entries and
	/// fetched contacts travels through parameters and return values.
	/// </summary>
	public class GoogleDomainSharedContactsSyncTaskLogic : IGoogleDomainSharedContactsSyncTaskLogic
	{
		/// <summary>
		/// These status strings are written to user rows and to organization-level failure rows,
		/// and they appear as-is in the report's Status column.
		/// </summary>
		public const string UserSyncStatus_Success = "Success";
		public const string UserSyncStatus_Failed = "Failed";
		/// <summary>
		/// The same attachment file name is used for the admin letter and for every customer
		/// letter.
		/// </summary>
		private const string ReportName = "GoogleDomainSharedContactsReport.xlsx";

		private readonly ITaskManager _taskManager;
		/// <summary>
		/// Each controller is reached through .Value at the point of use rather than in the
		/// constructor.
		/// </summary>
		private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IExchangeServerController> _exchangeServerController;
		private readonly Defer<IMailHelper> _mailHelper;

		public GoogleDomainSharedContactsSyncTaskLogic(
			ITaskManager taskManager,
			Defer<IPackageController> packageController,
			Defer<IOrganizationController> organizationController,
			Defer<IUserController> userController,
			Defer<IExchangeServerController> exchangeServerController,
			Defer<IMailHelper> mailHelper)
		{
			_taskManager = taskManager;
			_packageController = packageController;
			_organizationController = organizationController;
			_userController = userController;
			_exchangeServerController = exchangeServerController;
			_mailHelper = mailHelper;
		}

		/// <summary>
		/// The admin letter is sent before the customer letters, and both use the same report list.
		/// Each letter method catches its own errors, so a failed admin letter does not stop the
		/// customer letters.
		/// </summary>
		public void Run(GoogleDomainSharedContactsSyncTaskInputDataModel inputData)
		{
			// The owner of the parent package is the task user. Its name is logged as the 'user'
			// parameter, it sends the admin letter, and it stands in for a missing package owner
			// in customer letters.
			var user = _packageController.Value.GetPackageOwner(inputData.ParentPackageId);
			_taskManager.WriteParameter("user", user.Username);

			var reportData = RunSyncOfUsers(inputData.ParentPackageId);

			GenerateReportAndSendLetterForAdmin(user, inputData.EmailToNotify, reportData);
			GenerateReportAndSendLetterForCustomers(user, reportData);
		}

		/// <summary>
		/// Returns at most one report entry per organization. An organization whose processing
		/// throws outside the inner handlers (for example, while fetching contacts or users) is
		/// logged and gets no entry.
		/// </summary>
		private List<GoogleDomainSharedContactsSyncTaskReportData> RunSyncOfUsers(int parentPackageId)
		{
			var reportData = new List<GoogleDomainSharedContactsSyncTaskReportData>();

			var organizations = _organizationController.Value.GetOrganizations(parentPackageId, true);

			_taskManager.Write($"Organizations Count: {organizations.Count}.");

			foreach (var org in organizations)
			{
				// Cancellation can happen between organizations, users and deletions, leaving
				// earlier changes in place.
				_taskManager.InterruptionPoint();
				_taskManager.Write($"Start for Organization Id:'{org.Id}'. Org Name:'{org.Name}'.");

				try
				{
					OrganizationGeneralSettings genSett;
					if (!CheckIfOrganizationHaveAllSettingsForSync(org.Id, out genSett))
					{
						continue;
					}

					// Each organization's own package owner is looked up here, not the task user,
					// so the customer columns and customer letters name the organization's owner.
					var packageOwner = _packageController.Value.GetPackageOwner(org.PackageId);

					// The customer letter is sent only when the organization has a notify address.
					var sendReportToCustomer = !string.IsNullOrWhiteSpace(genSett.GoogleDomainSharedContactsSyncEmailAddressToNotify);
					var sendReportToCustomerEmail = genSett.GoogleDomainSharedContactsSyncEmailAddressToNotify;

					var reportDataForCurrentOrg = new GoogleDomainSharedContactsSyncTaskReportData
					{
						Organization = org,
						PackageOwner = packageOwner,
						SendReportToCustomer = sendReportToCustomer,
						SendReportToCustomerEmail = sendReportToCustomerEmail,
						Users = new List<GoogleDomainSharedContactsSyncTaskReportDataUserInfo>()
					};

					// From here on, an organization that fails a check still appears in the report
					// as one failed row carrying the error message. Organizations that have no
					// settings or have sync disabled are left out of the report entirely.
					if (string.IsNullOrWhiteSpace(genSett.GoogleDomainSharedContactsSyncClientId)
						|| string.IsNullOrWhiteSpace(genSett.GoogleDomainSharedContactsSyncClientSecret)
						|| string.IsNullOrWhiteSpace(genSett.GoogleDomainSharedContactsSyncClientRefreshToken)
						|| string.IsNullOrWhiteSpace(genSett.GoogleDomainSharedContactsSyncClientDirectoryName))
					{
						var errorMessage = "One or all required parameters for starting synchronization are empty: 'ClientId', 'ClientSecret' or 'RefreshToken', 'DirectoryName'.";
						reportDataForCurrentOrg.ErrorMessage = errorMessage;
						reportData.Add(reportDataForCurrentOrg);
						_taskManager.WriteWarning(errorMessage);
						continue;
					}


					_taskManager.Write("Sync Domains: " + genSett.GoogleDomainSharedContactsSyncDomains + ".");

					var syncDomains = GoogleDomainSharedContactsHelper.GetSyncDomainsSettings(genSett);
					if (syncDomains == null || !syncDomains.Any())
					{
						var errorMessage = "'Sync Domains' are required for starting synchronization.";
						reportDataForCurrentOrg.ErrorMessage = errorMessage;
						reportData.Add(reportDataForCurrentOrg);
						_taskManager.WriteWarning(errorMessage);
						continue;
					}

					var contactsApiClient = new GoogleApiClientDomainSharedContacts(
						genSett.GoogleDomainSharedContactsSyncClientId,
						genSett.GoogleDomainSharedContactsSyncClientSecret,
						genSett.GoogleDomainSharedContactsSyncClientRefreshToken,
						_taskManager);

					try
					{
						// The token is checked before any contacts are loaded; a false result and
						// an exception are both reported to the customer as an expired or revoked
						// token, while the exception details go only to the task log.
						if (!contactsApiClient.VerifyRefreshToken())
						{
							var warningMessage = $"Cannot verify refresh token. Token has been expired or revoked.";
							reportDataForCurrentOrg.ErrorMessage = warningMessage;
							reportData.Add(reportDataForCurrentOrg);
							_taskManager.WriteWarning(warningMessage);
							continue;
						}
					}
					catch (Exception e)
					{
						var warningMessage = $"Cannot verify refresh token. Token has been expired or revoked.";
						reportDataForCurrentOrg.ErrorMessage = warningMessage;
						reportData.Add(reportDataForCurrentOrg);
						_taskManager.WriteWarning($"Cannot verify refresh token. Error:{e}.");
						continue;
					}

					// All organization users are loaded, then narrowed to the account ids that
					// pass the location and domain filters.
					var orgUsers = _organizationController.Value.GetOrganizationAllUsersOptimized(org.Id);

					var filteredActiveUsersIds = GetFilteredUsersIdsByLocationsAndDomains(genSett, orgUsers, syncDomains);

					// The filtered list keeps the order of orgUsers, which is the order in which
					// contacts are later created or updated.
					var activeUsers = orgUsers
						.Where(x => filteredActiveUsersIds.Contains(x.AccountId))
						.ToList();

					// Load all contacts
					var googleContacts = new List<Contact>();

					// The directory's contacts are fetched once per organization and this one list
					// serves the user updates, duplicate removal and departed-user deletion;
					// duplicate removal shrinks it in place so later lookups never pick a contact
					// that was just deleted.
					Utils.RepeatingRunAttempts(5, 3000, () =>
					{
						// The fetched list is assigned to the captured local. Any exception that
						// escapes this call reaches the organization's catch below, which logs it
						// and adds no report entry.
						googleContacts = contactsApiClient.GetContacts(genSett.GoogleDomainSharedContactsSyncClientDirectoryName);
					});


					// With no active users nothing is created or updated and the report gets no
					// user rows, but deletion below still runs.
					if (activeUsers.Any())
					{
						var usersReport = RunSyncForActiveUsers(org, genSett, contactsApiClient, googleContacts, activeUsers);

						if (usersReport != null && usersReport.Any())
						{
							reportDataForCurrentOrg.Users.AddRange(usersReport);
						}

						_taskManager.Write($"Number of users successfully synced: {reportDataForCurrentOrg.NumberOfUsersSuccessfullySynced}.");
						_taskManager.Write($"Number of users failed to sync: {reportDataForCurrentOrg.NumberOfUsersFailedToSync}.");
					}

					// Runs even when no active users passed the filters. In that case every
					// contact with a primary email in a sync domain counts as departed and is
					// deleted.
					RunSyncDeleteUsersByDomains(org, contactsApiClient, googleContacts, activeUsers, syncDomains);
					
					// The entry is added only after deletion returns. Deletion errors are logged
					// inside RunSyncDeleteUsersByDomains, so they do not keep the entry out of the
					// report.
					reportData.Add(reportDataForCurrentOrg);
					
				}
				catch (OperationCanceledException)
				{
					// An OperationCanceledException is rethrown so that it ends the whole run.
					// Without this, the general catch below would log it and move on to the next
					// organization.
					throw;
				}
				catch (Exception ex)
				{
					// Any other failure is logged, and the loop continues with the next
					// organization.
					_taskManager.WriteError(ex, $"Error on sync users for organization id: '{org.Id}'.");
				}
			}

			return reportData;
		}

		/// <summary>
		/// Returns false, after writing the reason to the log, when the settings are missing or the
		/// sync is disabled. The out value is assigned in every case and is null when no settings
		/// exist.
		/// </summary>
		private bool CheckIfOrganizationHaveAllSettingsForSync(int orgId, out OrganizationGeneralSettings generalSettings)
		{
			generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(orgId, true);
			if (generalSettings == null)
			{
				_taskManager.Write($"General settings doesn't exists for organization id:{orgId}.");
				return false;
			}

			if (!generalSettings.GoogleDomainSharedContactsSyncEnabled)
			{
				_taskManager.Write($"'Google Domain Shared Contacts Sync' option disabled for organization id:{orgId}.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Creates or updates one contact per user and returns one report row for each user
		/// processed. A failure for one user gives a Failed row and the loop goes on. A failure
		/// outside the per-user block, such as while loading general settings, is logged and the
		/// rows gathered so far are returned.
		/// </summary>
		private List<GoogleDomainSharedContactsSyncTaskReportDataUserInfo> RunSyncForActiveUsers(
			Organization o,
			OrganizationGeneralSettings generalSettings,
			GoogleApiClientDomainSharedContacts contactsApiClient,
			List<Contact> googleContacts,
			List<OrganizationUser> users)
		{
			var reportDataUsers = new List<GoogleDomainSharedContactsSyncTaskReportDataUserInfo>();

			try
			{
				_taskManager.Write($"Start of sync for active users for organization id:{o.Id}.");

				// The loop walks the list returned here rather than the users passed in, so each
				// contact is built from these returned records.
				var usersWithGeneralSettings = _organizationController.Value.GetUsersGeneralSettings(o.Id, users, true).ToList();

				foreach (var user in usersWithGeneralSettings)
				{
					_taskManager.InterruptionPoint();

					// Runs before the match lookup so that, when several contacts share the user's
					// primary email, only the first survives and gets updated.
					DeleteDuplicatesFromGoogleContactsForActiveUser(contactsApiClient, user, googleContacts);

					// The row is filled before any contact work so that a failure still reports
					// who the user is, alongside a Failed status.
					var reportUserData = new GoogleDomainSharedContactsSyncTaskReportDataUserInfo
					{
						AccountId = user.AccountId,
						FirstName = user.FirstName,
						LastName = user.LastName,
						MobileNumber = user.MobilePhone,
						Location = user.OrganizationLocationName,
						PrimaryEmailAddress = user.PrimaryEmailAddress,
						UserPrincipalName = user.UserPrincipalName
					};

					try
					{
						// The same freshly built contact serves both the create path and, as a
						// data source, the update path.
						var contactData = PrepareContactBasedOnOrgUser(user);

						// A contact matches on its primary email, or on its only email when it has
						// exactly one. Contacts with several emails and no matching primary are
						// not matched, so a new contact is created for the user.
						var googleContact = googleContacts.FirstOrDefault(s =>
							(s.PrimaryEmail != null && !string.IsNullOrWhiteSpace(s.PrimaryEmail.Address) && s.PrimaryEmail.Address.EqualsCI(user.PrimaryEmailAddress))
							|| (s.Emails != null && s.Emails.Count == 1 && s.Emails.Any(x => x.Address.EqualsCI(user.PrimaryEmailAddress))));

						// A newly created contact is not added to googleContacts. The deletion
						// pass therefore sees only the contacts fetched at the start, and this
						// user is excluded from deletion anyway because it is active.
						if (googleContact == null)
						{
							// Stays empty unless CreateContact returns a value, and the check
							// below treats an empty id as a failed create.
							var contactId = string.Empty;

							Utils.RepeatingRunAttempts(5, 3000, () =>
							{
								contactId = contactsApiClient.CreateContact(
									generalSettings.GoogleDomainSharedContactsSyncClientDirectoryName,
									contactData);
							});

							// An empty id from creation is reported as a failure even though no
							// exception was thrown.
							if (!string.IsNullOrWhiteSpace(contactId))
							{
								reportUserData.Status = UserSyncStatus_Success;
							}
							else
							{
								reportUserData.Status = UserSyncStatus_Failed;
								reportUserData.ErrorMessage = "Something went wrong on sync user. Contact Id is empty.";
							}
						}
						else
						{
							// The matched contact object itself is overwritten with the new data
							// and then sent to UpdateContact.
							PrepareContactForUpdatedBasedOnOrgUserContact(googleContact, contactData);

							Utils.RepeatingRunAttempts(5, 3000, () =>
							{
								contactsApiClient.UpdateContact(googleContact);
							});

							// Success is recorded whenever UpdateContact returns without throwing;
							// no returned value is checked.
							reportUserData.Status = UserSyncStatus_Success;
						}
					}
					catch (Exception e)
					{
						_taskManager.WriteError(e, $"Error on sync user with account id: '{user.AccountId}'.");

						// The report message stays generic, and the exception details go only to
						// the task log.
						reportUserData.Status = UserSyncStatus_Failed;
						reportUserData.ErrorMessage = "Something went wrong on sync user.";
					}

					reportDataUsers.Add(reportUserData);
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e, $"Error on sync active users for organization id:{o.Id}.");
			}

			return reportDataUsers;
		}

		/// <summary>
		/// Deletes each fetched contact whose primary email lies in a sync domain but equals no
		/// active user's primary email. Contacts without a primary email are never deleted here,
		/// even if their other emails are in a sync domain.
		/// </summary>
		private void RunSyncDeleteUsersByDomains(
			Organization o,
			GoogleApiClientDomainSharedContacts contactsApiClient,
			List<Contact> googleContacts,
			List<OrganizationUser> activeUsers,
			List<string> domains)
		{
			if (domains == null || !domains.Any())
			{
				return;
			}

			try
			{
				_taskManager.Write($"Start of sync - delete users by domains for organization id:{o.Id}.");

				var googleContactsInDomainsWithoutCompanyUsers = googleContacts.Where(s => s.PrimaryEmail != null
						&& !string.IsNullOrWhiteSpace(s.PrimaryEmail.Address) 
						&& !activeUsers.Any(a => s.PrimaryEmail.Address.EqualsCI(a.PrimaryEmailAddress))
						&& domains.Any(d => s.PrimaryEmail.Address.Trim().EndsWith("@" + d, StringComparison.InvariantCultureIgnoreCase)))
					.ToList();

				_taskManager.Write($"{googleContactsInDomainsWithoutCompanyUsers.Count} google shared contacts found by domains.");

				// Each deletion is attempted on its own. A failed delete is logged with the
				// contact's primary email, and the loop continues.
				foreach (var googleContact in googleContactsInDomainsWithoutCompanyUsers)
				{
					_taskManager.InterruptionPoint();

					try
					{
						Utils.RepeatingRunAttempts(5, 3000, () =>
						{
							contactsApiClient.DeleteContact(googleContact);
						});
					}
					catch (Exception e)
					{
						_taskManager.WriteError(e, $"Error on removing user from google shared domain contacts. Primary Email: '{googleContact.PrimaryEmail.Address}'.");
					}
				}
			}
			catch (Exception e)
			{
				// An error outside the per-contact loop, such as while building the candidate
				// list, ends the deletion pass for this organization only.
				_taskManager.WriteError(e, $"Error on removing google shared domain contacts by domains for organization id:{o.Id}.");
			}
		}

		#region helpers

		private List<int> GetFilteredUsersIdsByLocationsAndDomains(
			OrganizationGeneralSettings generalSettings,
			List<OrganizationUser> users,
			List<string> domains)
		{
			// No users or no domains means no one is synced.
			if (users == null || !users.Any()
			                  || domains == null || !domains.Any())
			{
				return new List<int>();
			}

			var usersIds = new List<int>();

			foreach (var user in users)
			{
				_taskManager.InterruptionPoint();

				// The helper decides from the general settings whether the user's location id
				// fits, and that check comes before the email tests.
				var isUserFitByLocationSettings = GoogleDomainSharedContactsHelper.CheckIfUserFitsOrgLocationSettings(
					generalSettings,
					user.OrganizationLocationId);

				if (isUserFitByLocationSettings
				    && !string.IsNullOrWhiteSpace(user.PrimaryEmailAddress)
				    && domains.Any(d => user.PrimaryEmailAddress.Trim().EndsWith("@" + d, StringComparison.InvariantCultureIgnoreCase)))
				{
					usersIds.Add(user.AccountId);
				}
			}

			return usersIds;
		}

		/// <summary>
		/// Builds an unsaved Contact from the user record, used as-is for creation and as the data
		/// source for updates. A user with a business phone and a mobile number gets two phone
		/// entries, and only the mobile one is primary.
		/// </summary>
		private Contact PrepareContactBasedOnOrgUser(OrganizationUser user)
		{
			var contactData = new Contact
			{
				Name = new global::Google.GData.Extensions.Name
				{
					GivenName = user.FirstName,
					FamilyName = user.LastName,
					AdditionalName = user.Initials
				},
				Content = user.Notes
			};

			// The primary email is always the first entry and is marked primary; the filter
			// guarantees it is not blank.
			contactData.Emails.Add(new global::Google.GData.Extensions.EMail
			{
				Address = user.PrimaryEmailAddress,
				Rel = "http://schemas.google.com/g/2005#work",
				Primary = true
			});

			// The alternate and external emails carry a Label instead of a Rel and are never
			// marked primary.
			if (!string.IsNullOrWhiteSpace(user.AlternateEmailAddress))
			{
				contactData.Emails.Add(new global::Google.GData.Extensions.EMail
				{
					Address = user.AlternateEmailAddress,
					Label = "Alternate",
					Primary = false
				});
			}

			if (!string.IsNullOrWhiteSpace(user.ExternalEmail))
			{
				contactData.Emails.Add(new global::Google.GData.Extensions.EMail
				{
					Address = user.ExternalEmail,
					Label = "External",
					Primary = false
				});
			}

			// The Rel values are the GData relation URIs for work, fax, home and mobile numbers,
			// and each is added only when its field is non-blank.
			if (!string.IsNullOrWhiteSpace(user.BusinessPhone))
			{
				contactData.Phonenumbers.Add(
					new global::Google.GData.Extensions.PhoneNumber
					{
						Value = user.BusinessPhone,
						Rel = "http://schemas.google.com/g/2005#work"
					}
				);
			}

			if (!string.IsNullOrWhiteSpace(user.Fax))
			{
				contactData.Phonenumbers.Add(
					new global::Google.GData.Extensions.PhoneNumber
					{
						Value = user.Fax,
						Rel = "http://schemas.google.com/g/2005#fax"
					}
				);
			}

			if (!string.IsNullOrWhiteSpace(user.HomePhone))
			{
				contactData.Phonenumbers.Add(
					new global::Google.GData.Extensions.PhoneNumber
					{
						Value = user.HomePhone,
						Rel = "http://schemas.google.com/g/2005#home"
					}
				);
			}

			// The mobile number is the only phone marked primary.
			if (!string.IsNullOrWhiteSpace(user.MobilePhone))
			{
				contactData.Phonenumbers.Add(
					new global::Google.GData.Extensions.PhoneNumber
					{
						Value = user.MobilePhone,
						Rel = "http://schemas.google.com/g/2005#mobile",
						Primary = true
					}
				);
			}

			// The organization and postal address entries are always added, even when all their
			// fields are empty.
			contactData.Organizations.Add(
				new global::Google.GData.Extensions.Organization
				{
					Title = user.JobTitle,
					Name = user.Company,
					Department = user.Department,
					Location = user.Office,
					Rel = "http://schemas.google.com/g/2005#work",
					Primary = true
				}
			);

			// State is mapped to Region and Zip to Postcode.
			contactData.PostalAddresses.Add(
				new global::Google.GData.Extensions.StructuredPostalAddress
				{
					Street = user.Address,
					City = user.City,
					Country = user.Country,
					Region = user.State,
					Postcode = user.Zip
				}
			);

			return contactData;
		}

		/// <summary>
		/// Copies the name, content and the four entry lists from contactData onto the fetched
		/// contact. Properties of the fetched contact that are not touched here keep their values.
		/// </summary>
		private void PrepareContactForUpdatedBasedOnOrgUserContact(Contact contactForUpdate, Contact contactData)
		{
			contactForUpdate.Name = contactData.Name;
			contactForUpdate.Content = contactData.Content;

			// Each list is cleared and refilled, so emails, phones, organizations and addresses on
			// the existing contact that the user record does not produce are dropped on update.
			contactForUpdate.Emails.Clear();
			foreach (var eMail in contactData.Emails)
			{
				contactForUpdate.Emails.Add(eMail);
			}

			contactForUpdate.Phonenumbers.Clear();
			foreach (var phonenumber in contactData.Phonenumbers)
			{
				contactForUpdate.Phonenumbers.Add(phonenumber);
			}

			contactForUpdate.Organizations.Clear();
			foreach (var org in contactData.Organizations)
			{
				contactForUpdate.Organizations.Add(org);
			}

			contactForUpdate.PostalAddresses.Clear();
			foreach (var address in contactData.PostalAddresses)
			{
				contactForUpdate.PostalAddresses.Add(address);
			}
		}

		/// <summary>
		/// With two or more fetched contacts sharing the user's primary email, every one after the
		/// first is deleted and removed from the shared list. For example, matches A, B and C in
		/// list order keep A and delete B, then C. If an exception escapes, the remaining deletions
		/// for this user stop and the error is logged, but the user's sync still proceeds.
		/// </summary>
		private void DeleteDuplicatesFromGoogleContactsForActiveUser(
			GoogleApiClientDomainSharedContacts contactsApiClient,
			OrganizationUser user,
			List<Contact> googleContacts)
		{
			try
			{
				// The snapshot from ToList lets the loop remove items from googleContacts without
				// disturbing its own enumeration.
				var dublicatedGoogleContacts = googleContacts.Where(s => s.PrimaryEmail != null
				       && !string.IsNullOrWhiteSpace(s.PrimaryEmail.Address)
				       && s.PrimaryEmail.Address.EqualsCI(user.PrimaryEmailAddress))
				    .ToList();

				if (dublicatedGoogleContacts.Count > 1)
				{
					_taskManager.Write($"{dublicatedGoogleContacts.Count} duplicated records found for account id:{user.AccountId}. Start removing...");

					// Keeps the first contact in list order and deletes the rest.
					foreach (var googleContact in dublicatedGoogleContacts.Skip(1))
					{
						Utils.RepeatingRunAttempts(5, 3000, () =>
						{
							contactsApiClient.DeleteContact(googleContact);
							// Removal from the list follows the delete, so a contact whose delete
							// keeps failing stays in the list and can still be matched.
							googleContacts.Remove(googleContact);
						});
					}
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e, $"Error on removing duplicate users from shared contacts for account id:{user.AccountId}.");
			}
		}

		/// <summary>
		/// Sends one letter whose report covers every organization entry, using the task user's
		/// template. The organization name is left blank, and the counts are summed across entries:
		/// organizations with 3 succeeded and 1 failed, and with 5 succeeded and 0 failed, give 8
		/// and 1.
		/// </summary>
		private void GenerateReportAndSendLetterForAdmin(
			UserInfo user,
			string emailToNotify,
			List<GoogleDomainSharedContactsSyncTaskReportData> reportData)
		{
			try
			{
				// No admin letter is sent without an address to notify, and none when the admin
				// template is disabled.
				if (string.IsNullOrWhiteSpace(emailToNotify))
				{
					_taskManager.WriteWarning("Email to notify is empty. No letter will be sent for admin.");
					return;
				}

				if (!_userController.Value.GetMailTemplate(user.UserId, "GoogleDomainSharedContactsSyncTaskLetter").Enable)
				{
					_taskManager.WriteWarning("Mail template for admin level disabled. Letters will not be sended.");
					return;
				}

				// Passing true adds the customer columns, because one admin report mixes
				// organizations of different owners.
				var reportRes = GenerateReport(reportData, true);

				var templateHashtable = new GoogleDomainSharedContactsSyncTaskLetter
				{
					User = user,
					OrganizationName = string.Empty,
					NumberOfUsersSuccessfullySynced = reportData != null ? reportData.Sum(x => x.NumberOfUsersSuccessfullySynced) : 0,
					NumberOfUsersFailedToSync = reportData != null ? reportData.Sum(x => x.NumberOfUsersFailedToSync) : 0
				}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

				// The attachment list is filled by AddExcelAttachment and then handed to the
				// sender.
				var attachments = new List<global::System.Net.Mail.Attachment>();

				_mailHelper.Value.AddExcelAttachment(
					attachments,
					ReportName,
					reportRes);

				_mailHelper.Value.SendMessageWithAttachedReport(user, "GoogleDomainSharedContactsSyncTaskLetter",
					emailToNotify, attachments, templateHashtable);
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e, "Error on GenerateReportAndSendLetterForAdmin.");
			}
		}

		/// <summary>
		/// Each report entry flagged for its customer gets its own letter, sent to the
		/// organization's notify address. An exception for one organization is logged, and the loop
		/// moves on to the next.
		/// </summary>
		private void GenerateReportAndSendLetterForCustomers(
			UserInfo user,
			List<GoogleDomainSharedContactsSyncTaskReportData> reportData)
		{
			try
			{
				if (reportData == null
				    || reportData.Count == 0)
				{
					return;
				}

				foreach (var item in reportData)
				{
					try
					{
						if (!item.SendReportToCustomer)
						{
							continue;
						}

						// The template check falls back to the task's owner when the organization
						// has no package owner.
						var packageOwner = item.PackageOwner ?? user;
						if (!_userController.Value.GetMailTemplate(packageOwner.UserId, "GoogleDomainSharedContactsSyncTaskLetterCustomerLevel")
							.Enable)
						{
							_taskManager.WriteWarning($"Mail template for customer level disabled. Letters will not be sended. " +
							                          $"Org Id:'{item.Organization.Id}'.");
							continue;
						}

						// Each customer report holds only that organization's rows and no customer
						// columns.
						var reportRes = GenerateReport(new List<GoogleDomainSharedContactsSyncTaskReportData>()
						{
							item
						}, false);

						// The template's User is item.PackageOwner as it stands, without the
						// task-user fallback used for the template check and the sender.
						var templateHashtable = new GoogleDomainSharedContactsSyncTaskLetter
						{
							User = item.PackageOwner,
							OrganizationName = item.Organization != null ? _organizationController.Value.GetOrganizationDisplayNameForReports(item.Organization.Id) : string.Empty,
							NumberOfUsersSuccessfullySynced = item.NumberOfUsersSuccessfullySynced,
							NumberOfUsersFailedToSync = item.NumberOfUsersFailedToSync
						}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

						var attachments = new List<global::System.Net.Mail.Attachment>();

						_mailHelper.Value.AddExcelAttachment(
							attachments,
							ReportName,
							reportRes);

						_mailHelper.Value.SendMessageWithAttachedReport(packageOwner,
							"GoogleDomainSharedContactsSyncTaskLetterCustomerLevel",
							item.SendReportToCustomerEmail, attachments, templateHashtable);
					}
					catch (Exception ex)
					{
						_taskManager.WriteError(
							ex,
							$"Error on GenerateReportAndSendLetterForCustomers. Org Id:'{item.Organization.Id}'.");
					}
				}
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e, "Error on GenerateReportAndSendLetterForCustomers.");
			}
		}

		/// <summary>
		/// Builds the xlsx bytes; the admin report has three leading customer columns that customer
		/// reports omit.
		/// </summary>
		private byte[] GenerateReport(
			List<GoogleDomainSharedContactsSyncTaskReportData> reportData,
			bool isAdminReport)
		{
			// Rows are sorted by customer username, then organization name, then primary email.
			var reportDataExcel = PrepareReportExcelData(reportData)
				.OrderBy(c => c.CustomerUsername)
				.ThenBy(c => c.OrganizationName)
				.ThenBy(c => c.PrimaryEmailAddress)
				.ToList();

			// The same measuring object and font are passed to every row call, and those calls
			// report column widths through their out parameters.
			var workbook = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
			var font = _exchangeServerController.Value.GetSimpleFont();

			var customerHeader = new List<string>();

			// Only the admin report gets the three customer header cells, so admin rows have nine
			// cells and customer rows six.
			if (isAdminReport)
			{
				customerHeader = new List<string>()
				{
					"Customer",
					"Customer Name",
					"Organization Name",
				};
			}

			var columns = new List<string>()
			{
				"Primary Email Address",
				"Full Name",
				"Mobile Number",
				"Location",
				"Status",
				"Error Message"
			};

			// The header takes row 1 and data rows are numbered from 2.
			uint index = 1;
			// The widths measured for the header row are the starting widths for every column.
			Row headerRow = _exchangeServerController.Value.SingleRow(workbook, font, out var columnsWidths, index++,
				customerHeader.Concat(columns).ToArray());

			var reportRows = new List<Row>();

			foreach (var c in reportDataExcel)
			{
				var customerInfo = new List<string>();

				if (isAdminReport)
				{
					customerInfo = new List<string>()
					{
						c.CustomerUsername,
						c.CustomerName,
						c.OrganizationName,
					};
				}

				var row = new List<string>()
				{
					c.PrimaryEmailAddress,
					c.FullName,
					c.MobileNumber,
					c.Location,
					c.Status,
					c.ErrorMessage
				};

				// Each data row's cells are laid out in the same order as the header, with the
				// customer cells first in the admin report.
				Row dataRow = _exchangeServerController.Value.SingleRowMultiLineCellValues(workbook, font, out var tempWidthSet,
					index++, customerInfo.Concat(row).ToArray());

				// Column widths are widened to fit the widest cell seen in each column so far.
				_exchangeServerController.Value.MergeColumnInfo(columnsWidths, tempWidthSet);

				reportRows.Add(dataRow);
			}

			// Generate the excel file...
			var reportDocumentStream = _exchangeServerController.Value.GenerateExcelReportGeneral("Domain Shared Contacts",
				headerRow, reportRows.ToArray(), columnsWidths);

			return reportDocumentStream;
		}

		/// <summary>
		/// Flattens report entries into one row per user, or into one failed row for an
		/// organization that has an error. An entry that throws while being flattened, for example
		/// one with no PackageOwner or Organization, is logged and adds no rows from that point on.
		/// </summary>
		private List<GoogleDomainSharedContactsSyncTaskReportDataExcel> PrepareReportExcelData(
			List<GoogleDomainSharedContactsSyncTaskReportData> reportData)
		{
			var excelReportItems = new List<GoogleDomainSharedContactsSyncTaskReportDataExcel>();
			// A null or empty list gives an empty result, so GenerateReport then writes a report
			// with only the header row.
			if (reportData == null || reportData.Count == 0)
			{
				return excelReportItems;
			}

			foreach (var rep in reportData)
			{
				try
				{
					var packageOwnerUsername = rep.PackageOwner.UserName;
					// Missing names become empty, so a null first name and a last name of "Smith"
					// give " Smith".
					var packageOwnerFullName = (rep.PackageOwner.FirstName ?? string.Empty) + " " +
							(rep.PackageOwner.LastName ?? string.Empty);

					var orgName = rep.Organization.Name;

					// An organization-level error yields one failed row with blank user fields
					// instead of user rows.
					if (!string.IsNullOrWhiteSpace(rep.ErrorMessage))
					{
						excelReportItems.Add(new GoogleDomainSharedContactsSyncTaskReportDataExcel
						{
							CustomerUsername = packageOwnerUsername,
							CustomerName = packageOwnerFullName,
							OrganizationName = orgName,
							PrimaryEmailAddress = string.Empty,
							FullName = string.Empty,
							MobileNumber = string.Empty,
							Location = string.Empty,
							Status = UserSyncStatus_Failed,
							ErrorMessage = rep.ErrorMessage
						});

						continue;
					}

					// An organization without an error and with no user rows adds nothing, so it
					// does not appear in the Excel report at all.
					foreach (var user in rep.Users)
					{
						excelReportItems.Add(new GoogleDomainSharedContactsSyncTaskReportDataExcel
						{
							CustomerUsername = packageOwnerUsername,
							CustomerName = packageOwnerFullName,
							OrganizationName = orgName,
							PrimaryEmailAddress = user.PrimaryEmailAddress,
							FullName = user.FullName,
							MobileNumber = user.MobileNumber,
							Location = user.Location,
							Status = user.Status,
							ErrorMessage = user.ErrorMessage
						});
					}
				}
				catch (Exception e)
				{
					_taskManager.WriteError(e, $"Error on PrepareReportExcelData for org id: '{rep.Organization.Id}'.");
				}
			}

			return excelReportItems;
		}

		#endregion helpers
	}
}
