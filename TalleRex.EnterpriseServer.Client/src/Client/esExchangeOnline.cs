/*
 * Forwards Exchange Online queries and settings changes to a remote service as HTTP POST requests,
 * one route per operation, and returns the decoded reply. Most operations come as a pair. One
 * method blocks by running SendPostRequestAsync through AsyncHelpers.RunSync, and the other awaits
 * the same call; both build their route with EnviromentHelper.GetUri. The POST body is either the
 * bare itemId or an anonymous object holding every parameter. Every reply is checked the same way:
 * a failed result becomes the exception from GetException, and a successful one hands back its
 * Data unchanged.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client;

public partial class esExchangeOnline : ServiceProxy
{
    /// <summary>
    /// The blocking form holds the calling thread until RunSync's wrapped POST completes. The body
    /// here is the bare integer, not an object with an itemId property.
    /// </summary>
    public ExchangeOnlineRMSTemplate[] GetRMSTemplate(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineRMSTemplate[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetRMSTemplate"),
            itemId));
        
        // On failure the return below is never reached and the exception built by GetException
        // propagates. Callers therefore get either data or a throw, never a failure flag to
        // inspect.
        if (!result.IsSuccess)
            throw result.GetException();
        
        // Data is passed through exactly as decoded. Nothing here checks it for null or an empty
        // array, so that handling is left to callers.
        return result.Data;
    }
    
    /// <summary>
    /// This is the awaitable twin of GetRMSTemplate and uses the same route string, so a route
    /// change must be made in both. Because the method is async, a failed result faults the
    /// returned task and the exception surfaces at the caller's await.
    /// </summary>
    public async Task<ExchangeOnlineRMSTemplate[]> GetRMSTemplateAsync(int itemId)
    {
        var result = await SendPostRequestAsync<ExchangeOnlineRMSTemplate[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetRMSTemplate"),
            itemId);
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The OME configuration pair has the same shape as the RMS template pair: a bare itemId body
    /// and an array reply.
    /// </summary>
    public ExchangeOnlineOMEConfiguration[] GetOMEConfiguration(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineOMEConfiguration[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetOMEConfiguration"),
            itemId));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeOnlineOMEConfiguration[]> GetOMEConfigurationAsync(int itemId)
    {
        var result = await SendPostRequestAsync<ExchangeOnlineOMEConfiguration[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetOMEConfiguration"),
            itemId);
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The data classification pair follows the same bare-itemId, array-reply pattern under its own
    /// route.
    /// </summary>
    public ExchangeOnlineDataClassification[] GetDataClassification(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDataClassification[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetDataClassification"),
            itemId));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeOnlineDataClassification[]> GetDataClassificationAsync(int itemId)
    {
        var result = await SendPostRequestAsync<ExchangeOnlineDataClassification[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetDataClassification"),
            itemId);
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// accountTypes is forwarded as an opaque string. Its format is neither parsed nor validated
    /// here, so any value the caller passes, including null, reaches the service as is.
    /// </summary>
    public ExchangeAccount[] GetExchangeOnlineAccounts(int itemId, string accountTypes)
    {
        // Anonymous object property names are taken from the parameter names, so renaming itemId
        // or accountTypes also renames the properties in the request body.
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineAccounts"),
            new { itemId, accountTypes }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeAccount[]> GetExchangeOnlineAccountsAsync(int itemId, string accountTypes)
    {
        var result = await SendPostRequestAsync<ExchangeAccount[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineAccounts"),
            new { itemId, accountTypes });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The Graph mailbox pair sends only itemId and decodes an array of table items.
    /// </summary>
    public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailboxesFromGraph(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxTableItem[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxesFromGraph"),
            itemId));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesFromGraphAsync(int itemId)
    {
        var result = await SendPostRequestAsync<ExchangeOnlineMailboxTableItem[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxesFromGraph"),
            itemId);
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The body pairs itemId with accountId, and the reply is decoded as a single ExchangeAccount
    /// rather than an array.
    /// </summary>
    public ExchangeAccount GetAccountById(int itemId, int accountId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount>(
            EnviromentHelper.GetUri("esExchangeOnline/GetAccountById"),
            new { itemId, accountId }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeAccount> GetAccountByIdAsync(int itemId, int accountId)
    {
        var result = await SendPostRequestAsync<ExchangeAccount>(
            EnviromentHelper.GetUri("esExchangeOnline/GetAccountById"),
            new { itemId, accountId });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The accountIds array is sent as given. An empty array, null or repeated ids are neither
    /// filtered nor deduplicated before the request.
    /// </summary>
    public ExchangeAccount[] GetAccountsByIds(int itemId, int[] accountIds)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetAccountsByIds"),
            new { itemId, accountIds }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeAccount[]> GetAccountsByIdsAsync(int itemId, int[] accountIds)
    {
        var result = await SendPostRequestAsync<ExchangeAccount[]>(
            EnviromentHelper.GetUri("esExchangeOnline/GetAccountsByIds"),
            new { itemId, accountIds });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The body has the same two fields as GetAccountById but goes to a different route. Copying
    /// the wrong route string here would silently call the other server operation with identical
    /// arguments.
    /// </summary>
    public ExchangeAccount GetAccountByIdWithOnlineTypes(int itemId, int accountId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount>(
            EnviromentHelper.GetUri("esExchangeOnline/GetAccountByIdWithOnlineTypes"),
            new { itemId, accountId }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeAccount> GetAccountByIdWithOnlineTypesAsync(int itemId, int accountId)
    {
        var result = await SendPostRequestAsync<ExchangeAccount>(
            EnviromentHelper.GetUri("esExchangeOnline/GetAccountByIdWithOnlineTypes"),
            new { itemId, accountId });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The generic argument bool makes the reply decode as a flag. On failure the exception is
    /// thrown rather than a default false being returned.
    /// </summary>
    public bool IsOrganizationModernAuthenticationEnabled(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool>(
            EnviromentHelper.GetUri("esExchangeOnline/IsOrganizationModernAuthenticationEnabled"),
            itemId));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<bool> IsOrganizationModernAuthenticationEnabledAsync(int itemId)
    {
        var result = await SendPostRequestAsync<bool>(
            EnviromentHelper.GetUri("esExchangeOnline/IsOrganizationModernAuthenticationEnabled"),
            itemId);
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// This uses the non-generic SendPostRequestAsync overload, so there is no payload to decode
    /// and the result is used only for its success check. Completing without an exception is the
    /// only sign the setting was applied.
    /// </summary>
    public void SetOrganizationModernAuthentication(int itemId, bool modernAuthenticationEnabled)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
            EnviromentHelper.GetUri("esExchangeOnline/SetOrganizationModernAuthentication"),
            new { itemId, modernAuthenticationEnabled }));
        
        if (!result.IsSuccess)
            throw result.GetException();
    }
    
    /// <summary>
    /// The returned Task completes normally on success and is faulted with GetException's exception
    /// on failure.
    /// </summary>
    public async Task SetOrganizationModernAuthenticationAsync(int itemId, bool modernAuthenticationEnabled)
    {
        var result = await SendPostRequestAsync(
            EnviromentHelper.GetUri("esExchangeOnline/SetOrganizationModernAuthentication"),
            new { itemId, modernAuthenticationEnabled });
        
        if (!result.IsSuccess)
            throw result.GetException();
    }

    /// <summary>
    /// All ten values, including the three defaulted flags, are always placed in the body. Omitting
    /// an optional argument therefore still sends its default: true for writeErrorToLog, false for
    /// the other two.
    /// </summary>
    public ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true,
        bool populateEmailSecurity = false, bool simpleVariant = false)
    {
        // Paging is not computed on the client. A call with startRow 0 and maximumRows 25 sends
        // exactly 0 and 25, and the paged object returned is whatever the service built from them.
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxesPaged>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxes"),
            new { itemId, accountTypes, filterColumn, filterValue, sortColumn, startRow, maximumRows, writeErrorToLog, populateEmailSecurity, simpleVariant }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    public async Task<ExchangeOnlineMailboxesPaged> GetExchangeOnlineMailboxesAsync(int itemId, string accountTypes, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true,
        bool populateEmailSecurity = false, bool simpleVariant = false)
    {
        // The body is identical to the blocking form, so adding a field to one pair member without
        // the other makes the two variants send different requests.
        var result = await SendPostRequestAsync<ExchangeOnlineMailboxesPaged>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxes"),
            new { itemId, accountTypes, filterColumn, filterValue, sortColumn, startRow, maximumRows, writeErrorToLog, populateEmailSecurity, simpleVariant });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }

    /// <summary>
    /// The public-folder query takes the same filter, sort and paging arguments as the mailbox
    /// query but has no accountTypes and no flags, so its body carries six properties.
    /// </summary>
    public ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlinePublicFoldersPaged>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlinePublicFolders"),
            new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// This is the awaitable twin of GetExchangeOnlinePublicFolders and sends the same six-field
    /// body to the same route.
    /// </summary>
    public async Task<ExchangeOnlinePublicFoldersPaged> GetExchangeOnlinePublicFoldersAsync(int itemId,
        string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows)
    {
        var result = await SendPostRequestAsync<ExchangeOnlinePublicFoldersPaged>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlinePublicFolders"),
            new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// mailboxName goes alongside itemId in a two-field body. The method name and the route segment
    /// are separate strings, so renaming one does not change the other.
    /// </summary>
    public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxGeneral>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMaiboxGeneralData"),
            new { itemId, mailboxName }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// This is the awaitable form of the general-data lookup; it shares the route and body with the
    /// blocking method above.
    /// </summary>
    public async Task<ExchangeOnlineMailboxGeneral> GetExchangeOnlineMaiboxGeneralDataAsync(int itemId, string mailboxName)
    {
        var result = await SendPostRequestAsync<ExchangeOnlineMailboxGeneral>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMaiboxGeneralData"),
            new { itemId, mailboxName });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// The contact information lookup uses the same itemId and mailboxName body as the general-data
    /// lookup, under its own route.
    /// </summary>
    public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxContactInformation>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMaiboxContactInformation"),
            new { itemId, mailboxName }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// A failed lookup faults the returned task instead of returning an empty contact object.
    /// </summary>
    public async Task<ExchangeOnlineMailboxContactInformation> GetExchangeOnlineMaiboxContactInformationAsync(int itemId, string mailboxName)
    {
        var result = await SendPostRequestAsync<ExchangeOnlineMailboxContactInformation>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMaiboxContactInformation"),
            new { itemId, mailboxName });
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
    
    /// <summary>
    /// This sends the same two-field mailbox body and decodes the reply as
    /// ExchangeOnlineMailboxMailTips, using the same failure check as every other call here.
    /// </summary>
    public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
    {
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxMailTips>(
            EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMaiboxMailTip"),
            new { itemId, mailboxName }));
        
        if (!result.IsSuccess)
            throw result.GetException();
        
        return result.Data;
    }
}
