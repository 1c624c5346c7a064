/*
 * Collects Azure utilization records for the task's package and can mail a summary of the run.
 * DoWork reads the day count and notification flags and works out an hourly UTC range. Before each
 * update attempt, IsSystemwideLimitExceed compares this month's total provider cost with the lower
 * of the user's limit and the package quota, and only logs a warning if it is exceeded. SQL
 * deadlocks are retried. After the work ends, whether it failed or not, the task log records are
 * turned into a letter by SendNotifyMessage according to the flags.
 */
using TalleRex.Providers;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer
{
	public class AzureUtilizationRecordsUpdateTask : SchedulerTask
	{
		/// <summary>
		/// Task Id
		/// </summary>
		public const string TaskId = "SCHEDULE_TASK_AZURE_UTILIZATION_RECORDS_COLLECT";

		/// <summary>
		/// Number of days from the current
		/// </summary>
		public const string NUMBER_OF_DAYS_FROM_CURRENT = "NUMBER_OF_DAYS_FROM_CURRENT";
		public const string NOTIFY_ON_FAIL = "NOTIFY_ON_FAIL";
		public const string NOTIFY_ON_SUCCESS = "NOTIFY_ON_SUCCESS";
		public const string USE_ADDITIONAL_SUBSCRIPTIONS = "USE_ADDITIONAL_SUBSCRIPTIONS";

		public override void DoWork()
		{
			TaskManager.Write("Start AzureUtilizationRecordsUpdateTask");

			BackgroundTask topTask;
			// Initialised before the try so the notification block can read them even when parsing
			// fails; in that case both flags stay false and no mail is sent.
			bool notifyOnFail = false;
			bool notifyOnSuccess = false;
			string period = "";

			try
			{
				topTask = TaskManager.TopTask;

				int numberOfDaysFromCurrent = int.Parse(topTask.GetParamValue(NUMBER_OF_DAYS_FROM_CURRENT).ToString());

				UtilizationGranularity granularity = UtilizationGranularity.Hourly;

                UserSettings userSetting = UserController.GetUserSettings(PackageController.GetPackageOwner(topTask.PackageId).UserId, "AzurePolicy");

                notifyOnFail = bool.Parse(topTask.GetParamValue(NOTIFY_ON_FAIL).ToString());
				notifyOnSuccess = bool.Parse(topTask.GetParamValue(NOTIFY_ON_SUCCESS).ToString());

				// The USE_ADDITIONAL_SUBSCRIPTIONS parameter is only consulted when the controller
				// allows additional subscriptions, and a value that is absent or doesn't parse
				// turns the feature off.
				bool bIsUseAdditionalSubscription = AzureSubscriptionsController.UseAdditionalSubscriptions();
                if (bIsUseAdditionalSubscription)
                {
                    try
                    {
                        bIsUseAdditionalSubscription = bool.Parse(topTask.GetParamValue(USE_ADDITIONAL_SUBSCRIPTIONS).ToString());
                    }
                    catch (Exception)
                    {
                        bIsUseAdditionalSubscription = false;
                    }
                }

				// The range ends two hours before now, cut to the whole hour: at 14:35 UTC endDate
				// is 12:00 that day, and with 3 days beginRange is midnight three days earlier.
				DateTime date = DateTime.Now.ToUniversalTime().AddHours(-2);

				var previosDate = date.AddDays(-numberOfDaysFromCurrent);
				var beginRange = new DateTime(previosDate.Year, previosDate.Month, previosDate.Day, 0, 0, 0, DateTimeKind.Utc);
				var endDate = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0, DateTimeKind.Utc);
				
				period = string.Format("{0:yyyy-MM-dd}...{1:yyyy-MM-dd}", beginRange, endDate);

				int retryCount = 0;

				while (true)
				{
					try
					{
						// An exceeded limit only writes a warning; the update below still runs,
						// and the check repeats on each retry.
						if (IsSystemwideLimitExceed(userSetting, topTask, topTask.PackageId))
						{
							TaskManager.WriteWarning("Azure Max System-wide Spend Consumption is exceeded.");
						}

                        AzureSubscriptionsController.UpdateAzureUtilizationRecords(topTask.PackageId, beginRange, endDate, granularity, bIsUseAdditionalSubscription);
						break;
					}
					catch (SqlException exception)
					{
                        // Error 1205 is SQL Server's deadlock victim code; any other SQL error is
                        // rethrown at once.
                        if (exception.Number != 1205)
                        {
                            throw;
                        }
                        // Attempts 1 to 4 each sleep 5 seconds before retrying, and a fifth
                        // deadlock is rethrown, so at most five attempts run.
                        if (++retryCount >= 5)
                        {
                            throw;
                        }
                        TaskManager.WriteWarning("Deadlock is occurred.");
                        Thread.Sleep(5000);
					}
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}

			TaskManager.Write("End AzureUtilizationRecordsUpdateTask");

			//Send notify message
			try
			{
				// topTask is read again because the earlier assignment is inside the try and isn't
				// definitely assigned here.
				topTask = TaskManager.TopTask;

				bool hasErrors = TaskManager.HasErrors(topTask);

				// Mail goes out when both flags are set, when only failure is wanted and errors
				// were logged, or when only success is wanted and none were.
				if ((notifyOnFail && notifyOnSuccess)
					|| (notifyOnFail && hasErrors)
					|| (notifyOnSuccess && !hasErrors))
				{
					try
					{
						TaskManager.Write("Sending Notification Message");

						if (topTask != null)
						{
							List<BackgroundTaskLogRecord> logRecords = TaskController.GetLogs(topTask, topTask.StartDate);

							SendNotifyMessage(logRecords, hasErrors, period);
						}
					}
					catch (Exception ex)
					{
						TaskManager.WriteError(ex);
					}
				}
			}
			catch (Exception ex)
			{
				TaskManager.WriteError(ex);
			}
		}

		/// <summary>
		/// Check if Max System-wide Spend Consumption is exceeded
		/// Or the specified quota value Mos.AzureMaxSystemwideSpend of the reseller package
		/// </summary>
		/// <param name="userSetting"></param>
		/// <param name="topTask"></param>
		/// <param name="packageId"></param>
		/// <returns></returns>
		private bool IsSystemwideLimitExceed(UserSettings userSetting, BackgroundTask topTask, int packageId)
		{
			// Element 0 of the policy is the billing start day and element 3 the user's maximum
			// system-wide spend.
			var azureBillingPeriodStartDay = userSetting.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 0);
			var maximumSystemwideSpendConsumption = userSetting.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 3);

			var quotaValue = PackageController.GetPackageQuota(topTask.PackageId, "Mos.AzureMaxSystemwideSpend");
			var effectiveValue = quotaValue.QuotaAllocatedValue;
			// A quota of -1 leaves the user limit alone; otherwise the lower value wins, e.g.
			// limit 5000 and quota 3000 give 3000.
			double maxConsumption = effectiveValue==-1 ? maximumSystemwideSpendConsumption : Math.Min(maximumSystemwideSpendConsumption, (double)effectiveValue);

			var consumedReports = GenerateReports(azureBillingPeriodStartDay, packageId, 0);

			// Sums the provider cost over all reports for the package, since customerItemId 0 is
			// passed.
			return consumedReports.Sum(r => r.ConsumedCostForProvider) > maxConsumption;
		}

		private List<TalleRex.EnterpriseServer.Base.Azure.ConsumedReport> GenerateReports(int azureBillingPeriodStartDay, int packageId, int customerItemId)
		{
			return AzureSubscriptionsController.GetAzureConsumedReports(DateTime.Now.Year, DateTime.Now.Month, azureBillingPeriodStartDay, packageId, customerItemId);
		}

		private void SendNotifyMessage(List<BackgroundTaskLogRecord> logRecords, bool isFail, string period)
		{
			UserInfoInternal user = UserController.GetUser(TaskManager.TopTask.EffectiveUserId);
			var isHtml = user.HtmlMail;

			var mailTemplate = UserController.GetMailTemplate(user.UserId, "AzureUtilizationRecordsCollectorLetter");

			// With no log records nothing is built or sent.
			if (logRecords.Any())
			{
				var body = isHtml ? mailTemplate.HtmlBody : mailTemplate.TextBody;
				var subject = mailTemplate.Subject;
				var priority = mailTemplate.Priority;
				var letter = logRecords.GetModel(user, isHtml);
				letter.Period = period;
				// Period and Result are set after GetModel so the template shows the range and the
				// outcome.
				letter.Result = isFail ? "with Fail" : "Success";

				TemplateHashtable templateHashtable = letter.GetTemplateHashtable();
				subject = PackageController.EvaluateTemplate(subject, templateHashtable);
				body = PackageController.EvaluateTemplate(body, templateHashtable);

				object emailsValue = TaskManager.TopTask.GetParamValue("EMAIL_ADDRESSES_TO_NOTIFY");

				// The address list comes from the task's EMAIL_ADDRESSES_TO_NOTIFY parameter,
				// split on ';' and trimmed, and one mail is sent to each address.
				if (!string.IsNullOrEmpty(emailsValue?.ToString()))
				{
					var emailTo = emailsValue.ToString().Split(';').Select(m => m.Trim()).ToArray();

					Array.ForEach(emailTo, t =>
					{

						TaskManager.WriteParameter("to", t);
						TaskManager.WriteParameter("subject", subject);
						// Sent with no attachment and no label.
						MailHelper.SendMessage(
							mailTemplate.From,
							t,
							mailTemplate.CC,
							subject, body,
							UserController.GetUserGlobalMailCSSSettings(user.UserId),
							priority, isHtml, null, null);
					});
				}
			}
		}
	}
}
