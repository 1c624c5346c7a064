/*
 * Calls the enterprise server's Exchange Online operations for journaling rules, mailboxes, and
 * inbound and outbound connectors over HTTP POST. Each method builds an endpoint URI from a
 * relative path under esExchangeOnline with EnviromentHelper.GetUri, packs its arguments into a
 * request body and calls SendPostRequestAsync, which it inherits from ServiceProxy. Most
 * operations come as a blocking method, which wraps the call in AsyncHelpers.RunSync, and an Async
 * twin that awaits it. Both forms check IsSuccess and throw the exception from GetException on
 * failure; otherwise they return Data or nothing. This part of the class adds no fields, so on the
 * client side no call depends on an earlier one.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Client;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esExchangeOnline : ServiceProxy
    {

        /// <summary>
        /// Sends all six paging and filtering arguments in one body. startRow, maximumRows and the
        /// filter and sort strings pass through unchanged, so any range or column checks happen on
        /// the server.
        /// </summary>
        public async Task<ExchangeOnlineJournalingRulesPaged> GetJournalingRulesPagedAsync(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // The anonymous object takes its member names from the parameter names, for example
            // itemId becomes a member named itemId. Renaming a parameter therefore renames the
            // field sent to the server.
            var response = await SendPostRequestAsync<ExchangeOnlineJournalingRulesPaged, object>(EnviromentHelper.GetUri("esExchangeOnline/GetJournalingRulesPaged"), new {itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows});
            // A failed response never returns partial data. It is turned into an exception here,
            // so callers see either a result or a throw.
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            // Data is handed back as is, without a null check in this method.
            return response.Data;
        }

        /// <summary>
        /// Blocking form: RunSync holds the calling thread until the POST completes, then applies
        /// the same success check as the Async version.
        /// </summary>
        public ExchangeOnlineJournalingRule[] GetJournalingRules(int itemId)
        {
            // Unlike most calls here, the body is the bare itemId integer rather than an object
            // with a named member. The server endpoint must expect that shape.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineJournalingRule[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetJournalingRules"), itemId));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ExchangeOnlineJournalingRule[]> GetJournalingRulesAsync(int itemId)
        {
            // Same endpoint and bare-integer body as GetJournalingRules, but awaited instead of
            // blocked on.
            var response = await SendPostRequestAsync<ExchangeOnlineJournalingRule[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetJournalingRules"), itemId);
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Picks one rule by identity within the item given by itemId. Both values go in the body,
        /// and identity is sent even if it is null or empty.
        /// </summary>
        public ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity)
        {
            // Uses the same success-or-throw pattern as the list calls; the single rule comes back
            // in Data.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineJournalingRule, object>(EnviromentHelper.GetUri("esExchangeOnline/GetJournalingRule"), new {itemId, identity}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ExchangeOnlineJournalingRule> GetJournalingRuleAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineJournalingRule, object>(EnviromentHelper.GetUri("esExchangeOnline/GetJournalingRule"), new {itemId, identity});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The password travels as an ordinary body field next to mailboxName and generalInfo.
        /// </summary>
        public ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            // A successful request only means the call went through. The method does not look
            // inside the returned ResultObject, so any outcome it carries is left to the caller to
            // check.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esExchangeOnline/CreateExchangeOnlineMailbox"), new {itemId, mailboxName, password, generalInfo}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin of CreateExchangeOnlineMailbox with the same body and the same ResultObject
        /// handling.
        /// </summary>
        public async Task<ResultObject> CreateExchangeOnlineMailboxAsync(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esExchangeOnline/CreateExchangeOnlineMailbox"), new {itemId, mailboxName, password, generalInfo});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Has no return value, because it uses the non-generic SendPostRequestAsync overload,
        /// whose response is checked only for success.
        /// </summary>
        public void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule)
        {
            // The rule object is sent whole under the member name rule, next to itemId.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateJournalingRule"), new {itemId, rule}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form; the returned Task throws the GetException exception when the server reports
        /// failure.
        /// </summary>
        public async Task CreateJournalingRuleAsync(int itemId, ExchangeOnlineJournalingRule rule)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateJournalingRule"), new {itemId, rule});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Same shape as CreateJournalingRule, but sends a contact object to its own endpoint.
        /// </summary>
        public void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateJournalingRuleContact"), new {itemId, contact}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async twin of CreateJournalingRuleContact; the body and failure handling are the same.
        /// </summary>
        public async Task CreateJournalingRuleContactAsync(int itemId, ExchangeOnlineJournalingRuleContact contact)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/CreateJournalingRuleContact"), new {itemId, contact});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The list is narrowed by both itemId and emailRouteId, and both go in the body together.
        /// </summary>
        public ExchangeOnlineInboundConnector[] GetInboundConnectorList(int itemId, int emailRouteId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineInboundConnector[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetInboundConnectorList"), new {itemId, emailRouteId}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin that returns the same connector array from Data.
        /// </summary>
        public async Task<ExchangeOnlineInboundConnector[]> GetInboundConnectorListAsync(int itemId, int emailRouteId)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineInboundConnector[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetInboundConnectorList"), new {itemId, emailRouteId});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Takes an identity instead of an emailRouteId, so a single connector is found by identity
        /// within the item.
        /// </summary>
        public ExchangeOnlineInboundConnector GetInboundConnector(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineInboundConnector, object>(EnviromentHelper.GetUri("esExchangeOnline/GetInboundConnector"), new {itemId, identity}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin of GetInboundConnector; the same body with itemId and identity.
        /// </summary>
        public async Task<ExchangeOnlineInboundConnector> GetInboundConnectorAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineInboundConnector, object>(EnviromentHelper.GetUri("esExchangeOnline/GetInboundConnector"), new {itemId, identity});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the whole connector object together with the route it belongs to. Nothing is
        /// returned, so callers must call GetInboundConnector again to see the stored state.
        /// </summary>
        public void SetInboundConnector(int itemId, int emailRouteId, ExchangeOnlineInboundConnector connector)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetInboundConnector"), new {itemId, emailRouteId, connector}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form of SetInboundConnector, with the same three body members.
        /// </summary>
        public async Task SetInboundConnectorAsync(int itemId, int emailRouteId, ExchangeOnlineInboundConnector connector)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetInboundConnector"), new {itemId, emailRouteId, connector});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The body has the same three members as SetInboundConnector, but it goes to a separate
        /// endpoint. Which operation runs depends only on the URI path.
        /// </summary>
        public void UpdateEnhancedFiltersInboundConnector(int itemId, int emailRouteId, ExchangeOnlineInboundConnector connector)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/UpdateEnhancedFiltersInboundConnector"), new {itemId, emailRouteId, connector}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async twin; the path string must match the server route exactly.
        /// </summary>
        public async Task UpdateEnhancedFiltersInboundConnectorAsync(int itemId, int emailRouteId, ExchangeOnlineInboundConnector connector)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/UpdateEnhancedFiltersInboundConnector"), new {itemId, emailRouteId, connector});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Links a connector to a route.
        /// </summary>
        public void AttachToEmailRoute(int itemId, int emailRouteId, string connectorIdentity)
        {
            // itemId names the organization the route must belong to; the route and connector are
            // addressed by emailRouteId and connectorIdentity.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/AttachToEmailRoute"), new {itemId, emailRouteId, connectorIdentity}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form of AttachToEmailRoute with the same three body members.
        /// </summary>
        public async Task AttachToEmailRouteAsync(int itemId, int emailRouteId, string connectorIdentity)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/AttachToEmailRoute"), new {itemId, emailRouteId, connectorIdentity});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        public void DeattachToEmailRoute(int itemId, int emailRouteId, string connectorIdentity)
        {
            // This mirrors AttachToEmailRoute with the same three fields. The endpoint path keeps
            // the spelling DeattachToEmailRoute, and the server route must match it exactly or the
            // call fails.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/DeattachToEmailRoute"), new {itemId, emailRouteId, connectorIdentity}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async form of DeattachToEmailRoute; it uses the same path spelling as the blocking
        /// version.
        /// </summary>
        public async Task DeattachToEmailRouteAsync(int itemId, int emailRouteId, string connectorIdentity)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/DeattachToEmailRoute"), new {itemId, emailRouteId, connectorIdentity});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Switches a connector on or off by identity alone; unlike RemoveInboundConnector, no
        /// emailRouteId is sent.
        /// </summary>
        public void SetEnabledInboundConnector(int itemId, string identity, bool enabled)
        {
            // The enabled flag is sent as a boolean body member, so the same endpoint serves both
            // enabling and disabling.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetEnabledInboundConnector"), new {itemId, identity, enabled}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        public async Task SetEnabledInboundConnectorAsync(int itemId, string identity, bool enabled)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetEnabledInboundConnector"), new {itemId, identity, enabled});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Removal takes emailRouteId as well as identity, so the server receives the route context
        /// along with the connector name.
        /// </summary>
        public void RemoveInboundConnector(int itemId, int emailRouteId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveInboundConnector"), new {itemId, emailRouteId, identity}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Async twin of RemoveInboundConnector; a failed removal surfaces as the exception from
        /// GetException.
        /// </summary>
        public async Task RemoveInboundConnectorAsync(int itemId, int emailRouteId, string identity)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/RemoveInboundConnector"), new {itemId, emailRouteId, identity});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Outbound connectors are listed per item only. There is no emailRouteId filter, unlike
        /// the inbound list.
        /// </summary>
        public ExchangeOnlineOutboundConnector[] GetOutboundConnectorList(int itemId)
        {
            // Like GetJournalingRules, the body is the bare itemId integer, not a wrapped object.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineOutboundConnector[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetOutboundConnectorList"), itemId));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ExchangeOnlineOutboundConnector[]> GetOutboundConnectorListAsync(int itemId)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineOutboundConnector[], object>(EnviromentHelper.GetUri("esExchangeOnline/GetOutboundConnectorList"), itemId);
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches one outbound connector by identity within the item.
        /// </summary>
        public ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineOutboundConnector, object>(EnviromentHelper.GetUri("esExchangeOnline/GetOutboundConnector"), new {itemId, identity}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<ExchangeOnlineOutboundConnector> GetOutboundConnectorAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineOutboundConnector, object>(EnviromentHelper.GetUri("esExchangeOnline/GetOutboundConnector"), new {itemId, identity});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends only itemId and the connector. Unlike SetInboundConnector, this call carries no
        /// route id.
        /// </summary>
        public void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetOutboundConnector"), new {itemId, connector}));
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }

        public async Task SetOutboundConnectorAsync(int itemId, ExchangeOnlineOutboundConnector connector)
        {
            // Async twin of SetOutboundConnector with the same two body members and the same
            // success-or-throw handling.
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esExchangeOnline/SetOutboundConnector"), new {itemId, connector});
            if (!response.IsSuccess) 
            {
                throw response.GetException();
            }
        }
    }
}
