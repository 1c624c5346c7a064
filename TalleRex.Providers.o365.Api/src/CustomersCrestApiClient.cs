/*
 * Customer creation and lookups on the CREST API, built from CrestApiClient's verbs. Each call
 * chooses whether to act as the reseller or to impersonate the customer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.RequestEntities;

namespace TalleRex.Providers.o365.Api
{
    public class CustomersCrestApiClient: CrestApiClient
    {

        #region Constructors

        public CustomersCrestApiClient(
               Uri baseUri,
               string authString,
               string clientId,
               string clientSecret,
               string resourceUrl,
               string accountId) : base(baseUri, authString, clientId, clientSecret, resourceUrl, accountId)
        {
        }
        #endregion

        #region Public members

        public CreateCrestCustomer Create(CreateCrestCustomer entity, string resellerAccountId)
        {
            // Creation posts under the given reseller account and uses the SA token.
            return Post(
                $"{resellerAccountId}/customers/create-reseller-customer",
                entity);
        }

        /// <summary>
        /// Get customer by id
        /// </summary>
        public CrestCustomer GetById(Guid id)
        {
            return
                Get<CrestCustomer>(
                    $"customers/{id}",
                    GetImpersonateGuid(id));
        }

        /// <summary>
        /// Get customer by AAD tenantId
        /// </summary>
        public CrestCustomer GetByAzureIdentity(Guid tenantId)
        {
            // Resolves a customer from its AAD tenant id, passing this client's own account id,
            // and uses the SA token.
            return Get<CrestCustomer>($"customers/get-by-identity?provider=AAD&type=external_group&tid={tenantId}&etid={_accountId}");
        }

        public CrestProfile GetProfileByCustomerId(Guid id)
        {
            var customerEntity = Get<CrestCustomer>($"customers/{id}", GetImpersonateGuid(id));
            // Follows the customer's profiles link with the customer's own Id as the impersonation
            // id, then takes First from the returned collection.
            return Get<CrestProfileCollection>(customerEntity.Links.Profiles.Href, customerEntity.Id).First();
        }

        public CrestProfile GetProfileByAzureId(Guid tenantId)
        {
            var customerEntity = GetByAzureIdentity(tenantId);
            // Costs three requests in all: the identity lookup, the customer fetch and the
            // profiles fetch.
            return GetProfileByCustomerId(customerEntity.Id.GetValueOrDefault());
        }
        #endregion


    }
}
