/*
 * Forwards Exchange Online operations (journaling rules, mailbox statistics and storage usage,
 * email signatures, mobile devices and email security settings) to the enterprise server by
 * posting each call's arguments to a path under esExchangeOnline. Every method follows one
 * pattern: it builds the URI with EnviromentHelper.GetUri and sends the arguments through the
 * inherited SendPostRequestAsync. It then throws the exception from response.GetException() when
 * IsSuccess is false, and otherwise returns response.Data if the call has a result. Most
 * operations come as a pair: a blocking method that wraps the request in AsyncHelpers.RunSync, and
 * an Async method that awaits the same request with the same payload and path. No fields are
 * declared here, so calls share no state in this class.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Client;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using System;

namespace TalleRex.EnterpriseServer.Client;
public partial class esExchangeOnline : ServiceProxy
{
    #region Methods

    #region Journaling

    /// <summary>
    /// Sends the rule object with the organization item id and mailbox identity. An anonymous
    /// object takes its member names from the variables used to build it, so the payload members
    /// are itemId, identity and rule, and renaming a parameter here renames the member that is
    /// sent.
    /// </summary>
    public void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule)
    {
        // RunSync turns the asynchronous request into a call that yields its response here, so the
        // success check below runs only once the request has finished.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/UpdateJournalingRule"), new { itemId, identity, rule }));

        // A failed response never returns quietly. The exception it builds is thrown to the caller
        // and nothing after this check runs. The same check follows every request in this class.
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Async twin of UpdateJournalingRule with the same path and payload. Here a failure surfaces
    /// as an exception when the returned task is awaited, rather than during the call itself.
    /// </summary>
    public async System.Threading.Tasks.Task UpdateJournalingRuleAsync(int itemId, string identity, ExchangeOnlineJournalingRule rule)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/UpdateJournalingRule"), new { itemId, identity, rule });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Removes journaling rule for a user in Exchange Online
    /// </summary>
    /// <param name="itemId">Organization item identifier.</param>
    /// <param name="identity">Mailbox identity.</param>
    public void RemoveJournalingRule(int itemId, string identity)
    {
        // The payload carries only itemId and identity, unlike the update call, which also carries
        // the rule object.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveJournalingRule"), new { itemId, identity }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Awaited form of RemoveJournalingRule, posting the same two members to the same path.
    /// </summary>
    public async System.Threading.Tasks.Task RemoveJournalingRuleAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveJournalingRule"), new { itemId, identity });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }
	#endregion

	#region Mailboxes

	/// <summary>
	/// Uses the generic overload whose first type argument, ExchangeOnlineMailboxStatistics, is the
	/// type of response.Data returned below. The second argument is object, matching the anonymous
	/// payload.
	/// </summary>
	public ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStatistics, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxStatistics"), new { itemId, identity }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		// Data is read only after the success check has passed, so a caller never receives a
		// result from a failed call.
		return response.Data;
	}

	/// <summary>
	/// Same request as GetMailboxStatistics, but the statistics arrive as the result of the
	/// returned task.
	/// </summary>
	public async System.Threading.Tasks.Task<ExchangeOnlineMailboxStatistics> GetMailboxStatisticsAsync(int itemId, string identity)
	{
		var response = await SendPostRequestAsync<ExchangeOnlineMailboxStatistics, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxStatistics"), new { itemId, identity });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}
	#endregion

	#region Email Signature

	/// <summary>
	/// Identifies the mailbox by the integer accountId and sends a single signature id. The
	/// ByAccountName calls below select the mailbox by a string identity instead.
	/// </summary>
	public void SetMailboxSignature(int accountId, int emailSignatureId, int itemId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxSignature"), new { accountId, emailSignatureId, itemId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task SetMailboxSignatureAsync(int accountId, int emailSignatureId, int itemId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailboxSignature"), new { accountId, emailSignatureId, itemId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Sends one signature id with a string identity. The plural variant below adds
	/// replySignatureId and posts to a separate path, SetMailBoxSignaturesByAccountName.
	/// </summary>
	public void SetMailBoxSignatureByAccountName(int itemId, string identity, int emailSignatureId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailBoxSignatureByAccountName"), new { itemId, identity, emailSignatureId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task SetMailBoxSignatureByAccountNameAsync(int itemId, string identity, int emailSignatureId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailBoxSignatureByAccountName"), new { itemId, identity, emailSignatureId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Sends emailSignatureId and replySignatureId in one request, so both go through a single
	/// server call and a single success check.
	/// </summary>
	public void SetMailBoxSignaturesByAccountName(int itemId, string identity, int emailSignatureId, int replySignatureId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailBoxSignaturesByAccountName"), new { itemId, identity, emailSignatureId, replySignatureId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task SetMailBoxSignaturesByAccountNameAsync(int itemId, string identity, int emailSignatureId, int replySignatureId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailBoxSignaturesByAccountName"), new { itemId, identity, emailSignatureId, replySignatureId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Sends the same two signature ids as the ByAccountName variant, but chooses the mailbox by
	/// the integer accountId rather than a string identity.
	/// </summary>
	public void SetMailBoxSignaturesByAccountId(int itemId, int accountId, int emailSignatureId, int replySignatureId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailBoxSignaturesByAccountId"), new { itemId, accountId, emailSignatureId, replySignatureId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task SetMailBoxSignaturesByAccountIdAsync(int itemId, int accountId, int emailSignatureId, int replySignatureId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetMailBoxSignaturesByAccountId"), new { itemId, accountId, emailSignatureId, replySignatureId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}
	#endregion

	#region Mobile Devices

	/// <summary>
	/// Data is returned as is, without copying or filtering, so callers handle whatever array the
	/// response carried for accountName.
	/// </summary>
	public ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string accountName)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMobileDevice[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetMobileDevices"), new { itemId, accountName }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async System.Threading.Tasks.Task<ExchangeOnlineMobileDevice[]> GetMobileDevicesAsync(int itemId, string accountName)
	{
		var response = await SendPostRequestAsync<ExchangeOnlineMobileDevice[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetMobileDevices"), new { itemId, accountName });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Looks up one device by deviceId within the item. Unlike GetMobileDevices, no account name is
	/// sent.
	/// </summary>
	public ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMobileDevice, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMobileDevice"), new { itemId, deviceId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async System.Threading.Tasks.Task<ExchangeOnlineMobileDevice> GetMobileDeviceAsync(int itemId, string deviceId)
	{
		var response = await SendPostRequestAsync<ExchangeOnlineMobileDevice, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMobileDevice"), new { itemId, deviceId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Posts the device id and returns nothing. Completing without an exception means only that the
	/// response reported success.
	/// </summary>
	public void WipeDataFromDevice(int itemId, string deviceId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/WipeDataFromDevice"), new { itemId, deviceId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task WipeDataFromDeviceAsync(int itemId, string deviceId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/WipeDataFromDevice"), new { itemId, deviceId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Takes the same itemId and deviceId pair as WipeDataFromDevice but posts to
	/// CancelRemoteWipeRequest.
	/// </summary>
	public void CancelRemoteWipeRequest(int itemId, string deviceId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CancelRemoteWipeRequest"), new { itemId, deviceId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task CancelRemoteWipeRequestAsync(int itemId, string deviceId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CancelRemoteWipeRequest"), new { itemId, deviceId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// Also sends just itemId and deviceId. The three device actions in this region differ only in
	/// the path they post to.
	/// </summary>
	public void RemoveDevice(int itemId, string deviceId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveDevice"), new { itemId, deviceId }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task RemoveDeviceAsync(int itemId, string deviceId)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveDevice"), new { itemId, deviceId });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}
	#endregion

	#region Exchange Mailbox Statistics

	/// <summary>
	/// The result is the int carried in response.Data. No unit conversion or rounding is applied in
	/// this method.
	/// </summary>
	public int CalculateExchangeOnlineOrganizationDiskspace(int itemId)
	{
		// The body is the bare itemId, boxed to object, rather than an anonymous object with a
		// named member. The parentheses only group the expression, so the request carries the
		// number alone and no member called itemId.
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/CalculateExchangeOnlineOrganizationDiskspace"), (itemId)));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Awaited twin that posts the same bare itemId body and returns the int from the completed
	/// task.
	/// </summary>
	public async System.Threading.Tasks.Task<int> CalculateExchangeOnlineOrganizationDiskspaceAsync(int itemId)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/CalculateExchangeOnlineOrganizationDiskspace"), (itemId));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Forwards archiveDatabase and litigationHoldEnabled to the server along with the identity.
	/// This method does not read them itself.
	/// </summary>
	public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStorageUsageDetailed, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxStorageUsageDetailed"), new { itemId, identity, archiveDatabase, litigationHoldEnabled }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async System.Threading.Tasks.Task<ExchangeOnlineMailboxStorageUsageDetailed> GetMailboxStorageUsageDetailedAsync(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled)
	{
		var response = await SendPostRequestAsync<ExchangeOnlineMailboxStorageUsageDetailed, object>(EnviromentHelper.GetUri("esExchangeOnline/GetMailboxStorageUsageDetailed"), new { itemId, identity, archiveDatabase, litigationHoldEnabled });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Like the disk space call, this posts the bare itemId as the body. It returns the array from
	/// response.Data unchanged.
	/// </summary>
	public ExchangeOnlineMailboxStorageUsageDetailedExtended[] GetExchangeMailboxesStatistics(int itemId)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStorageUsageDetailedExtended[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeMailboxesStatistics"), (itemId)));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async System.Threading.Tasks.Task<ExchangeOnlineMailboxStorageUsageDetailedExtended[]> GetExchangeMailboxesStatisticsAsync(int itemId)
	{
		var response = await SendPostRequestAsync<ExchangeOnlineMailboxStorageUsageDetailedExtended[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeMailboxesStatistics"), (itemId));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}
	#endregion

	#region Email Security

	/// <summary>
	/// Sends every identity together with one security flag in a single request, so one success
	/// check covers the whole batch. The array reference is placed in the payload as given, without
	/// checking for empty or null.
	/// </summary>
	public void SetEmailSecurityForMultipleUsers(int itemId, string[] identities, bool security, bool restoreDailyJournalEmailState)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetEmailSecurityForMultipleUsers"), new { itemId, identities, security, restoreDailyJournalEmailState }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	public async System.Threading.Tasks.Task SetEmailSecurityForMultipleUsersAsync(int itemId, string[] identities, bool security, bool restoreDailyJournalEmailState)
	{
		var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetEmailSecurityForMultipleUsers"), new { itemId, identities, security, restoreDailyJournalEmailState });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}

	/// <summary>
	/// restoreDailyJournalEmailState defaults to false, so callers that omit it still send that
	/// member with the value false. The int result is passed back from response.Data without
	/// interpretation.
	/// </summary>
	public int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/SetEmailSecurity"), new { itemId, identity, security, restoreDailyJournalEmailState }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async System.Threading.Tasks.Task<int> SetEmailSecurityAsync(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false)
	{
		var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esExchangeOnline/SetEmailSecurity"), new { itemId, identity, security, restoreDailyJournalEmailState });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// A failed call throws instead of returning false. A false result therefore means the server
	/// answered with false, not that the request failed.
	/// </summary>
	public bool IsEmailSecurityEnabled(int itemId, string identity)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/IsEmailSecurityEnabled"), new { itemId, identity }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	public async System.Threading.Tasks.Task<bool> IsEmailSecurityEnabledAsync(int itemId, string identity)
	{
		var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esExchangeOnline/IsEmailSecurityEnabled"), new { itemId, identity });

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}

		return response.Data;
	}

	/// <summary>
	/// Sends enabled and frequency for all identities in one request. Nothing is returned beyond
	/// passing the success check.
	/// </summary>
	public void SetDailyJournalEmailForMultipleUsers(int itemId, string[] identities, bool enabled, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
	{
		var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetDailyJournalEmailForMultipleUsers"), new { itemId, identities, enabled, frequency }));

		if (!response.IsSuccess)
		{
			throw response.GetException();
		}
	}
	#endregion
	#endregion
}
