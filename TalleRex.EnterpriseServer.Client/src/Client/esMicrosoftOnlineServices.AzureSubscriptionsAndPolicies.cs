/*
 * Client-side wrappers that post requests to the esMicrosoftOnlineServices endpoints for Azure
 * subscriptions, Azure plans, conditional access policies, device registration and
 * service-principal consent. Each operation comes as a blocking method and an awaitable Async
 * twin, which post the same route and body. The request body is either a bare int or an anonymous
 * object built from the parameters. Every method checks IsSuccess on the response and throws the
 * exception from GetException on failure. Otherwise it returns Data, or returns nothing for the
 * void operations. No state is kept between calls, so the methods can be called in any order.
 */
#region

using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.Base.ResultObjects;

#endregion

namespace TalleRex.EnterpriseServer.Client;

public partial class esMicrosoftOnlineServices : ServiceProxy
{
    #region  Methods

    /// <summary>
    /// Returns the int the server sends back for this route. The body is just itemId, not wrapped
    /// in an object, so the endpoint receives a single value rather than a named field.
    /// </summary>
    public int RunAzureTransitionToAzurePlanTask(int itemId)
    {
        // The request is wrapped in a lambda so AsyncHelpers.RunSync is the one that starts the
        // task and hands back its finished response, which lets this method return a plain int.
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<int, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RunAzureTransitionToAzurePlanTask"),
            itemId));

        // This check comes before Data is read, so a failed call never returns a default value.
        // The caller gets the exception from GetException instead.
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Posts the same route and body as RunAzureTransitionToAzurePlanTask. A failure is thrown
    /// after the await, so it reaches the caller through the returned task.
    /// </summary>
    public async Task<int> RunAzureTransitionToAzurePlanTaskAsync(int itemId)
    {
      var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RunAzureTransitionToAzurePlanTask"),
           itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The user id is sent bare as the body. The response is read as a CloudSolutionPartnerType
    /// value.
    /// </summary>
    public CloudSolutionPartnerType GetCloudSolutionPartnerType(int userId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<CloudSolutionPartnerType, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetCloudSolutionPartnerType"),
            userId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// This is the awaitable form of GetCloudSolutionPartnerType. The route, body and failure rule
    /// are the same.
    /// </summary>
    public async Task<CloudSolutionPartnerType> GetCloudSolutionPartnerTypeAsync(int userId)
    {
      var response = await SendPostRequestAsync<CloudSolutionPartnerType, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetCloudSolutionPartnerType"),
           userId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Reads the response as a MosSubscription array. Whatever array the server sends, including an
    /// empty one, is returned as is.
    /// </summary>
    public MosSubscription[] GetExistingAzureSubscriptions(int itemId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetExistingAzureSubscriptions"),
            itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<MosSubscription[]> GetExistingAzureSubscriptionsAsync(int itemId)
    {
      var response = await SendPostRequestAsync<MosSubscription[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetExistingAzureSubscriptions"),
           itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The body is an anonymous object whose property names come from the parameter names (itemId,
    /// azureOfferId, userId, subscriptionId). Renaming a parameter therefore renames the field sent
    /// in the request. The ResultObject from the server is returned without being inspected here.
    /// </summary>
    public ResultObject AddOrAttachAzureSubscription(int itemId, string azureOfferId, int userId, string subscriptionId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AddOrAttachAzureSubscription"),
            new { itemId, azureOfferId, userId, subscriptionId }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Sends the same four-field anonymous object as the blocking version, so both forms stay in
    /// step when a parameter changes.
    /// </summary>
    public async Task<ResultObject> AddOrAttachAzureSubscriptionAsync(int itemId, string azureOfferId, int userId, string subscriptionId)
    {
      var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/AddOrAttachAzureSubscription"),
           new { itemId, azureOfferId, userId, subscriptionId });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Sends itemId and userId as two named fields and passes the server's ResultObject straight
    /// through. Only a transport-level failure, signalled by IsSuccess being false, is turned into
    /// an exception.
    /// </summary>
    public ResultObject OrderNewAzurePlan(int itemId, int userId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/OrderNewAzurePlan"),
            new { itemId, userId }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<ResultObject> OrderNewAzurePlanAsync(int itemId, int userId)
    {
      var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/OrderNewAzurePlan"),
           new { itemId, userId });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Reads the response as a single PartnerSubscription for the item, with itemId sent bare.
    /// </summary>
    public PartnerSubscription GetCustomerAzureSubscription(int itemId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<PartnerSubscription, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetCustomerAzureSubscription"),
            itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<PartnerSubscription> GetCustomerAzureSubscriptionAsync(int itemId)
    {
      var response = await SendPostRequestAsync<PartnerSubscription, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetCustomerAzureSubscription"),
           itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Unlike GetCustomerAzureSubscription, this sends a named pair of itemId and
    /// azurePlanSubscriptionId. The result is read as an array of PartnerSubscription.
    /// </summary>
    public PartnerSubscription[] GetCustomerAzurePlanSubscriptionsById(int itemId, string azurePlanSubscriptionId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<PartnerSubscription[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetCustomerAzurePlanSubscriptionsById"),
            new { itemId, azurePlanSubscriptionId }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<PartnerSubscription[]> GetCustomerAzurePlanSubscriptionsByIdAsync(int itemId, string azurePlanSubscriptionId)
    {
      var response = await SendPostRequestAsync<PartnerSubscription[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetCustomerAzurePlanSubscriptionsById"),
           new { itemId, azurePlanSubscriptionId });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Uses the non-generic SendPostRequestAsync overload, since no data comes back. Success is the
    /// only thing checked, and the method either finishes or throws.
    /// </summary>
    public void UpdateAzureSubscriptionFriendlyName(int itemId, string newFriendlyName)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/UpdateAzureSubscriptionFriendlyName"),
            new { itemId, newFriendlyName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// This is the awaitable form of UpdateAzureSubscriptionFriendlyName. It returns a plain Task
    /// that faults with the exception from GetException on failure.
    /// </summary>
    public async Task UpdateAzureSubscriptionFriendlyNameAsync(int itemId, string newFriendlyName)
    {
      var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/UpdateAzureSubscriptionFriendlyName"),
           new { itemId, newFriendlyName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Posts a different route from UpdateAzureSubscriptionFriendlyName. The field here is named
    /// friendlyName rather than newFriendlyName, and an int comes back instead of nothing.
    /// </summary>
    public int RunChangeAzureSubscriptionFriendlyNameTask(int itemId, string friendlyName)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<int, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RunChangeAzureSubscriptionFriendlyNameTask"),
            new { itemId, friendlyName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Keeps the field name friendlyName from the blocking version, so both send the same body
    /// shape.
    /// </summary>
    public async Task<int> RunChangeAzureSubscriptionFriendlyNameTaskAsync(int itemId, string friendlyName)
    {
      var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/RunChangeAzureSubscriptionFriendlyNameTask"),
           new { itemId, friendlyName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The route string is passed exactly as written, spelling included. The orgItemId name does
    /// not reach the request, because the value is sent bare rather than as a named field.
    /// </summary>
    public AzureSubscriptionModel[] GetAzureSubsciptions(int orgItemId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<AzureSubscriptionModel[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetAzureSubsciptions"),
            orgItemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// This is the awaitable form of GetAzureSubsciptions, with the same route text and bare
    /// orgItemId body.
    /// </summary>
    public async Task<AzureSubscriptionModel[]> GetAzureSubsciptionsAsync(int orgItemId)
    {
      var response = await SendPostRequestAsync<AzureSubscriptionModel[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetAzureSubsciptions"),
           orgItemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Reads the response as an array of AadConditionalAccessPolicy for the item. The policy ids it
    /// holds are the kind of value ExcludeUserFromConditionalAccessPolicy takes.
    /// </summary>
    public AadConditionalAccessPolicy[] GetAllConditionalAccessPolicies(int itemId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<AadConditionalAccessPolicy[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetAllConditionalAccessPolicies"),
            itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<AadConditionalAccessPolicy[]> GetAllConditionalAccessPoliciesAsync(int itemId)
    {
      var response = await SendPostRequestAsync<AadConditionalAccessPolicy[], object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetAllConditionalAccessPolicies"),
           itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Reads the response as one DeviceRegistrationServicePolicy, with itemId sent bare.
    /// </summary>
    public DeviceRegistrationServicePolicy GetADDDeviceRegistrationServicePolicy(int itemId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<DeviceRegistrationServicePolicy, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetADDDeviceRegistrationServicePolicy"),
            itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<DeviceRegistrationServicePolicy> GetADDDeviceRegistrationServicePolicyAsync(int itemId)
    {
      var response = await SendPostRequestAsync<DeviceRegistrationServicePolicy, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetADDDeviceRegistrationServicePolicy"),
           itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Sends itemId and userPrincipalName as named fields and returns the string the server sends
    /// back.
    /// </summary>
    public string GetO365UserAzureObjectId(int itemId, string userPrincipalName)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<string, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetO365UserAzureObjectId"),
            new { itemId, userPrincipalName }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// This is the awaitable form of GetO365UserAzureObjectId, with the same two-field body.
    /// </summary>
    public async Task<string> GetO365UserAzureObjectIdAsync(int itemId, string userPrincipalName)
    {
      var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/GetO365UserAzureObjectId"),
           new { itemId, userPrincipalName });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Sends three named fields: itemId, policyId and userObjectId. This is a void call, so the
    /// caller learns of success only because no exception is thrown.
    /// </summary>
    public void ExcludeUserFromConditionalAccessPolicy(int itemId, string policyId, string userObjectId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/ExcludeUserFromConditionalAccessPolicy"),
            new { itemId, policyId, userObjectId }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    public async Task ExcludeUserFromConditionalAccessPolicyAsync(int itemId, string policyId, string userObjectId)
    {
      var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/ExcludeUserFromConditionalAccessPolicy"),
           new { itemId, policyId, userObjectId });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// The quota is forwarded as given, with no range or sign check on this side. Zero or a
    /// negative value reaches the server unchanged.
    /// </summary>
    public void SetDeviceRegistrationQuota(int itemId, int quota)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/SetDeviceRegistrationQuota"),
            new { itemId, quota }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// This is the awaitable form of SetDeviceRegistrationQuota. It posts the same itemId and quota
    /// fields.
    /// </summary>
    public async Task SetDeviceRegistrationQuotaAsync(int itemId, int quota)
    {
      var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/SetDeviceRegistrationQuota"),
           new { itemId, quota });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// Reads the response as a bool for the given item and appId. A failed request throws rather
    /// than being reported as false.
    /// </summary>
    public bool IsServicePrincipalConsented(int itemId, string appId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/IsServicePrincipalConsented"),
            new { itemId, appId }));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<bool> IsServicePrincipalConsentedAsync(int itemId, string appId)
    {
      var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/IsServicePrincipalConsented"),
           new { itemId, appId });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// A void call with itemId sent bare. Success is signalled only by the absence of an exception.
    /// </summary>
    public void ProvisionWcdBulkEnrollmentConsent(int itemId)
    {
        var response = AsyncHelpers.RunSync(() =>
            SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/ProvisionWcdBulkEnrollmentConsent"),
            itemId));

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

    /// <summary>
    /// This is the awaitable form of ProvisionWcdBulkEnrollmentConsent, with the same route and
    /// bare itemId body.
    /// </summary>
    public async Task ProvisionWcdBulkEnrollmentConsentAsync(int itemId)
    {
      var response = await SendPostRequestAsync(EnviromentHelper.GetUri(@"esMicrosoftOnlineServices/ProvisionWcdBulkEnrollmentConsent"),
           itemId);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }
    }

#endregion
}
