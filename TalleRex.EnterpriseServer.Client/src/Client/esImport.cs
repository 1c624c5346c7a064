/*
 * Client proxy for the server's import operations. Each operation posts its arguments to a
 * relative path resolved by EnviromentHelper.GetUri and comes in two forms: a blocking one that
 * runs the request through AsyncHelpers.RunSync, and an awaitable one that sends the same request.
 * Both forms check response.IsSuccess, throw the exception the response supplies on failure, and
 * otherwise return response.Data.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Client;

public class esImport : ServiceProxy
{
    /// <summary>
    /// Blocks the calling thread until the POST completes. The bare packageId is sent as the
    /// request body rather than wrapped in an object, unlike the other operations.
    /// </summary>
    public ServiceProviderItemType[] GetImportableItemTypes(
        int packageId)
    {
        var response = AsyncHelpers.RunSync(() =>
        {
            return SendPostRequestAsync<ServiceProviderItemType[], object>(EnviromentHelper.GetUri("esImport/GetImportableItemTypes"),
                packageId,
                true);
        });

        // On failure the caller gets the exception built from the response instead of a default
        // Data value.
        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// Awaitable form of GetImportableItemTypes, sending the identical request without blocking.
    /// </summary>
    public async Task<ServiceProviderItemType[]> GetImportableItemTypesAsync(
        int packageId)
    {
        var response = await SendPostRequestAsync<ServiceProviderItemType[], object>(EnviromentHelper.GetUri("esImport/GetImportableItemTypes"),
            packageId,
            true);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public string[] GetImportableItems(
        int packageId, int itemTypeId)
    {
        var response = AsyncHelpers.RunSync(() =>
        {
            // The anonymous object's property names become the field names in the body, so
            // renaming these parameters changes what the server receives.
            return SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esImport/GetImportableItems"),
                new
                {
                    packageId,
                    itemTypeId
                },
                true);
        });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<string[]> GetImportableItemsAsync(
        int packageId, int itemTypeId)
    {
        var response = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esImport/GetImportableItems"),
            new
            {
                packageId,
                itemTypeId
            },
            true);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    /// <summary>
    /// The async parameter is only a value forwarded in the body and does not decide whether this
    /// method blocks.
    /// </summary>
    public int ImportItems(
        bool async, string taskId, int packageId, string[] items)
    {
        var response = AsyncHelpers.RunSync(() =>
        {
            return SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esImport/ImportItems"),
                new
                {
                    async,
                    taskId,
                    packageId,
                    items
                },
                true);
        });

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }

    public async Task<int> ImportItemsAsync(
        bool async, string taskId, int packageId, string[] items)
    {
        // Sends the same four-field body as ImportItems and returns the int the server reports.
        var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esImport/ImportItems"),
            new
            {
                async,
                taskId,
                packageId,
                items
            },
            true);

        if (!response.IsSuccess)
        {
            throw response.GetException();
        }

        return response.Data;
    }
}
