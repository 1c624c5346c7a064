/*
 * Client-side proxy methods that call the esOrganizations endpoints. They delete and look up
 * organizations, read statistics, resolve account ids, change the default organization, and send
 * SMS, email and login notifications. Each operation comes as a blocking method and an Async twin,
 * and both post the same payload to the same relative path built by EnviromentHelper.GetUri. Every
 * method follows one pattern: send the POST, check IsSuccess, throw the exception produced by
 * GetException on failure, and otherwise return Data, or return nothing for the void operations.
 * The methods keep no state of their own, so they can be called in any order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client;

public partial class esOrganizations : ServiceProxy
{
    /// <summary>
    /// Both arguments are packed into one anonymous object because SendPostRequestAsync takes a
    /// single payload. For example, DeleteOrganization(42, true) posts itemId 42 and
    /// leaveUsersInO365 true to esOrganizations/DeleteOrganization and returns the int carried in
    /// Data. AsyncHelpers.RunSync wraps the call so this method returns the value directly rather
    /// than a task.
    /// </summary>
    public int DeleteOrganization(int itemId, bool leaveUsersInO365)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri(@"esOrganizations/DeleteOrganization"), new
        {
            itemId = itemId,
            leaveUsersInO365 = leaveUsersInO365,
        }));
        // Data is read only after this check passes; a failed response never produces a value and
        // instead throws whatever GetException returns.
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Same request as DeleteOrganization, but awaited. Because the method is async, the exception
    /// thrown on failure is stored in the returned task and surfaces when the caller awaits it.
    /// </summary>
    public async Task<int> DeleteOrganizationAsync(int itemId, bool leaveUsersInO365)
    {
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri(@"esOrganizations/DeleteOrganization"), new
        {
            itemId = itemId,
            leaveUsersInO365 = leaveUsersInO365,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The bare itemId is posted as the whole payload instead of being wrapped in an object. This
    /// differs from the multi-argument methods in this class, which always send an anonymous
    /// object.
    /// </summary>
    public OrganizationStatistics GetOrganizationStatistics(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationStatistics"), itemId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of GetOrganizationStatistics, with the same path, the same single-int payload
    /// and the same failure handling.
    /// </summary>
    public async Task<OrganizationStatistics> GetOrganizationStatisticsAsync(int itemId)
    {
        var response = await SendPostRequestAsync<OrganizationStatistics>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationStatistics"), itemId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Differs from GetOrganizationStatistics only in the endpoint path; the payload and result
    /// type are the same, so the choice between them only decides which server operation answers.
    /// </summary>
    public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatistics>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationStatisticsByOrganization"), itemId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<OrganizationStatistics> GetOrganizationStatisticsByOrganizationAsync(int itemId)
    {
        var response = await SendPostRequestAsync<OrganizationStatistics>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationStatisticsByOrganization"), itemId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Posts the single itemId and returns the Organization from Data once the success check has
    /// passed.
    /// </summary>
    public Organization GetOrganization(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganization"), itemId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<Organization> GetOrganizationAsync(int itemId)
    {
        var response = await SendPostRequestAsync<Organization>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganization"), itemId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The itemIds array is posted unchanged as the payload. Nothing here checks for a null, empty
    /// or duplicated id list, so the outcome in those cases comes entirely from the server's reply,
    /// and any failure it reports is thrown here.
    /// </summary>
    public Organization[] GetOrganizationsByIds(int[] itemIds)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationsByIds"), itemIds));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited form of GetOrganizationsByIds; the array is passed through exactly as given.
    /// </summary>
    public async Task<Organization[]> GetOrganizationsByIdsAsync(int[] itemIds)
    {
        var response = await SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationsByIds"), itemIds);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Like GetOrganizationsByIds, it sends the raw id array as the body, but it asks for one
    /// statistics entry type per organization instead of the organizations themselves.
    /// </summary>
    public OrganizationStatisticsByOrg[] GetOrganizationStatisticsByOrgs(int[] itemIds)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationStatisticsByOrg[]>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationStatisticsByOrgs"), itemIds));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<OrganizationStatisticsByOrg[]> GetOrganizationStatisticsByOrgsAsync(int[] itemIds)
    {
        var response = await SendPostRequestAsync<OrganizationStatisticsByOrg[]>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationStatisticsByOrgs"), itemIds);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Only the name string is fetched; the payload is the bare itemId, as in GetOrganization.
    /// </summary>
    public string GetOrganizationName(int itemId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationName"), itemId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<string> GetOrganizationNameAsync(int itemId)
    {
        var response = await SendPostRequestAsync<string>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationName"), itemId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The organization id and the user principal name are combined into one payload. The name is
    /// not checked before sending, so a null or empty value goes to the server as given, and the
    /// resulting int comes from Data only after the success check.
    /// </summary>
    public int GetAccountIdByUserPrincipalName(int itemId, string userPrincipalName)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri(@"esOrganizations/GetAccountIdByUserPrincipalName"), new
        {
            itemId = itemId,
            userPrincipalName = userPrincipalName,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> GetAccountIdByUserPrincipalNameAsync(int itemId, string userPrincipalName)
    {
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri(@"esOrganizations/GetAccountIdByUserPrincipalName"), new
        {
            itemId = itemId,
            userPrincipalName = userPrincipalName,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Uses the non-generic SendPostRequestAsync because no result is expected. The response is
    /// still checked, so a server-reported failure throws instead of being silently dropped. The
    /// new and current default ids travel together in a single request.
    /// </summary>
    public void SetDefaultOrganization(int newDefaultOrganizationId, int currentDefaultOrganizationId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SetDefaultOrganization"), new
        {
            newDefaultOrganizationId = newDefaultOrganizationId,
            currentDefaultOrganizationId = currentDefaultOrganizationId,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Awaited twin of SetDefaultOrganization; the returned task completes without a value, or
    /// faults with the exception from GetException.
    /// </summary>
    public async Task SetDefaultOrganizationAsync(int newDefaultOrganizationId, int currentDefaultOrganizationId)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SetDefaultOrganization"), new
        {
            newDefaultOrganizationId = newDefaultOrganizationId,
            currentDefaultOrganizationId = currentDefaultOrganizationId,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Sends the organization id and account id together and returns the OrganizationUser carried
    /// in Data.
    /// </summary>
    public OrganizationUser GetUserGeneralSettingsWithExtraData(int itemId, int accountId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser>(EnviromentHelper.GetUri(@"esOrganizations/GetUserGeneralSettingsWithExtraData"), new
        {
            itemId = itemId,
            accountId = accountId,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<OrganizationUser> GetUserGeneralSettingsWithExtraDataAsync(int itemId, int accountId)
    {
        var response = await SendPostRequestAsync<OrganizationUser>(EnviromentHelper.GetUri(@"esOrganizations/GetUserGeneralSettingsWithExtraData"), new
        {
            itemId = itemId,
            accountId = accountId,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// phoneTo defaults to null, so a caller that omits it still sets the payload's phoneTo
    /// property, with null as its value.
    /// </summary>
    public ResultObject SendResetUserPasswordLinkSms(int itemId, int accountId, string reason, string phoneTo = null)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri(@"esOrganizations/SendResetUserPasswordLinkSms"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            phoneTo = phoneTo,
        }));
        // A failed response throws here. On success, the ResultObject from Data is handed back
        // as-is, with no further check in this method.
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin with the same four-field payload and the same null default for phoneTo.
    /// </summary>
    public async Task<ResultObject> SendResetUserPasswordLinkSmsAsync(int itemId, int accountId, string reason, string phoneTo = null)
    {
        var response = await SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri(@"esOrganizations/SendResetUserPasswordLinkSms"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            phoneTo = phoneTo,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Unlike SendResetUserPasswordLinkSms, phoneTo has no default here, so every caller must
    /// supply it explicitly, even if the value is null.
    /// </summary>
    public ResultObject SendUserPasswordRequestSms(int itemId, int accountId, string reason, string phoneTo)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri(@"esOrganizations/SendUserPasswordRequestSms"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            phoneTo = phoneTo,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<ResultObject> SendUserPasswordRequestSmsAsync(int itemId, int accountId, string reason, string phoneTo)
    {
        var response = await SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri(@"esOrganizations/SendUserPasswordRequestSms"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            phoneTo = phoneTo,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Sends six fields in one payload. allowVerifiedId defaults to false, so a five-argument call
    /// sends false for it. For example, SendUserVerificationSms(7, 15, "reason", null, true) posts
    /// itemId 7, accountId 15, reason, a null phoneTo, enableSmsVerification true and
    /// allowVerifiedId false.
    /// </summary>
    public ResultObject SendUserVerificationSms(int itemId, int accountId, string reason, string phoneTo, bool enableSmsVerification, bool allowVerifiedId = false)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri(@"esOrganizations/SendUserVerificationSms"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            phoneTo = phoneTo,
            enableSmsVerification = enableSmsVerification,
            allowVerifiedId = allowVerifiedId,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin; the same default of false for allowVerifiedId applies, so both variants send
    /// identical payloads for identical arguments.
    /// </summary>
    public async Task<ResultObject> SendUserVerificationSmsAsync(int itemId, int accountId, string reason, string phoneTo, bool enableSmsVerification, bool allowVerifiedId = false)
    {
        var response = await SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri(@"esOrganizations/SendUserVerificationSms"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            phoneTo = phoneTo,
            enableSmsVerification = enableSmsVerification,
            allowVerifiedId = allowVerifiedId,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Email counterpart of SendUserPasswordRequestSms: mailTo replaces phoneTo, and because no
    /// result is expected, the non-generic send is used and only failure is reported, by throwing.
    /// </summary>
    public void SendUserPasswordRequestEmail(int itemId, int accountId, string reason, string mailTo)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SendUserPasswordRequestEmail"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            mailTo = mailTo,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Awaited form; the task either completes or faults with the exception built from the failed
    /// response.
    /// </summary>
    public async Task SendUserPasswordRequestEmailAsync(int itemId, int accountId, string reason, string mailTo)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SendUserPasswordRequestEmail"), new
        {
            itemId = itemId,
            accountId = accountId,
            reason = reason,
            mailTo = mailTo,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// The payload holds only login and ip, with no organization or account id, so the method can
    /// be called with nothing more than the credentials string and the address.
    /// </summary>
    public void SendLoginFailEmailNotification(string login, string ip)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SendLoginFailEmailNotification"), new
        {
            login = login,
            ip = ip,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Awaited twin of SendLoginFailEmailNotification with the identical two-field payload.
    /// </summary>
    public async Task SendLoginFailEmailNotificationAsync(string login, string ip)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SendLoginFailEmailNotification"), new
        {
            login = login,
            ip = ip,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Mirrors SendLoginFailEmailNotification field for field; only the endpoint path differs.
    /// </summary>
    public void SendLoginSuccessEmailNotification(string login, string ip)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SendLoginSuccessEmailNotification"), new
        {
            login = login,
            ip = ip,
        }));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Awaited twin of SendLoginSuccessEmailNotification; a failed send surfaces when the task is
    /// awaited.
    /// </summary>
    public async Task SendLoginSuccessEmailNotificationAsync(string login, string ip)
    {
        var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esOrganizations/SendLoginSuccessEmailNotification"), new
        {
            login = login,
            ip = ip,
        });
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Looks up organizations by service rather than by item id, posting the bare serviceId as the
    /// payload.
    /// </summary>
    public Organization[] GetOrganizationsByServiceId(int serviceId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationsByServiceId"), serviceId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<Organization[]> GetOrganizationsByServiceIdAsync(int serviceId)
    {
        var response = await SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri(@"esOrganizations/GetOrganizationsByServiceId"), serviceId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The bool from Data is returned only on success; a failed call throws, so a false return
    /// always comes from the server's answer rather than from an error.
    /// </summary>
    public bool CheckRequiredManager(int serviceId)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool>(EnviromentHelper.GetUri(@"esOrganizations/CheckRequiredManager"), serviceId));
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaited twin of CheckRequiredManager with the same serviceId payload and the same
    /// throw-on-failure rule.
    /// </summary>
    public async Task<bool> CheckRequiredManagerAsync(int serviceId)
    {
        var response = await SendPostRequestAsync<bool>(EnviromentHelper.GetUri(@"esOrganizations/CheckRequiredManager"), serviceId);
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }
}
