/*
 * Proxy for the object audit log service, offering three operations, each in a blocking form
 * through AsyncHelpers.RunSync and an Async form that shares its route and payload. The first
 * fetches one detailed entry by id, the second fetches the grid rows for an object as a plain
 * array, and the third fetches those rows a page at a time wrapped in PagedData. Each returns Data
 * only when IsSuccess is true and otherwise throws the exception from GetException.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;

namespace TalleRex.EnterpriseServer.Client
{
    public class esObjectAuditLog : ServiceProxy
    {
        #region Methods

        /// <summary>
        /// The id is a long, unlike the int ids used by the notes proxies, and it is posted as the
        /// bare request body.
        /// </summary>
        public ObjectAuditLogDetailed GetObjectAuditLogDetailed(long id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ObjectAuditLogDetailed, object>(EnviromentHelper.GetUri("esObjectAuditLog/GetObjectAuditLogDetailed"), id));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ObjectAuditLogDetailed> GetObjectAuditLogDetailedAsync(long id)
        {
            var response = await SendPostRequestAsync<ObjectAuditLogDetailed, object>(EnviromentHelper.GetUri("esObjectAuditLog/GetObjectAuditLogDetailed"), id);

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// The object is identified by objectType, the string objectId and the int itemId together.
        /// All three are posted as one object, and the rows come back as an unpaged array.
        /// </summary>
        public ObjectAuditLogGridRow[] GetObjectAuditLogGridRows(ObjectAuditLogObjectType objectType, string objectId, int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ObjectAuditLogGridRow[], object>(EnviromentHelper.GetUri("esObjectAuditLog/GetObjectAuditLogGridRows"), new
            {
                objectType,
                objectId,
                itemId
            }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        public async Task<ObjectAuditLogGridRow[]> GetObjectAuditLogGridRowsAsync(ObjectAuditLogObjectType objectType, string objectId, int itemId)
        {
            var response = await SendPostRequestAsync<ObjectAuditLogGridRow[], object>(EnviromentHelper.GetUri("esObjectAuditLog/GetObjectAuditLogGridRows"), new
            {
                objectType,
                objectId,
                itemId
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// Paging here uses page and pageSize rather than the startRow and maximumRows pair used by
        /// the notes calls, so callers switching between the two must convert. Both values are
        /// forwarded with no range check.
        /// </summary>
        public PagedData<ObjectAuditLogGridRow> GetObjectAuditLogGridRowsPaged(ObjectAuditLogObjectType objectType, string objectId, int itemId, int page, int pageSize)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<ObjectAuditLogGridRow>, object>(EnviromentHelper.GetUri("esObjectAuditLog/GetObjectAuditLogGridRowsPaged"), new
            {
                objectType,
                objectId,
                itemId,
                page,
                pageSize
            }));

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        /// <summary>
        /// This is the async twin of GetObjectAuditLogGridRowsPaged, with the same route and the
        /// same five payload fields, so any change must be made in both.
        /// </summary>
        public async Task<PagedData<ObjectAuditLogGridRow>> GetObjectAuditLogGridRowsPagedAsync(ObjectAuditLogObjectType objectType, string objectId, int itemId, int page, int pageSize)
        {
            var response = await SendPostRequestAsync<PagedData<ObjectAuditLogGridRow>, object>(EnviromentHelper.GetUri("esObjectAuditLog/GetObjectAuditLogGridRowsPaged"), new
            {
                objectType,
                objectId,
                itemId,
                page,
                pageSize
            });

            if (!response.IsSuccess)
                throw response.GetException();

            return response.Data;
        }

        #endregion
    }
}
