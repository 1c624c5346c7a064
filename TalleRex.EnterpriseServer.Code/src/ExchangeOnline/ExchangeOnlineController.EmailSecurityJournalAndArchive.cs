/*
 * Manages Exchange Online settings for one organization (given by itemId): dynamic distribution
 * groups, email security, daily journal email and mailbox archiving. The group methods open a task
 * log scope and hand a delegate to ExecuteOnExchangeOnlineWithErrorTranslation. The bulk
 * email-security and journal methods start a background call back into IExchangeOnlineController.
 * That call loops over identities and calls the single-user methods, and each of those opens its
 * own task scope and returns an int code. Bulk archiving is first queued as a scheduled one-time
 * task. RunEnableArchiveForMultipleMailboxes then processes the accounts, builds an
 * EnableArchiveRunSummary and mails the result to the operator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
	// DYNAMIC DISTRIBUTION GROUPS
	public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
	{
		// The task scope labels the log for this call. The catch throws whatever WriteError
		// returns while the scope is still open, so the error is logged under this task name.
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MESSAGE_APPROVAL"))
		{
			try
			{
				// The helper resolves the Exchange Online proxy and credentials from itemId and
				// passes both into the delegate, which only forwards the group settings.
				return ExecuteOnExchangeOnlineWithErrorTranslation<bool>(itemId, (exos, credentials) => exos.UpdateDynamicDistributionGroupMessageApproval(credentials, group));
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_EMAIL_OPTIONS"))
		{
			try
			{
				return ExecuteOnExchangeOnlineWithErrorTranslation<ExchangeOnlineDynamicDistributionGroupEmailOptions>(itemId, (exos, credentials) => exos.GetDynamicDistributionGroupEmailOptions(credentials, identity));
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_EMAIL_OPTIONS"))
		{
			try
			{
				return ExecuteOnExchangeOnlineWithErrorTranslation<bool>(itemId, (exos, credentials) => exos.UpdateDynamicDistributionGroupEmailOptions(credentials, group));
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	public List<DynamicDistributionGroupRecipient> GetDynamicDistributionGroupRecipients(int itemId, string identity)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "GET_EXCHANGE_ONLINE_DYNAMIC_DISTRIBUTION_GROUP_MEMBERS"))
		{
			try
			{
				// ToList runs inside the delegate, so the sequence is fully enumerated before the
				// helper returns and within its error translation, and the result matches the
				// declared List type.
				return ExecuteOnExchangeOnlineWithErrorTranslation<List<DynamicDistributionGroupRecipient>>(itemId, (exos, credentials) => exos.GetDynamicDistributionGroupRecipients(credentials, identity).ToList());
			}
			catch (Exception ex)
			{
				throw _taskManager.WriteError(ex);
			}
		}
	}

	// EMAIL SECURITY
	public void SetEmailSecurityForMultipleUsers(int itemId, List<string> identities, bool security, bool restoreDailyJournalEmailState = false)
	{
		try
		{
			// Start only queues the call against the interface, so this method returns without
			// waiting and without any per-identity result.
			_backgroundController.Value.Start<IExchangeOnlineController>(x =>
				x.SetEmailSecurityForMultipleUsersBackgroundTask(itemId, identities, security, restoreDailyJournalEmailState)
			);
		}
		catch (Exception ex)
		{
			// A task scope is opened only here, so a failure to start is recorded under the bulk
			// task name. The exception is not rethrown, so the caller gets no signal except the
			// log.
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EMAIL_SECURITY_FOR_MULTIPLE_USERS", itemId))
			{
				_taskManager.WriteError(ex, $"Error on starting background task for update email security for multiple users. Org Id: '{itemId}'.");
			}
		}
	}

	/// <summary>
	/// Runs in the background. The outer task scope stays open while each SetEmailSecurity call
	/// opens its own nested scope per identity.
	/// </summary>
	public void SetEmailSecurityForMultipleUsersBackgroundTask(int itemId, List<string> identities, bool security, bool restoreDailyJournalEmailState = false)
	{
		using RunningBackgroundTask backgroundTask = _taskManager.StartTask(ExchangeOnlineTaskSourceName,
			"UPDATE_EMAIL_SECURITY_FOR_MULTIPLE_USERS", itemId);
		try
		{
			// A null or empty list ends the task at once, with nothing written beyond the task
			// start.
			if (identities is not { Count: > 0 })
			{
				return;
			}

			foreach (string identity in identities)
			{
				// SetEmailSecurity catches its own errors and returns a code, so one failing
				// identity does not stop the loop.
				int result = SetEmailSecurity(itemId, identity, security, restoreDailyJournalEmailState);
				// A code of 0 is logged as Success and any other code as the number itself, for
				// example -1 when the organization is missing or -4000 when SetEmailSecurity
				// caught an exception.
				_taskManager.Write($"Result:{(result == 0 ? "Success" : result)}");
			}
		}
		catch (Exception ex)
		{
			// Only exceptions that escape a SetEmailSecurity call land here, and they end the
			// loop. Any remaining identities are not processed.
			_taskManager.WriteError(ex);
		}
	}

	/// <summary>
	/// Returns -1 if the organization cannot be loaded, -4000 if anything throws, and otherwise the
	/// value returned by UpdateMailbox.
	/// </summary>
	public int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_EMAIL_SECURITY", itemId))
		{
			LogExtension.SetItemName(identity, _taskManager);
			_taskManager.WriteParameter("Idenity", identity);
			_taskManager.WriteParameter("SecurityEnabled", security);

			try
			{
				Organization org = GetOrganizationOrNull(itemId);
				if (org == null)
				{
					return -1;
				}
				// These defaults matter only when the restore branch finds a stored report.
				// Otherwise no journal email is re-enabled after the update.
				bool dailyJournalEmailWasEnabled = false;
				EmailSecurityRecipientProtectionReportFrequencyEnum dailyJournalEmailFrequency = EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;

				ExchangeOnlineAccount account = GetAccount(itemId, identity);
				// The report is read only when security is being turned off with restore
				// requested, and it is read before UpdateMailbox runs. If it was enabled, it is
				// re-enabled afterwards with its stored frequency.
				if (restoreDailyJournalEmailState && !security)
				{
					EmailSecurityRecipientProtectionReport dailyJournalEmailState = GetRecipientProtectionReport(itemId, identity);
					if (dailyJournalEmailState != null)
					{
						dailyJournalEmailWasEnabled = dailyJournalEmailState.IsEnabled;
						dailyJournalEmailFrequency = dailyJournalEmailState.Frequency;
					}
				}

				// The account is passed as returned by GetAccount; its null check comes only
				// later, for the audit entry.
				int result = _emailSecurityController.Value.UpdateMailbox(org.PackageId, account, security);
				// The code returned by EnableDailyJournalEmail is discarded, and that call logs
				// under its own task scope. The method's result reflects UpdateMailbox alone.
				if (dailyJournalEmailWasEnabled)
				{
					EnableDailyJournalEmail(itemId, identity, dailyJournalEmailFrequency);
				}

				// Alias sync runs after every successful update, whether or not the journal email
				// was restored.
				SyncEmailSecurityForEmailAliasOfAccount(org.PackageId, itemId, account);
				if (account != null)
				{
					// An audit entry is written only when an account was found, and it records
					// only the new security flag.
					LogAccountAuditEvent(identity, ObjectAuditLogActionType.UPDATE, "Email security settings changed", new { security });
				}

				return result;
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return -4000;
			}
		}
	}

	/// <summary>
	/// Returns false when the organization is missing or anything throws, so false does not tell
	/// "disabled" apart from "could not check". A null account fails at PrimaryEmailAddress and
	/// ends in the catch.
	/// </summary>
	public bool IsEmailSecurityEnabled(int itemId, string identity)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "IS_EMAIL_SECURITY_ENABLED", itemId))
		{
			try
			{
				Organization org = GetOrganizationOrNull(itemId);
				if (org == null)
				{
					return false;
				}

				ExchangeOnlineAccount account = GetAccount(itemId, identity);
				return _emailSecurityController.Value.IsEmailSecurityEnabled(org.PackageId, account.PrimaryEmailAddress);
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return false;
			}
		}
	}

	public void SetDailyJournalEmailForMultipleUsers(int itemId, List<string> identities, bool enabled, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
	{
		try
		{
			// Mirrors SetEmailSecurityForMultipleUsers: the work is queued, and a start failure is
			// only logged.
			_backgroundController.Value.Start<IExchangeOnlineController>(x =>
				x.SetDailyJournalEmailForMultipleUsersBackgroundTask(itemId, identities, enabled, frequency)
			);
		}
		catch (Exception ex)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_DAILY_JOURNAL_EMAIL_FOR_MULTIPLE_USERS", itemId))
			{
				_taskManager.WriteError(ex, $"Error on starting background task for update daily journal email for multiple users. Org Id: '{itemId}'.");
			}
		}
	}

	public void SetDailyJournalEmailForMultipleUsersBackgroundTask(int itemId, List<string> identities, bool enabled, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
	{
		using RunningBackgroundTask backgroundTask = _taskManager.StartTask(ExchangeOnlineTaskSourceName, "UPDATE_DAILY_JOURNAL_EMAIL_FOR_MULTIPLE_USERS", itemId);
		try
		{
			// A null or empty list returns without doing anything.
			if (identities is not { Count: > 0 })
			{
				return;
			}

			foreach (string identity in identities)
			{
				// The enabled flag picks the call for every identity. The frequency is used only
				// when enabling, and each call returns its own code (-4005 or -4006 on
				// exceptions).
				int result = enabled ? EnableDailyJournalEmail(itemId, identity, frequency) : DisableDailyJournalEmail(itemId, identity);
				_taskManager.Write($"Result:{(result == 0 ? "Success" : result)}");
			}
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex);
		}
	}

	public void QueueEnableArchiveForMultipleMailboxes(int itemId, List<int> accountIds, bool enableAutoExpandingArchive, int createdBy)
	{
		// Throws for an unknown organization before anything is scheduled; the organization's
		// package owns the scheduled task.
		Organization org = GetOrganizationOrException(itemId);

		// Every parameter is stored as an invariant-culture string. Account ids are comma-joined,
		// so [12, 34] becomes "12,34", and the boolean is stored as "True" or "False".
		int jobId = _schedulerController.Value.CreateOneTimeTask(org.PackageId, "SCHEDULE_TASK_ENABLE_MAILBOX_ARCHIVE",
			$"Enable archiving for {accountIds.Count} mailboxes",
		[
			new ScheduleTaskParameterInfo
			{
				DataType = ScheduleTaskParameterType.Int,
				ParameterId = "ITEM_ID",
				ParameterValue = itemId.ToString(CultureInfo.InvariantCulture)
			},
			new ScheduleTaskParameterInfo
			{
				DataType = ScheduleTaskParameterType.String,
				ParameterId = "ACCOUNT_IDS",
				ParameterValue = string.Join(",", accountIds.Select(x => x.ToString(CultureInfo.InvariantCulture)))
			},
			new ScheduleTaskParameterInfo
			{
				DataType = ScheduleTaskParameterType.Boolean,
				ParameterId = "ENABLE_AUTO_EXPANDING_ARCHIVE",
				ParameterValue = enableAutoExpandingArchive.ToString()
			},
			new ScheduleTaskParameterInfo
			{
				DataType = ScheduleTaskParameterType.Int,
				ParameterId = "CREATED_BY",
				ParameterValue = createdBy.ToString(CultureInfo.InvariantCulture)
			},
		], 14400, 0);

		// A job id of zero or below counts as a scheduling failure. It is logged with the code,
		// and a BusinessErrorException is thrown to the caller.
		if (jobId <= 0)
		{
			using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, EnableArchiveTaskName, itemId))
			{
				_taskManager.WriteError($"CreateOneTimeTask failed with error code: {jobId}");
				throw new BusinessErrorException([
					new BusinessError
					{
						Code = "EnableArchiveForMultipleMailboxes",
						Message = "The archive task could not be scheduled."
					}
				]);
			}
		}
	}

	/// <summary>
	/// Enables archiving for each account, logs the counts in a summary, and mails the result to
	/// the operator if the organization could be loaded.
	/// </summary>
	public void RunEnableArchiveForMultipleMailboxes(int itemId, List<int> accountIds, bool enableAutoExpandingArchive, int createdBy)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, EnableArchiveTaskName, itemId))
		{
			// An empty selection returns before any lookup, so no result e-mail is sent.
			if (accountIds is not { Count: > 0 })
			{
				_taskManager.Write("No mailboxes selected");
				return;
			}

			// The operator is resolved before the main try block; a failed lookup yields null.
			// With createdBy 7 and no user, the log shows "user id 7", and a loaded user puts its
			// username in front.
			UserInfo operatorUser = GetEnableArchiveOperator(createdBy);
			string startedBy = operatorUser == null
				? $"user id {createdBy.ToString(CultureInfo.InvariantCulture)}"
				: $"{operatorUser.Username} (user id {createdBy.ToString(CultureInfo.InvariantCulture)})";
			_taskManager.WriteParameter("Started by", startedBy);
			_taskManager.WriteParameter("AutoExpandingArchive", enableAutoExpandingArchive);
			_taskManager.WriteParameter("Mailboxes count", accountIds.Count);

			// The organization starts as null so the finally block can tell whether loading it
			// failed.
			Organization org = null;
			EnableArchiveRunSummary summary = new();
			try
			{
				org = GetOrganizationOrException(itemId);
				// Credentials, service id and proxy are resolved once and reused for every
				// mailbox.
				ExchangeOnlineCredentials credentials = GetExchangeOnlineCredentials(org);
				int mosServiceId = GetMosServiceId(org.PackageId);
				MicrosoftOnlineServicesProxy exos = GetExchangeOnlineServer(mosServiceId, itemId);

				foreach (int accountId in accountIds)
				{
					// EnableArchiveForMailbox turns per-mailbox errors into outcomes, so only
					// cancellation or a failure in the setup above leaves this loop early.
					summary.Add(EnableArchiveForMailbox(itemId, accountId, enableAutoExpandingArchive, startedBy, exos, credentials));
				}
			}
			catch (OperationCanceledException)
			{
				// The reason is recorded and the exception rethrown. The finally block still
				// writes the counts and sends the letter before cancellation propagates.
				summary.RunFailure = "The task was stopped before all mailboxes were processed.";
				_taskManager.WriteWarning(summary.RunFailure);
				throw;
			}
			catch (Exception ex)
			{
				// Other errors are swallowed here. RunFailure makes the letter report "Failed"
				// with the translated reason.
				_taskManager.WriteError(ex, "Bulk enable archive failed.");
				summary.RunFailure = GetEnableArchiveFailureReason(ex);
			}
			finally
			{
				// Not-processed is requested accounts minus entries in ResultItems; 10 requested
				// with 4 entries gives 6.
				summary.NotProcessed = accountIds.Count - summary.ResultItems.Count;
				_taskManager.Write($"Archive enabled: {summary.Enabled}, already enabled: {summary.AlreadyEnabled}, " +
				                  $"auto-expanding enabled: {summary.AutoExpandingEnabled}, failed: {summary.Failed}, " +
				                  $"skipped (not in license): {summary.Skipped}, not processed: {summary.NotProcessed}");

				// The letter needs the organization, so a failed organization load only produces a
				// warning.
				if (org == null)
				{
					_taskManager.WriteWarning("The result e-mail was not sent: the organization {0} could not be loaded.",
						itemId.ToString(CultureInfo.InvariantCulture));
				}
				else
				{
					SendEnableArchiveCompleteLetter(org, operatorUser, createdBy, enableAutoExpandingArchive, summary);
				}
			}
		}
	}

	private UserInfo GetEnableArchiveOperator(int createdBy)
	{
		// A createdBy of zero or below means no operator is looked up. A lookup failure is logged
		// and also gives null, so the run continues without a named operator.
		if (createdBy <= 0)
		{
			return null;
		}

		try
		{
			return _userController.Value.GetUserInternally(createdBy);
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex, $"Error loading the operator with user id '{createdBy}'.");
			return null;
		}
	}

	private string GetEnableArchiveFailureReason(Exception ex)
	{
		// A translated business message is preferred, with the raw exception message as the
		// fallback; this text reaches the log and the letter.
		if (_errorTranslator.TryTranslate(ex, out BusinessErrorException businessException))
		{
			return businessException.Message;
		}

		return ex.Message;
	}

	// Reads the licenses of the mailbox. A read failure is treated as Unknown, so archiving
	// goes on without the license check instead of failing the whole mailbox.
	private MailboxArchiveLicense GetMailboxArchiveLicense(int itemId, int accountId, string mailboxName)
	{
		try
		{
			return MailboxArchiveLicensing.Evaluate(_microsoftOnlineServicesController.Value.GetUserO365Licenses(itemId, accountId, false, false));
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception ex)
		{
			_taskManager.WriteError(ex, $"The licenses of mailbox '{mailboxName}' could not be read; archiving is enabled without the license check.");
			return MailboxArchiveLicense.Unknown;
		}
	}

	private EnableArchiveMailboxOutcome EnableArchiveForMailbox(int itemId, int accountId, bool enableAutoExpandingArchive,
		string startedBy, MicrosoftOnlineServicesProxy exos, ExchangeOnlineCredentials credentials)
	{
		// The label starts as the account id, so a failure before the account loads still names
		// something in the log and the letter.
		string mailbox = accountId.ToString(CultureInfo.InvariantCulture);
		try
		{
			ExchangeAccount exchangeAccount = _exchangeServerController.Value.GetAccount(itemId, accountId, false);
			if (exchangeAccount == null)
			{
				// A missing account is thrown so the catch below records it as a failed mailbox,
				// not as a run failure.
				throw new global::System.Management.Automation.ItemNotFoundException($"Account {accountId} was not found");
			}

			// The primary address is preferred and the UPN is the fallback; this label is also the
			// identity passed to EnableMailboxArchive.
			mailbox = string.IsNullOrEmpty(exchangeAccount.PrimaryEmailAddress)
				? exchangeAccount.UserPrincipalName
				: exchangeAccount.PrimaryEmailAddress;

			// The license decides whether the mailbox is skipped and whether expanding
			// archiving is enabled.
			MailboxArchiveLicense license = GetMailboxArchiveLicense(itemId, accountId, mailbox);
			MailboxArchiveLicenseDecision decision = MailboxArchiveLicensing.Decide(license, enableAutoExpandingArchive);
			// A skipped mailbox returns before any Exchange call and gets an audit-free outcome
			// with the skip text.
			if (decision.SkipMailbox)
			{
				_taskManager.Write($"{mailbox}: {decision.SkipText}");
				return new EnableArchiveMailboxOutcome
				{
					Skipped = true,
					LetterItem = new EnableMailboxArchiveCompleteLetterResultItem { Mailbox = mailbox, Result = decision.SkipText }
				};
			}

			ExchangeOnlineArchiveEnableResult result = exos.EnableMailboxArchive(credentials, mailbox, decision.EnableAutoExpanding);
			// Auto-expanding counts as newly enabled only when the decision allowed it and
			// Exchange reported it was not already on.
			EnableArchiveMailboxOutcome outcome = new()
			{
				ArchiveEnabledNow = !result.ArchiveWasAlreadyEnabled,
				ArchiveAlreadyEnabled = result.ArchiveWasAlreadyEnabled,
				AutoExpandingEnabledNow = decision.EnableAutoExpanding && !result.AutoExpandingArchiveWasAlreadyEnabled
			};

			List<string> resultParts =
			[
				result.ArchiveWasAlreadyEnabled ? "archive already enabled" : "archive enabled"
			];
			// If auto-expanding was requested but the decision withheld it, the skip text is
			// appended, for example "archive enabled, " followed by that text.
			if (decision.EnableAutoExpanding)
			{
				resultParts.Add(result.AutoExpandingArchiveWasAlreadyEnabled
					? "auto-expanding archive already enabled"
					: "auto-expanding archive enabled");
			}
			else if (enableAutoExpandingArchive)
			{
				resultParts.Add(decision.SkipText);
			}

			string resultText = string.Join(", ", resultParts);
			_taskManager.Write($"{mailbox}: {resultText}");

			// An audit entry is written only when something actually changed for this mailbox.
			if (outcome.ArchiveEnabledNow || outcome.AutoExpandingEnabledNow)
			{
				LogAccountAuditEventById(accountId, ObjectAuditLogActionType.UPDATE, "Archive enabled", new { decision.EnableAutoExpanding, startedBy });
			}

			outcome.LetterItem = new EnableMailboxArchiveCompleteLetterResultItem
			{
				Mailbox = mailbox,
				Result = char.ToUpperInvariant(resultText[0]) + resultText[1..]
			};
			return outcome;
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception ex)
		{
			// Any other error becomes a Failed outcome with the translated reason, and the loop
			// moves on to the next account.
			_taskManager.WriteError(ex, $"Error enabling archive for mailbox '{mailbox}'.");
			string failureReason = GetEnableArchiveFailureReason(ex);
			_taskManager.Write($"{mailbox}: Failed: {failureReason}");
			return new EnableArchiveMailboxOutcome
			{
				Failed = true,
				LetterItem = new EnableMailboxArchiveCompleteLetterResultItem { Mailbox = mailbox, Result = $"Failed: {failureReason}" }
			};
		}
	}

	private void SendEnableArchiveCompleteLetter(Organization org, UserInfo user, int createdBy, bool enableAutoExpandingArchive, EnableArchiveRunSummary summary)
	{
		try
		{
			// The letter goes to the operator's own address; without a loaded operator or an
			// e-mail address, only a warning is logged.
			if (user == null || string.IsNullOrWhiteSpace(user.Email))
			{
				_taskManager.WriteWarning("The result e-mail was not sent: the operator (user id {0}) has no e-mail address.",
					createdBy.ToString(CultureInfo.InvariantCulture));
				return;
			}

			// The package owner is passed to the template mailer together with the operator's
			// address.
			UserInfo owner = _packageController.Value.GetPackageOwner(org.PackageId);
			// The overall result follows a fixed order: run failure, then failures, then skips,
			// then success. Zero failures with two skips gives "Completed, some mailboxes
			// skipped".
			TemplateHashtable extraData = new EnableMailboxArchiveCompleteLetter
			{
				User = user,
				Organization = org,
				AutoExpandingArchiveRequested = enableAutoExpandingArchive ? "Yes" : "No",
				Result = summary.RunFailure != null
					? "Failed"
					: summary.Failed > 0 ? "Completed with errors" : summary.Skipped > 0 ? "Completed, some mailboxes skipped" : "Success",
				FailureReason = summary.RunFailure,
				EnabledCount = summary.Enabled,
				AlreadyEnabledCount = summary.AlreadyEnabled,
				FailedCount = summary.Failed,
				SkippedCount = summary.Skipped,
				NotProcessedCount = summary.NotProcessed,
				ResultItems = summary.ResultItems
			}.GetTemplateHashtable(_userController.Value, _organizationController.Value);

			int sendResult = _mailHelper.Value.SendMessageBasedOnTemplate(owner, "EnableMailboxArchiveCompleteLetter", user.Email, extraData);
			// A non-zero send code is only logged, so mailing problems never change the run's
			// outcome.
			if (sendResult != 0)
			{
				_taskManager.WriteWarning("The result e-mail to '{0}' was not sent, error code: {1}.",
					user.Email, sendResult.ToString(CultureInfo.InvariantCulture));
			}
		}
		catch (Exception ex)
		{
			// Exceptions are logged and not rethrown, so a letter failure cannot break the finally
			// block that calls this method.
			_taskManager.WriteError(ex, $"Error on sending email to user with id:'{createdBy}'.");
		}
	}

	/// <summary>
	/// Returns -1 if the organization is missing and -4005 on any exception, including a null
	/// account failing at PrimaryEmailAddress.
	/// </summary>
	public int EnableDailyJournalEmail(int itemId, string identity, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "ENABLE_DAILY_JOURNAL_EMAIL", itemId))
		{
			LogExtension.SetItemName(identity, _taskManager);
			_taskManager.WriteParameter("Idenity", identity);
			try
			{
				Organization org = GetOrganizationOrNull(itemId);
				if (org == null)
				{
					return -1;
				}

				ExchangeOnlineAccount account = GetAccount(itemId, identity);
				int result = _emailSecurityController.Value.EnableDailyJournalEmail(itemId, org.PackageId, account.PrimaryEmailAddress, frequency);

				// The alias sync follows the journal change, as it does in SetEmailSecurity.
				SyncEmailSecurityForEmailAliasOfAccount(org.PackageId, itemId, account);
				if (account != null)
				{
					LogAccountAuditEvent(identity, ObjectAuditLogActionType.UPDATE, "Daily journal email enabled", new { Frequency = frequency.ToString() });
				}

				return result;
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return -4005;
			}
		}
	}

	/// <summary>
	/// Returns -1 if the organization is missing and -4006 on any exception. Otherwise it returns
	/// the email security controller's code.
	/// </summary>
	public int DisableDailyJournalEmail(int itemId, string identity)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "DISABLE_DAILY_JOURNAL_EMAIL", itemId))
		{
			LogExtension.SetItemName(identity, _taskManager);
			_taskManager.WriteParameter("Idenity", identity);
			try
			{
				Organization org = GetOrganizationOrNull(itemId);
				if (org == null)
				{
					return -1;
				}
				ExchangeOnlineAccount account = GetAccount(itemId, identity);
				int result = _emailSecurityController.Value.DisableDailyJournalEmail(itemId, org.PackageId, account.PrimaryEmailAddress);

				SyncEmailSecurityForEmailAliasOfAccount(org.PackageId, itemId, account);
				if (account != null)
				{
					LogAccountAuditEvent(identity, ObjectAuditLogActionType.UPDATE, "Daily journal email disabled", new { });
				}

				return result;
			}
			catch (Exception e)
			{
				_taskManager.WriteError(e);
				return -4006;
			}
		}
	}

	/// <summary>
	/// dbCheckOnly picks the stored-state check, which needs no package id, over the check that
	/// takes the package id.
	/// </summary>
	public bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly)
	{
		using (_taskManager.StartTask(ExchangeOnlineTaskSourceName, "IS_DAILY_JOUNAL_EMAIL_SECURITY_ENABLED", itemId))
		{
			try
			{
				Organization org = GetOrganizationOrNull(itemId);
				if (org == null)
				{
					return false;
				}

				ExchangeOnlineAccount account = GetAccount(itemId, identity);
				if (dbCheckOnly)
				{
					return _emailSecurityController.Value.IsDailyJournalEmailEnabledDbCheckOnly(itemId, account.PrimaryEmailAddress);
				}

				return _emailSecurityController.Value.IsDailyJournalEmailEnabled(itemId, org.PackageId, account.PrimaryEmailAddress);
			}
			catch (Exception e)
			{
				// Errors here are logged as warnings, not errors, and read as "not enabled".
				_taskManager.WriteWarning(e.ToString());
				return false;
			}
		}
	}

}
