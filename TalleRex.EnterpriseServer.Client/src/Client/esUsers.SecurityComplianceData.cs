/*
 * Client calls for security compliance data, each posting to an "esUsers/..." endpoint whose URI
 * comes from EnviromentHelper.GetUri. Every method checks IsSuccess on the SendPostRequestAsync
 * result, throws the exception the result supplies on failure and otherwise returns its Data. The
 * synchronous methods send the same requests as their async counterparts through
 * AsyncHelpers.RunSync.
 */
using TalleRex.EnterpriseServer.Base.Users;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client;

public partial class esUsers
{
    public async Task<SecurityComplianceOrgSnapshot[]> GetOrgsBySecurityComplianceAsync(int columnId, string valueEquals, string valueLike, int[] orgItemIds)
    {
        // The anonymous object's property names come from the parameter names, so renaming a
        // parameter changes the field names posted to the endpoint.
        var result = await SendPostRequestAsync<SecurityComplianceOrgSnapshot[], object>(EnviromentHelper.GetUri("esUsers/GetOrgsBySecurityCompliance"), new { columnId, valueEquals, valueLike, orgItemIds });
        if (!result.IsSuccess)
        {
            // Throwing here means Data is returned only from a successful result.
            throw result.GetException();
        }

        return result.Data;
    }
    public SecurityComplianceDataColumnValue GetSecurityComplianceDataColumnValue(int itemId, int columnId)
    {
        // Same endpoint and body as the async overload below, run through RunSync so the caller
        // gets the value rather than a Task.
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceDataColumnValue, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumnValue"), new { itemId, columnId }));

        if (!result.IsSuccess)
        {
            throw result.GetException();
        }

        return result.Data;
    }
    public async Task<SecurityComplianceDataColumnValue> GetSecurityComplianceDataColumnValueAsync(int itemId, int columnId)
    {
        var result = await SendPostRequestAsync<SecurityComplianceDataColumnValue, object>(EnviromentHelper.GetUri("esUsers/GetSecurityComplianceDataColumnValue"), new { itemId, columnId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }

        return result.Data;
    }
    public SecurityComplianceDataColumn[] GetAllSecurityComplianceDataColumns()
    {
        // An empty anonymous object is posted because this call sends no arguments.
        var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<SecurityComplianceDataColumn[], object>(EnviromentHelper.GetUri("esUsers/GetAllSecurityComplianceDataColumns"), new { }));

        if (!result.IsSuccess)
        {
            throw result.GetException();
        }

        return result.Data;
    }
    public async Task<SecurityComplianceDataColumn[]> GetAllSecurityComplianceDataColumnsAsync()
    {
        var result = await SendPostRequestAsync<SecurityComplianceDataColumn[], object>(EnviromentHelper.GetUri("esUsers/GetAllSecurityComplianceDataColumns"), new { });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }

        return result.Data;
    }
}
