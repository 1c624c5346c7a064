/*
 * Exposes organization operations of the esOrganizations service as client calls: email signature
 * group accounts, disclaimer accounts, note audit logging, WebDav and password settings,
 * organization creation, lookup and listing, and user summary letters. Each operation has a
 * blocking method and an Async twin. Both post the same payload to the same esOrganizations/
 * route, built by EnviromentHelper.GetUri, with RunTransaction set to true. The blocking form
 * wraps SendPostRequestAsync in AsyncHelpers.RunSync, while the Async form awaits it directly. In
 * both forms a response whose IsSuccess is false becomes a thrown exception from GetException, so
 * callers only receive Data from successful responses.
 */
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Client
{
  public partial class esOrganizations : TalleRex.Base.BaseProxy.Base.ServiceProxy
  {
    /// <summary>
    /// Blocking form: RunSync runs the POST and returns its ApiResponse, so the calling thread
    /// waits for the whole round trip. The two ids go into an anonymous object whose property names
    /// come from the parameter names, so renaming a parameter renames the property that is sent.
    /// </summary>
    public EmailSignatureGroupAccount[] GetEmailSignatureGroupAccounts(int orgItemId, int signatureId)
    {
      ApiResponse<EmailSignatureGroupAccount[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSignatureGroupAccount[]>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignatureGroupAccounts"), new
      {
        orgItemId,
        signatureId
      }, RunTransaction: true));
      // A failed response never returns a value; the exception from GetException is thrown
      // instead, so Data is read only when IsSuccess is true.
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetEmailSignatureGroupAccounts with the same route, payload and failure rule.
    /// The request is awaited instead of blocked on, so a failure surfaces when the returned task
    /// is awaited.
    /// </summary>
    public async Task<EmailSignatureGroupAccount[]> GetEmailSignatureGroupAccountsAsync(int orgItemId, int signatureId)
    {
      var response = await SendPostRequestAsync<EmailSignatureGroupAccount[]>(EnviromentHelper.GetUri("esOrganizations/GetEmailSignatureGroupAccounts"), new
      {
        orgItemId,
        signatureId
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Sends orgItemId and disclaimerId as named properties and returns the response's int array as
    /// received; nothing here filters, sorts or checks those numbers.
    /// </summary>
    public int[] GetOrganizationAccountsByDisclaimerId(int orgItemId, int disclaimerId)
    {
      ApiResponse<int[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAccountsByDisclaimerId"), new
      {
        orgItemId,
        disclaimerId
      }, RunTransaction: true));
      // Same failure rule as every call here: a failed request throws rather than yielding an
      // empty array.
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizationAccountsByDisclaimerId. Keep its route and payload in step with
    /// the blocking form so both reach the same operation with the same body.
    /// </summary>
    public async Task<int[]> GetOrganizationAccountsByDisclaimerIdAsync(int orgItemId, int disclaimerId)
    {
      var response = await SendPostRequestAsync<int[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAccountsByDisclaimerId"), new
      {
        orgItemId,
        disclaimerId
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Unlike the calls that take two ids, orgItemId is passed directly as the payload object
    /// rather than wrapped in an anonymous object. Any change to that shape has to be made in this
    /// method and its Async twin together.
    /// </summary>
    public int[] GetOrganizationAccountsWithDisclaimer(int orgItemId)
    {
      ApiResponse<int[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAccountsWithDisclaimer"), orgItemId, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizationAccountsWithDisclaimer, also passing the bare orgItemId as the
    /// payload.
    /// </summary>
    public async Task<int[]> GetOrganizationAccountsWithDisclaimerAsync(int orgItemId)
    {
      var response = await SendPostRequestAsync<int[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationAccountsWithDisclaimer"), orgItemId, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Uses the untyped ApiResponse, so nothing is returned and the caller only sees success or the
    /// exception. The actionType enum value and initialContent go into the payload unchanged, with
    /// no client-side check for a null or empty string.
    /// </summary>
    public void SetUserNoteLogging(int orgItemId, int accountId, int noteId, ObjectAuditLogActionType actionType, string initialContent)
    {
      ApiResponse response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetUserNoteLogging"), new
      {
        orgItemId,
        accountId,
        noteId,
        actionType,
        initialContent
      }, RunTransaction: true));
      // With no data to return, this check is the only thing that tells a caller whether the
      // logging request failed.
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
    }

    /// <summary>
    /// Async twin returning a plain Task. An exception thrown from inside it is carried by the
    /// task, so callers that never await it never observe a failure.
    /// </summary>
    public async Task SetUserNoteLoggingAsync(int orgItemId, int accountId, int noteId, ObjectAuditLogActionType actionType, string initialContent)
    {
      var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetUserNoteLogging"), new
      {
        orgItemId,
        accountId,
        noteId,
        actionType,
        initialContent
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
    }

    /// <summary>
    /// Takes no arguments, so an empty anonymous object is posted as the payload rather than no
    /// body at all. The SystemSettings object from the response is returned as received.
    /// </summary>
    public SystemSettings GetWebDavSystemSettings()
    {
      ApiResponse<SystemSettings> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemSettings>(EnviromentHelper.GetUri("esOrganizations/GetWebDavSystemSettings"), new { }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetWebDavSystemSettings, also posting the empty anonymous object.
    /// </summary>
    public async Task<SystemSettings> GetWebDavSystemSettingsAsync()
    {
      var response = await SendPostRequestAsync<SystemSettings>(EnviromentHelper.GetUri("esOrganizations/GetWebDavSystemSettings"), new { }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Posts an empty payload and returns the string array from the response. The method itself
    /// neither inspects nor logs those strings, so the caller must read them.
    /// </summary>
    public string[] RepairOrganizationsPasswordSettings()
    {
      ApiResponse<string[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string[]>(EnviromentHelper.GetUri("esOrganizations/RepairOrganizationsPasswordSettings"), new { }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of RepairOrganizationsPasswordSettings, with the same empty payload and string
    /// array result.
    /// </summary>
    public async Task<string[]> RepairOrganizationsPasswordSettingsAsync()
    {
      var response = await SendPostRequestAsync<string[]>(EnviromentHelper.GetUri("esOrganizations/RepairOrganizationsPasswordSettings"), new { }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// itemId is sent as the bare payload, like the other single-value calls in this file, and the
    /// OrganizationPasswordSettings from the response is returned as received.
    /// </summary>
    public OrganizationPasswordSettings GetOrganizationPasswordSettings(int itemId)
    {
      ApiResponse<OrganizationPasswordSettings> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationPasswordSettings>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationPasswordSettings"), itemId, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizationPasswordSettings.
    /// </summary>
    public async Task<OrganizationPasswordSettings> GetOrganizationPasswordSettingsAsync(int itemId)
    {
      var response = await SendPostRequestAsync<OrganizationPasswordSettings>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationPasswordSettings"), itemId, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// orgId is sent as the bare payload. A false result can only come from a successful response,
    /// because a failed request throws instead of reporting false.
    /// </summary>
    public bool CheckOrgIdExists(string orgId)
    {
      ApiResponse<bool> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esOrganizations/CheckOrgIdExists"), orgId, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of CheckOrgIdExists, with the same rule that failure throws rather than yields
    /// false.
    /// </summary>
    public async Task<bool> CheckOrgIdExistsAsync(string orgId)
    {
      var response = await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esOrganizations/CheckOrgIdExists"), orgId, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Returns the int from a successful CreateOrganization response. orgServiceLevelId is nullable
    /// and goes into the payload as given, so a null is not replaced by a default here. The
    /// property is named organizationID with the parameter's capitalisation.
    /// </summary>
    public int CreateOrganization(int packageId, string organizationID, string organizationName, string domainName, int? orgServiceLevelId)
    {
      ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esOrganizations/CreateOrganization"), new
      {
        packageId,
        organizationID,
        organizationName,
        domainName,
        orgServiceLevelId
      }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of CreateOrganization. The payload's property names must stay identical to those
    /// of the blocking form.
    /// </summary>
    public async Task<int> CreateOrganizationAsync(int packageId, string organizationID, string organizationName, string domainName, int? orgServiceLevelId)
    {
      var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esOrganizations/CreateOrganization"), new
      {
        packageId,
        organizationID,
        organizationName,
        domainName,
        orgServiceLevelId
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// All seven paging and filter values are passed through unchecked. A negative startRow, a zero
    /// maximumRows or a null filterColumn or sortColumn reaches the server unchanged, and the
    /// DataSet from the response is returned as received.
    /// </summary>
    public DataSet GetRawOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
      ApiResponse<DataSet> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esOrganizations/GetRawOrganizationsPaged"), new
      {
        packageId,
        recursive,
        filterColumn,
        filterValue,
        sortColumn,
        startRow,
        maximumRows
      }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetRawOrganizationsPaged, with the same seven-property payload.
    /// </summary>
    public async Task<DataSet> GetRawOrganizationsPagedAsync(int packageId, bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
      var response = await SendPostRequestAsync<DataSet>(EnviromentHelper.GetUri("esOrganizations/GetRawOrganizationsPaged"), new
      {
        packageId,
        recursive,
        filterColumn,
        filterValue,
        sortColumn,
        startRow,
        maximumRows
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Sends packageId with the recursive flag and returns the Organization array from the response
    /// without further processing.
    /// </summary>
    public Organization[] GetOrganizations(int packageId, bool recursive)
    {
      ApiResponse<Organization[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizations"), new
      {
        packageId,
        recursive
      }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizations.
    /// </summary>
    public async Task<Organization[]> GetOrganizationsAsync(int packageId, bool recursive)
    {
      var response = await SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizations"), new
      {
        packageId,
        recursive
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Parameterless, so an empty anonymous object is posted, as in the other calls that take no
    /// arguments.
    /// </summary>
    public Organization[] GetOrganizationsDevices()
    {
      ApiResponse<Organization[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationsDevices"), new { }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizationsDevices.
    /// </summary>
    public async Task<Organization[]> GetOrganizationsDevicesAsync()
    {
      var response = await SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationsDevices"), new { }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// userId is sent as the bare payload rather than as a named property.
    /// </summary>
    public Organization[] GetCloudFoldersOrganizationsByUserId(int userId)
    {
      ApiResponse<Organization[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetCloudFoldersOrganizationsByUserId"), userId, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetCloudFoldersOrganizationsByUserId.
    /// </summary>
    public async Task<Organization[]> GetCloudFoldersOrganizationsByUserIdAsync(int userId)
    {
      var response = await SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetCloudFoldersOrganizationsByUserId"), userId, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// The users array itself is the payload. A null or empty array is not checked here and is
    /// passed on as given.
    /// </summary>
    public Organization[] GetCloudFoldersOrganizationsByUsers(UserInfo[] users)
    {
      ApiResponse<Organization[]> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetCloudFoldersOrganizationsByUsers"), users, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetCloudFoldersOrganizationsByUsers, also passing the array directly.
    /// </summary>
    public async Task<Organization[]> GetCloudFoldersOrganizationsByUsersAsync(UserInfo[] users)
    {
      var response = await SendPostRequestAsync<Organization[]>(EnviromentHelper.GetUri("esOrganizations/GetCloudFoldersOrganizationsByUsers"), users, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// organizationId is a string sent as the bare payload. This differs from the int ids used
    /// elsewhere in this file.
    /// </summary>
    public Organization GetOrganizationById(string organizationId)
    {
      ApiResponse<Organization> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<Organization>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationById"), organizationId, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizationById.
    /// </summary>
    public async Task<Organization> GetOrganizationByIdAsync(string organizationId)
    {
      var response = await SendPostRequestAsync<Organization>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationById"), organizationId, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Sends the ids and the three flags pmm, emailMode and signup as named properties. The route
    /// keeps the same spelling as the method name, and the UserSummaryLetter from the response is
    /// returned as received.
    /// </summary>
    public UserSummaryLetter GetOrganizationUserSummuryLetter(int itemId, int accountId, bool pmm, bool emailMode, bool signup)
    {
      ApiResponse<UserSummaryLetter> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<UserSummaryLetter>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummuryLetter"), new
      {
        itemId,
        accountId,
        pmm,
        emailMode,
        signup
      }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of GetOrganizationUserSummuryLetter.
    /// </summary>
    public async Task<UserSummaryLetter> GetOrganizationUserSummuryLetterAsync(int itemId, int accountId, bool pmm, bool emailMode, bool signup)
    {
      var response = await SendPostRequestAsync<UserSummaryLetter>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationUserSummuryLetter"), new
      {
        itemId,
        accountId,
        pmm,
        emailMode,
        signup
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Sends the ids, the signup flag and the to and cc strings unchanged, with no client-side
    /// address check. It returns the int from a successful response, and any failed request throws.
    /// </summary>
    public int SendOrganizationUserSummuryLetter(int itemId, int accountId, bool signup, string to, string cc)
    {
      ApiResponse<int> response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esOrganizations/SendOrganizationUserSummuryLetter"), new
      {
        itemId,
        accountId,
        signup,
        to,
        cc
      }, RunTransaction: true));
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }

    /// <summary>
    /// Async twin of SendOrganizationUserSummuryLetter, with the same five-property payload and int
    /// result.
    /// </summary>
    public async Task<int> SendOrganizationUserSummuryLetterAsync(int itemId, int accountId, bool signup, string to, string cc)
    {
      var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esOrganizations/SendOrganizationUserSummuryLetter"), new
      {
        itemId,
        accountId,
        signup,
        to,
        cc
      }, RunTransaction: true);
      if (!response.IsSuccess)
      {
        throw response.GetException();
      }
      return response.Data;
    }
  }
}
