/*
 * Abstract base for typed fetchers built on CrestApiClient. It keeps the tenant id for subclasses
 * and requires each subclass to supply a collection read and a read by Guid.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;

namespace TalleRex.Providers.o365.Api.Fetchers
{
    public abstract class CrestFetcher<T> : CrestApiClient, ICrestFetcher<T> where T : CrestBaseObject
    {
        /// <summary>
        /// Set once in the constructor; subclasses use it to build customer lookup queries.
        /// </summary>
        protected readonly string TenantId;

        public abstract Task<CrestCollection<T>> ExecuteAsync();
        public abstract Task<T> GetById(Guid id);

        protected CrestFetcher(Uri baseUri, string authString, string clientId, string clientSecret,
            string resourceUrl, string accountId, string tenantId) : base(baseUri, authString, clientId, clientSecret,
            resourceUrl, accountId)
        {
            TenantId = tenantId;
        }

        /// <summary>
        /// The default implementation follows the link with default(T), which is null for these
        /// reference types, and a null third argument; subclasses override it to pass their own
        /// values.
        /// </summary>
        public virtual Task<T> GetByLink(CrestLinks link)
        {
            return ExecuteLink<T>(link, default(T), null);
        }
    }
}
