/*
 * Synchronizes Office 365 and Azure data for the organizations of active customers' spaces, as a
 * scheduled background task. DoWork reads flags from the task's parameters, collects the
 * organizations once, then runs each enabled phase in a fixed order over that same list. Most
 * phases run one worker thread per organization in batches capped by a system setting; role and
 * domain sync loop over the organizations one after another. Every phase appends its info messages
 * to a shared list under a lock, and the list is emailed to the task's effective user once all
 * phases have finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.Providers;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.EnterpriseServer
{
	/// <summary>
	/// Each phase ends only after all of its work for every organization is done, so a later phase
	/// sees the results of an earlier one.
	/// </summary>
	public class MosO365UserSyncTask : SchedulerTask
	{
		/// <summary>
		/// Set at the start of DoWork and passed to the license sync, so it must be loaded before
		/// any phase runs.
		/// </summary>
		private UserInfoInternal _taskEffectiveUser;
		/// <summary>
		/// Parsed from AAD_USER_SYNC_PRIORITY; a missing or unparsable value leaves it false.
		/// </summary>
		private bool _aadUserSyncPriorityParameter;
		/// <summary>
		/// Zero, which is also the result of a missing or unparsable parameter, means every
		/// organization is processed; any other value limits collection to the organization with
		/// that id.
		/// </summary>
		private int _singleOrgItemId;
		/// <summary>
		/// Replaced in DoWork by the MaxThreadsNumber system setting; with a value of 1 or less,
		/// each organization runs in its own batch.
		/// </summary>
		private int _maxThreadsNumber = 10;
		/// <summary>
		/// Written by worker threads and read when the mail is sent, so every access goes through
		/// _lockObject.
		/// </summary>
		private readonly List<string> _resultInfo = new List<string>();
		private readonly object _lockObject = new object();

		/// <summary>
		/// Called from worker threads; the lock keeps concurrent AddRange calls from corrupting the
		/// list.
		/// </summary>
		private void UpdateResultInfo(List<string> messages)
		{
			lock (_lockObject)
			{
				_resultInfo.AddRange(messages);
			}
		}

		public override void DoWork()
		{
			var backgroundTask = TaskManager.TopTask;
			_taskEffectiveUser = UserController.GetUser(backgroundTask.EffectiveUserId);

			//Parameters
			bool deleteUnmatchedUsers;
			bool deleteUnmatchedGroups;
			// Casting a missing parameter to string gives null, and TryParse then yields false, so
			// both delete options are off unless set explicitly.
			Boolean.TryParse((string)backgroundTask.GetParamValue("DELETE_UNMATCHED_USERS"), out deleteUnmatchedUsers);
			Boolean.TryParse((string)backgroundTask.GetParamValue("DELETE_UNMATCHED_GROUPS"), out deleteUnmatchedGroups);
			Boolean.TryParse((string)backgroundTask.GetParamValue("AAD_USER_SYNC_PRIORITY"), out _aadUserSyncPriorityParameter);
			Int32.TryParse((string)backgroundTask.GetParamValue("ORGANIZATION_ITEM_ID"), out _singleOrgItemId);

			// Unlike the delete options, each phase flag defaults to true when its parameter is
			// missing or cannot be parsed, so every phase runs unless it is turned off.
			var syncUsersParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_USERS"), out var syncUsers) ? syncUsers : true;
			var syncGroupsParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_GROUPS"), out var syncGroups) ? syncGroups : true;
			var syncLicensesParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_LICENSES"), out var syncLicenses) ? syncLicenses : true;
			var syncUsersAttributesAndRolesParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_USERS_ATTRIBUTES_AND_ROLES"), out var syncUsersAttributesAndRoles) ? syncUsersAttributesAndRoles : true;
			var syncEmailAddressesParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_EMAIL_ADDRESSES"), out var syncEmailAddresses) ? syncEmailAddresses : true;
			var syncDomainsParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_DOMAINS"), out var syncDomains) ? syncDomains : true;
			var fixSubscriptionsQuantityParameter = bool.TryParse((string)backgroundTask.GetParamValue("FIX_SUBSCRIPTIONS_QUANTITY"), out var fixSubscriptionsQuantity) ? fixSubscriptionsQuantity : true;
			var syncCredentialsParameter = bool.TryParse((string)backgroundTask.GetParamValue("CHECK_AZURE_ADMIN_CREDENTIALS"), out var syncCredentials) ? syncCredentials : true;
			var syncAzureBudgetParameter = bool.TryParse((string)backgroundTask.GetParamValue("SYNC_AZURE_BUDGETS"), out var syncAzureBudget) ? syncAzureBudget : true;

			_maxThreadsNumber = SystemController.GetSystemSettings("MultithreadingSettings").GetInt("MaxThreadsNumber");

			// Spaces whose owning customer is not Active are dropped with a log line, so none of
			// their organizations reach any phase.
			var packages = PackageController.GetMyPackages(backgroundTask.EffectiveUserId)
				.Where(p =>
				{
					var parentUser = UserController.GetUser(p.UserId);
					if (parentUser.Status != UserStatus.Active)
						TaskManager.Write($"Customer {parentUser.Username} is not Active, space {p.PackageName} is missed");
					return parentUser.Status == UserStatus.Active;
				})
				.ToList();
			var lockingOperations = new LockingOperations();
			// The task id lives in a per-thread data slot, so it is read here and set again on
			// each worker thread.
			var taskGuid = (Guid?)Thread.GetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"));
			var organizationIds = CollectOrganizations(packages);
			var info = new List<string>();
			// Progress is a percentage; each phase sets a fixed value when it ends, so a skipped
			// phase leaves the indicator at the last value that was set.
			TaskManager.IndicatorMaximum = 100;
			if (syncUsersParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SyncOrganizationO365Users(itemId, deleteUnmatchedUsers);
				});
				stopWatch.Stop();
				info.Add($"time spent SyncOrganizationO365Users = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 2;
			}

			if (syncGroupsParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SyncOrganizationO365Groups(itemId, deleteUnmatchedGroups);
				});
				stopWatch.Stop();
				info.Add($"time spent SyncOrganizationO365Groups = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 9;
			}
			
			if (syncLicensesParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SyncOrganizationO365UsersLicenses(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent SyncOrganizationO365UsersLicenses = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 26;
			}

			// Roles are synced for all organizations one by one before the threaded attribute
			// sync, and both steps share the same flag.
			if (syncUsersAttributesAndRolesParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				SyncAzureRoles(organizationIds);
				stopWatch.Stop();
				info.Add($"time spent SyncAzureRoles = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 42;
			}

			if (syncUsersAttributesAndRolesParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SyncAzureAttributes(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent SyncAzureAttributes = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 47;
			}

			if (syncEmailAddressesParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SynchronizeMailboxEmailAddresses(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent SynchronizeMailboxEmailAddresses = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 70;
				// Distribution lists are synced only after the mailbox address phase has completed
				// for every organization.
				stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SynchronizeDistributionLists(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent SynchronizeDistributionLists = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 80;
			}

			if (syncDomainsParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				SynchronizeDomains(organizationIds);
				stopWatch.Stop();
				info.Add($"time spent SynchronizeDomains = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 88;
			}

			if (fixSubscriptionsQuantityParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					FixO365SubscriptionsQuantity(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent FixO365SubscriptionsQuantity = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 99;
			}

			if (syncCredentialsParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					CheckAzureAdminCredentials(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent CheckAzureAdminCredentials = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 99;
			}

			if (syncAzureBudgetParameter)
			{
				var stopWatch = Stopwatch.StartNew();
				RunActionsMultithreaded(taskGuid, lockingOperations, organizationIds, (itemId) =>
				{
					SyncAzureBudget(itemId);
				});
				stopWatch.Stop();
				info.Add($"time spent SyncAzureBudget = {stopWatch.ElapsedMilliseconds:N0}ms");
				TaskManager.IndicatorCurrent = 100;
			}
			
			// Phase timings are logged together after the last phase, not as each phase ends.
			foreach (var s in info)
			{
				TaskManager.Write(s);
			}
			
			// By this point all worker threads have finished; the lock still guards the read of
			// the shared list.
			lock (_lockObject)
			{
				SendMailNotification(_resultInfo);
			}
		}
		
		/// <summary>
		/// Builds the body from the AADSyncTaskLetter template, in HTML or text form according to
		/// the user's preference, by filling in the user and the collected messages. The template's
		/// CC value is passed as the BCC argument.
		/// </summary>
		private void SendMailNotification(List<string> resultInfo)
		{
			var currentUser = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
			var isHtml = currentUser.HtmlMail;
			var template = UserController.GetMailTemplate(currentUser.UserId, "AADSyncTaskLetter");

			var from = template.From;
			var bcc = template.CC;
			var subject = template.Subject;
			var priority = template.Priority;
			var body = isHtml ? template.HtmlBody : template.TextBody;
			var templateModel = new InfoMessagesLetter
			{
				User = currentUser,
				InfoMessages = resultInfo
			};

			var templateHashtable = templateModel.GetTemplateHashtable();

			body = PackageController.EvaluateTemplate(body, templateHashtable);

			var toEmail = currentUser.Email;

			if (!string.IsNullOrEmpty(toEmail))
			{
				Array.ForEach(toEmail.Split(';').Select(m => m.Trim()).ToArray(), to =>
				{
					TaskManager.WriteParameter("to", to);
					TaskManager.WriteParameter("subject", subject);

					MailHelper.SendMessage(from, to, bcc, subject, body, UserController.GetUserGlobalMailCSSSettings(currentUser.UserId), priority, isHtml, null, null);
				});
			}
		}
		
		/// <summary>
		/// Keeps only organizations that have O365 settings with a tenant id and for which delegate
		/// access is allowed. Organizations without settings or without a tenant id are skipped
		/// silently.
		/// </summary>
		private List<int> CollectOrganizations(List<PackageInfo> packages)
		{
			var organizationIds = new List<int>();
			foreach (var package in packages)
			{
				TaskManager.Write("Start collecting organizations");

				var organizations = ExchangeServerController.GetExchangeOrganizations(package.PackageId, true);
				foreach (var org in organizations)
				{
					if (_singleOrgItemId != 0 && org.Id != _singleOrgItemId) continue;

					var settings = OrganizationController.GetOrganizationO365Settings(org.Id);
					if (settings != null && settings.TenantId != null)
					{
						var result = MicrosoftOnlineServicesController.IsAllowedDelegateAccessForCustomer(org.Id, settings.TenantId.Value);
						// A false value always logs a warning, but the error codes are written
						// only when the check itself also reported failure.
						if (!result.Value)
						{
							TaskManager.WriteWarning($"Delegate Access For Customer '{org.Name}' is not alowed.");

							if (!result.IsSuccess)
							{
								foreach (var s in result.ErrorCodes)
								{
									TaskManager.WriteError(s);
								}
							}
						}
						else
						{
							TaskManager.Write($"Delegate Access For O365 Customer '{org.Name}' is allowed.");
							organizationIds.Add(org.Id);
						}
					}
				}
			}

			TaskManager.Write($"{organizationIds.Count} organizations are collected for processing");

			return organizationIds;
		}
		/// <summary>
		/// Runs the action once per organization, each on its own sub-thread, in batches of
		/// _maxThreadsNumber; each batch is started and waited for before the next is built. For
		/// example, 25 organizations with a limit of 10 run as batches of 10, 10 and 5.
		/// </summary>
		private void RunActionsMultithreaded(Guid? taskGuid, LockingOperations lockingOperations, List<int> organizationIds, Action<int> action)
		{
			var tasks = new List<Thread>();
			foreach (var organizationId in organizationIds)
			{
				// The foreach variable is a fresh variable on each iteration, so each thread gets
				// its own organization id.
				var thread = TaskManager.CreateSubThread(taskGuid, () =>
				{
					try
					{
						if (taskGuid.HasValue)
						{
							// Thread data slots are per thread, so the background task id has to
							// be copied onto the worker thread before the action runs.
							Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), taskGuid.Value);
						}
						action.Invoke(organizationId);
					}
					catch (Exception e)
					{
						// Exceptions are logged and swallowed, so a failure for one organization
						// does not stop the rest of its batch or later phases.
						TaskManager.WriteError(e, "Scheduler error (RunBackgroundTask)");
					}
					finally
					{
						// Pairs with the AddThread call made just before the thread starts,
						// keeping the shared thread count balanced however the action ends.
						lockingOperations.RemoveThread();
					}
				});
				tasks.Add(thread);
				if (tasks.Count >= _maxThreadsNumber)
				{
					StartThreadsAndWait(lockingOperations, tasks);
					tasks.Clear();
				}
			}

			if (tasks.Any())
			{
				StartThreadsAndWait(lockingOperations, tasks);
				if (taskGuid != null)
				{
					TaskManager.DeleteSubThreads(taskGuid.Value);
				}

				tasks.Clear();
			}
		}
		/// <summary>
		/// Increments the shared count before starting each thread; if Start throws, the count is
		/// rolled back and the exception propagates. It then polls once a second and returns only
		/// when the count has dropped to zero and none of the threads is still alive.
		/// </summary>
		private static void StartThreadsAndWait(LockingOperations lockingOperations, List<Thread> tasks)
		{
			foreach (var task in tasks)
			{
				try
				{
					lockingOperations?.AddThread();
					task.Start();
				}
				catch (Exception)
				{
					lockingOperations?.RemoveThread();
					throw;
				}
			}

			while (true)
			{
				Thread.Sleep(1000);
				// A positive count means some worker has not reached its finally block yet, so
				// waiting continues.
				if (lockingOperations != null && lockingOperations.ThreadsCount > 0) continue;
				if(!tasks.Any(t => t.IsAlive))
					break;
			}
		}
		/// <summary>
		/// When the partner type is NotDefined, a quota repair runs before the license sync.
		/// </summary>
		private void SyncOrganizationO365UsersLicenses(int itemId)
		{
			var azurePolicyParameters = new AzurePolicyParameters(SecurityContext.User.EffectiveUserId);
			if (azurePolicyParameters.PartnerType == CloudSolutionPartnerType.NotDefined)
			{
				Office365LicensesController.RepairPossibleInconsistentOfFullQuota(itemId);
			}

			var result = Office365LicensesController.SyncUsersO365Licenses(itemId, _taskEffectiveUser, null, false);
			UpdateResultInfo(result.InfoMessages);
		}
		public void SyncOrganizationO365Users(int itemId, bool deleteUnmatchedUsers)
		{
			var result = MicrosoftOnlineServicesController.SynchronizeO365Users(itemId, deleteUnmatchedUsers);

			UpdateResultInfo(result.InfoMessages);
		}
		public void SyncOrganizationO365Groups(int itemId, bool deleteUnmatchedGroups)
		{
			var groups = ExchangeServerController.GetAccounts(itemId, ExchangeAccountType.SecurityGroup);
			foreach (var group in groups.Where(g => g.IsO365Account))
			{
				// Only security groups marked as O365 accounts are synced, one at a time, and
				// their messages are added to the shared list.
				var result = MicrosoftOnlineServicesController.SyncGroupWithO365(itemId, group.AccountId, new List<ExchangeAccount>(), true);
				UpdateResultInfo(result.InfoMessages);
			}

			// Unmatched groups are deleted only after every O365 group of the organization has
			// been synced.
			if (deleteUnmatchedGroups)
			{
				MicrosoftOnlineServicesController.DeleteUnmatchedO365Groups(itemId);
			}
		}
		private void SyncAzureAttributes(int itemId)
		{
			var result = MicrosoftOnlineServicesController.SynchronizeAzureUsersAttributesNew(itemId, _aadUserSyncPriorityParameter);
			UpdateResultInfo(result.InfoMessages);
		}
		/// <summary>
		/// Runs on the calling thread, one organization after another, rather than through the
		/// thread batches.
		/// </summary>
		private void SyncAzureRoles(IEnumerable<int> itemIds)
		{
			foreach (var itemId in itemIds)
			{
				var result = MicrosoftOnlineServicesController.SynchronizeAzureUsersRoles(itemId);
				UpdateResultInfo(result.InfoMessages);
			}
		}
		private void SynchronizeMailboxEmailAddresses(int itemId)
		{			
			var result = Singleton<Office365SyncController>.Inst.SynchronizeO365MailboxEmailAddressesForShedulerTask(itemId);
			UpdateResultInfo(result.InfoMessages);
		}
		private void SynchronizeDistributionLists(int itemId)
		{
			var result = Singleton<Office365SyncController>.Inst.SynchronizeO365DistributionListsForShedulerTask(itemId);
			UpdateResultInfo(result.InfoMessages);
		}
		/// <summary>
		/// Like role sync, domains are processed one organization at a time on the calling thread.
		/// </summary>
		private void SynchronizeDomains(IEnumerable<int> itemIds)
		{
			foreach (var itemId in itemIds)
			{
				var result = Singleton<Office365SyncController>.Inst.SyncDomainsWithAAD(itemId, null);
				UpdateResultInfo(result.InfoMessages);
			}
		}
		private void FixO365SubscriptionsQuantity(int itemId)
		{
			var result = Singleton<Office365SyncController>.Inst.FixO365SubscriptionsQuantity(itemId);
			UpdateResultInfo(result.InfoMessages);
		}
		private void SyncAzureBudget(int itemId)
		{
			var result = AzureSubscriptionsController.SyncAzureCustomerBudget(itemId);
			UpdateResultInfo(result.InfoMessages);
		}
		/// <summary>
		/// Tries the admin credentials check up to four times, waiting five seconds after each
		/// failure except the last. A success stops silently. An error containing "Authentication
		/// Error" is reported at once, and any other failure is reported after the fourth attempt.
		/// For example, four failures without that text take about 15 seconds of sleeping and then
		/// produce one message.
		/// </summary>
		private void CheckAzureAdminCredentials(int itemId)
		{
			try
			{
				var organization = OrganizationController.GetOrganization(itemId, false);
				var i = 0;
				do
				{
					i++;
					var result = MicrosoftOnlineServicesController.CheckAdminCredentials(itemId);
					if (result.IsSuccess)
					{
						break;
					}
					// Joins the codes with a trailing separator, so codes A and B give "A; B; ",
					// and an empty list gives an empty string.
					var error = result.ErrorCodes.Aggregate("", (s, s1) => s + s1 + "; ");
					if (error != null && (error.Contains("Authentication Error") || i > 3))
					{
						UpdateResultInfo(new List<string> { organization.Name + ". Azure Customer Admin credentials is not valid. " + error });
						break;
					}
					Thread.Sleep(5000);
				}
				while (i <= 3);
			}
			catch (Exception ex)
			{
				// The organization is read again here because the one fetched inside the try block
				// is not in scope; this read is outside any handler, so an exception here leaves
				// the method.
				var organization = OrganizationController.GetOrganization(itemId, false);
				UpdateResultInfo(new List<string> { organization.Name + ". Checking Azure Customer Admin credentials was failed. " + ex.Message });
			}
		}
	}
}
