/*
 * Proxies the server's esAutomationIntegration endpoints for automation clients: fetching one by
 * provider, saving one, switching its active state, and checking or building redirect URIs. Each
 * blocking method wraps the POST in AsyncHelpers.RunSync, and its awaitable twin posts the same
 * body to the same path. Both throw the exception carried by a failed result and otherwise return
 * its Data unchanged, and no state is kept between calls.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client;

public class esAutomationIntegration : ServiceProxy
{
    /// <summary>
    /// The enum is posted as the bare request body rather than wrapped in an anonymous object like
    /// the other calls, so the endpoint receives just that value.
    /// </summary>
    public AutomationClient GetAutomationClient(AutomationConnectorProvider providerType)
    {
        var result = AsyncHelpers.RunSync(() => { return SendPostRequestAsync<AutomationClient, object>(EnviromentHelper.GetUri("esAutomationIntegration/GetAutomationClient"), providerType); });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    public async Task<AutomationClient> GetAutomationClientAsync(AutomationConnectorProvider providerType)
    {
        var result = await SendPostRequestAsync<AutomationClient, object>(EnviromentHelper.GetUri("esAutomationIntegration/GetAutomationClient"), providerType);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    /// <summary>
    /// Sends the whole client object and returns whatever integer the service puts in Data; this
    /// method gives that number no meaning of its own.
    /// </summary>
    public int AddUpdateAutomationClient(AutomationClient automationClient)
    {
        var result = AsyncHelpers.RunSync(() => { return SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAutomationIntegration/AddUpdateAutomationClient"), automationClient); });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    public async Task<int> AddUpdateAutomationClientAsync(AutomationClient automationClient)
    {
        var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esAutomationIntegration/AddUpdateAutomationClient"), automationClient);
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    /// <summary>
    /// Uses the non-generic SendPostRequestAsync, and only its success is checked because nothing
    /// is read from the response; id and isActive travel together in one object.
    /// </summary>
    public void ChangeAutomationClientActiveState(int id, bool isActive)
    {
        var result = AsyncHelpers.RunSync(() => { return SendPostRequestAsync(EnviromentHelper.GetUri("esAutomationIntegration/ChangeAutomationClientActiveState"), new { id, isActive }); });
        if (!result.IsSuccess)
            throw result.GetException();
    }

    public async Task ChangeAutomationClientActiveStateAsync(int id, bool isActive)
    {
        var result = await SendPostRequestAsync(EnviromentHelper.GetUri("esAutomationIntegration/ChangeAutomationClientActiveState"), new { id, isActive });
        if (!result.IsSuccess)
            throw result.GetException();
    }

    /// <summary>
    /// The check runs on the server: a false Data is returned as is, while only a failed request
    /// throws, so a rejected URI and an error reach the caller differently.
    /// </summary>
    public bool ValidateRedirectUri(string clientId, string redirectUri)
    {
        var result = AsyncHelpers.RunSync(() => { return SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esAutomationIntegration/ValidateRedirectUri"), new { clientId, redirectUri }); });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    public async Task<bool> ValidateRedirectUriAsync(string clientId, string redirectUri)
    {
        var result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esAutomationIntegration/ValidateRedirectUri"), new { clientId, redirectUri });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    /// <summary>
    /// Returns the string the service builds from the client id, redirect URI and state, passed
    /// through with no local validation or encoding.
    /// </summary>
    public string CreateRedirectUri(string clientId, string redirectUri, string state)
    {
        var result = AsyncHelpers.RunSync(() => { return SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esAutomationIntegration/CreateRedirectUri"), new { clientId, redirectUri, state }); });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }

    public async Task<string> CreateRedirectUriAsync(string clientId, string redirectUri, string state)
    {
        var result = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esAutomationIntegration/CreateRedirectUri"), new { clientId, redirectUri, state });
        if (!result.IsSuccess)
            throw result.GetException();

        return result.Data;
    }
}
