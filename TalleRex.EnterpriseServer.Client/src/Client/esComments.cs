/*
 * Calls comment operations on a remote service by POSTing to paths under esComments, with a
 * blocking and an awaitable method for each operation. Each blocking method runs the same request
 * as its async twin through AsyncHelpers.RunSync. Every method checks the response's IsSuccess and
 * throws the exception it supplies before returning Data.
 */
#pragma warning disable CS1591
using System.Data;
using System.Threading.Tasks;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client;

public class esComments : ServiceProxy
{
    public DataSet GetComments(int userId, string itemTypeId, int itemId)
    {
        // The anonymous object's property names come from the parameters, so renaming a parameter
        // changes the field name sent in the request body.
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esComments/GetComments"), new
        {
            userId,
            itemTypeId,
            itemId
        }));
        if (!result.IsSuccess)
        {
            // A failed call never returns a default DataSet; the caller gets this exception
            // instead.
            throw result.GetException();
        }
        return result.Data;
    }

    public async Task<DataSet> GetCommentsAsync(int userId, string itemTypeId, int itemId)
    {
        var result = await SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esComments/GetComments"), new
        {
            userId,
            itemTypeId,
            itemId
        });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    public int AddComment(string itemTypeId, int itemId, string commentText, int severityId)
    {
        // Unlike GetComments, this body carries no userId, and the returned int is whatever the
        // service sends back as Data.
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esComments/AddComment"), new
        {
            itemTypeId,
            itemId,
            commentText,
            severityId
        }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    public async Task<int> AddCommentAsync(string itemTypeId, int itemId, string commentText, int severityId)
    {
        var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esComments/AddComment"), new
        {
            itemTypeId,
            itemId,
            commentText,
            severityId
        });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    public int DeleteComment(int commentId)
    {
        // The id is posted as the bare body value, not wrapped in a named field as the other
        // operations' arguments are.
        var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esComments/DeleteComment"), commentId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    public async Task<int> DeleteCommentAsync(int commentId)
    {
        var result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esComments/DeleteComment"), commentId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }
}
