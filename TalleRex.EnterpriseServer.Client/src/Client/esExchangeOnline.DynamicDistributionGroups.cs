/*
 * Wraps the remote esExchangeOnline endpoints for global transport rule templates and dynamic
 * distribution groups in typed client calls. Every method builds the endpoint address with
 * EnviromentHelper.GetUri, posts a payload through the inherited SendPostRequestAsync, turns an
 * unsuccessful response into a thrown exception and otherwise hands back the response data. Most
 * operations come in pairs that hit the same endpoint: the synchronous one blocks the caller
 * through AsyncHelpers.RunSync, and the Async one awaits. The methods share no state of their own
 * beyond what the ServiceProxy base holds, so they can be called in any order.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Client;

public partial class esExchangeOnline : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
    #region Global Transport Rule Templates

    /// <summary>
    /// Deletes a template by id and returns nothing on success; it exists only in async form, so
    /// synchronous callers must wait on the task themselves.
    /// </summary>
    public async Task DeleteGlobalTransportRuleTemplateAsync(int id)
    {
        // The single type argument here is the payload type, and the response data is never read,
        // so only the success flag matters.
        var response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esExchangeOnline/DeleteGlobalTransportRuleTemplate"), id);
        // A failed call surfaces as the exception built by the response rather than as a return
        // value.
        if (!response.IsSuccess) throw response.GetException();
    }

    /// <summary>
    /// Imports the chosen templates into one item and returns one result item per import as
    /// reported by the server.
    /// </summary>
    public ImportGlobalExchangeOnlineTransportRuleResultItem[] ImportGlobalTransportRuleTemplates(int itemId, int[] templateIds)
    {
        // RunSync blocks the current thread until the post completes. The anonymous object takes
        // its member names from the parameters, so renaming itemId or templateIds renames the
        // members the request body is built from.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ImportGlobalExchangeOnlineTransportRuleResultItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/ImportGlobalTransportRuleTemplates"), new { itemId, templateIds }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of ImportGlobalTransportRuleTemplates, same endpoint and same payload shape,
    /// so both must change together.
    /// </summary>
    public async Task<ImportGlobalExchangeOnlineTransportRuleResultItem[]> ImportGlobalTransportRuleTemplatesAsync(int itemId, int[] templateIds)
    {
        var response = await SendPostRequestAsync<ImportGlobalExchangeOnlineTransportRuleResultItem[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/ImportGlobalTransportRuleTemplates"), new { itemId, templateIds });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    #endregion

    #region Dynamic Distribution Groups

    /// <summary>
    /// Lists the dynamic distribution groups of one item.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(int itemId)
    {
        // Unlike most calls in this file, the payload is the bare itemId rather than an object
        // carrying it.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroup[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineDynamicDistributionGroups"), itemId));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetExchangeOnlineDynamicDistributionGroups, also posting the bare itemId.
    /// </summary>
    public async Task<ExchangeOnlineDynamicDistributionGroup[]> GetExchangeOnlineDynamicDistributionGroupsAsync(int itemId)
    {
        var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroup[], dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineDynamicDistributionGroups"), itemId);
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Fetches a single group of an item, selected by its identity string.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
    {
        // Payload members are itemId and identity, named after the parameters.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroup, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineDynamicDistributionGroup"), new { itemId, identity }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetExchangeOnlineDynamicDistributionGroup.
    /// </summary>
    public async Task<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroup, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineDynamicDistributionGroup"), new { itemId, identity });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Creates a group from the supplied object and returns the string the server sends back.
    /// </summary>
    public string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        // The whole group object travels as the member named group next to itemId.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/CreateExchangeOnlineDynamicDistributionGroup"), new { itemId, group }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of CreateExchangeOnlineDynamicDistributionGroup.
    /// </summary>
    public async Task<string> CreateExchangeOnlineDynamicDistributionGroupAsync(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        var response = await SendPostRequestAsync<string, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/CreateExchangeOnlineDynamicDistributionGroup"), new { itemId, group });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Sends the changed group and returns the server's boolean; a false result is passed through,
    /// not thrown.
    /// </summary>
    public bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        // Only a transport or server failure reported through IsSuccess raises an exception here.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateExchangeOnlineDynamicDistributionGroup"), new { itemId, group }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of UpdateExchangeOnlineDynamicDistributionGroup.
    /// </summary>
    public async Task<bool> UpdateExchangeOnlineDynamicDistributionGroupAsync(int itemId, ExchangeOnlineDynamicDistributionGroup group)
    {
        var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateExchangeOnlineDynamicDistributionGroup"), new { itemId, group });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Removes the group identified by identity within the item and returns the server's boolean.
    /// </summary>
    public bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/RemoveExchangeOnlineDynamicDistributionGroup"), new { itemId, identity }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of RemoveExchangeOnlineDynamicDistributionGroup.
    /// </summary>
    public async Task<bool> RemoveExchangeOnlineDynamicDistributionGroupAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/RemoveExchangeOnlineDynamicDistributionGroup"), new { itemId, identity });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    #region Dynamic Distribution Groups Extra Settings

    /// <summary>
    /// Reads the mail tip settings of one group, addressed like the other per-group calls by itemId
    /// and identity.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupMailTip, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupMailTip"), new { itemId, identity }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetDynamicDistributionGroupMailTip.
    /// </summary>
    public async Task<ExchangeOnlineDynamicDistributionGroupMailTip> GetDynamicDistributionGroupMailTipAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupMailTip, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupMailTip"), new { itemId, identity });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Writes mail tip settings; although the parameter holds settings rather than a group, it is
    /// posted under the member name group because the anonymous object takes the parameter name.
    /// </summary>
    public bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupMailTip"), new { itemId, group }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of UpdateDynamicDistributionGroupMailTip.
    /// </summary>
    public async Task<bool> UpdateDynamicDistributionGroupMailTipAsync(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group)
    {
        var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupMailTip"), new { itemId, group });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Reads the delivery management settings of one group.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupDeliveryManagement, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupDeliveryManagement"), new { itemId, identity }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetDynamicDistributionGroupDeliveryManagement.
    /// </summary>
    public async Task<ExchangeOnlineDynamicDistributionGroupDeliveryManagement> GetDynamicDistributionGroupDeliveryManagementAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupDeliveryManagement, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupDeliveryManagement"), new { itemId, identity });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Writes delivery management settings, again carried under the member name group.
    /// </summary>
    public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupDeliveryManagement"), new { itemId, group }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of UpdateDynamicDistributionGroupDeliveryManagement.
    /// </summary>
    public async Task<bool> UpdateDynamicDistributionGroupDeliveryManagementAsync(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
    {
        var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupDeliveryManagement"), new { itemId, group });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Reads the delegation settings of one group by itemId and identity.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupDelegation, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupDelegation"), new { itemId, identity }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetDynamicDistributionGroupDelegation.
    /// </summary>
    public async Task<ExchangeOnlineDynamicDistributionGroupDelegation> GetDynamicDistributionGroupDelegationAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupDelegation, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupDelegation"), new { itemId, identity });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Writes delegation settings and returns the server's boolean result.
    /// </summary>
    public bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupDelegation"), new { itemId, group }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of UpdateDynamicDistributionGroupDelegation.
    /// </summary>
    public async Task<bool> UpdateDynamicDistributionGroupDelegationAsync(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group)
    {
        var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupDelegation"), new { itemId, group });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Reads the message approval settings of one group.
    /// </summary>
    public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity)
    {
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupMessageApproval, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupMessageApproval"), new { itemId, identity }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of GetDynamicDistributionGroupMessageApproval.
    /// </summary>
    public async Task<ExchangeOnlineDynamicDistributionGroupMessageApproval> GetDynamicDistributionGroupMessageApprovalAsync(int itemId, string identity)
    {
        var response = await SendPostRequestAsync<ExchangeOnlineDynamicDistributionGroupMessageApproval, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/GetDynamicDistributionGroupMessageApproval"), new { itemId, identity });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Writes message approval settings; like the other settings updates, the identity of the group
    /// is not a separate member, so the settings object sent under group is all the server receives
    /// besides itemId.
    /// </summary>
    public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
    {
        // Blocking through RunSync, as in every synchronous method here.
        var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupMessageApproval"), new { itemId, group }));
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }

    /// <summary>
    /// Awaitable twin of UpdateDynamicDistributionGroupMessageApproval, same endpoint and payload.
    /// </summary>
    public async Task<bool> UpdateDynamicDistributionGroupMessageApprovalAsync(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
    {
        var response = await SendPostRequestAsync<bool, dynamic>(EnviromentHelper.GetUri("esExchangeOnline/UpdateDynamicDistributionGroupMessageApproval"), new { itemId, group });
        if (!response.IsSuccess) throw response.GetException();
        return response.Data;
    }
    #endregion
    #endregion
}
