/*
 * Exposes Exchange Online mailbox-rule, transport-rule and global transport-rule template
 * operations as thin client calls to a remote service. Most operations come in a blocking form and
 * a Task-based form. Each method builds a route under "esExchangeOnline/" with
 * EnviromentHelper.GetUri, posts its arguments through the inherited SendPostRequestAsync, and
 * checks IsSuccess on the returned response. A failed response is turned into an exception via
 * GetException; otherwise typed methods return response.Data and untyped ones return nothing. The
 * blocking forms run the same request through AsyncHelpers.RunSync, so each pair must keep the
 * same route and body shape.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esExchangeOnline : ServiceProxy
    {
        /// <summary>
        /// Blocking form: RunSync yields the response itself rather than a Task, so IsSuccess can
        /// be read straight after the call; itemId may be null and is posted as is alongside ruleId
        /// and the global-rule flag.
        /// </summary>
        public void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            // The non-generic SendPostRequestAsync overload is used because the method returns no
            // data, only success or failure. The anonymous object's property names come from the
            // parameter names, so renaming ruleId, itemId or isExchangeGlobalRule also renames the
            // properties that are posted.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/ExchangeOnlineMailboxRuleApplyToAll"),
                    new { ruleId, itemId, isExchangeGlobalRule }));
            // On failure the exception built from the response is thrown, so the caller gets an
            // exception instead of a silent return; no retry is made.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Same request as the blocking ExchangeOnlineMailboxRuleApplyToAll, awaited instead of run
        /// synchronously; any change to the route or body here has to be mirrored there.
        /// </summary>
        public async Task ExchangeOnlineMailboxRuleApplyToAllAsync(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/ExchangeOnlineMailboxRuleApplyToAll"),
                new { ruleId, itemId, isExchangeGlobalRule });

            // Checked after the await, so a failed response surfaces as an exception on the
            // returned Task.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Counterpart of the apply-to-all call with the same three arguments and body shape,
        /// posted to the RemoveFromAll route; a null itemId is sent unchanged.
        /// </summary>
        public void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/ExchangeOnlineMailboxRuleRemoveFromAll"),
                    new { ruleId, itemId, isExchangeGlobalRule }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaited twin of ExchangeOnlineMailboxRuleRemoveFromAll; a failed response faults the
        /// Task with the exception from GetException.
        /// </summary>
        public async Task ExchangeOnlineMailboxRuleRemoveFromAllAsync(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/ExchangeOnlineMailboxRuleRemoveFromAll"),
                new { ruleId, itemId, isExchangeGlobalRule });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Uses the generic overload with bool as the result type and object as the body type, so
        /// response.Data is read as a bool. Mailbox rules are addressed by accountId plus identity,
        /// whereas the transport-rule methods below take itemId.
        /// </summary>
        public bool EnableMailboxRule(int accountId, string identity)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/EnableMailboxRule"),
                    new { accountId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Reached only when IsSuccess is true, so a false result means the request succeeded
            // and the service answered false; a failed request throws instead.
            return response.Data;
        }

        /// <summary>
        /// Awaited form of EnableMailboxRule with the same route and body; the bool comes from
        /// response.Data after the success check.
        /// </summary>
        public async Task<bool> EnableMailboxRuleAsync(int accountId, string identity)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/EnableMailboxRule"),
                new { accountId, identity });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Mirrors EnableMailboxRule on the DisableMailboxRule route; a false result is again
        /// distinct from a failed request, which throws.
        /// </summary>
        public bool DisableMailboxRule(int accountId, string identity)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/DisableMailboxRule"),
                    new { accountId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> DisableMailboxRuleAsync(int accountId, string identity)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/DisableMailboxRule"),
                new { accountId, identity });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// getOnlyBasicInfo defaults to true here but to false in GetTransportRule, so a list call
        /// and a single-rule call made without the flag ask for different detail. C# compiles
        /// default values into each call site, so changing a default only reaches callers once they
        /// are recompiled.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule[] GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule[], object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetTransportRules"),
                    new { itemId, getOnlyBasicInfo }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaited form of GetTransportRules; the array returned is whatever response.Data holds
        /// after the success check, with no null or empty check here.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule[]> GetTransportRulesAsync(int itemId, bool getOnlyBasicInfo = true)
        {
            var response = await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule[], object>(
                EnviromentHelper.GetUri("esExchangeOnline/GetTransportRules"),
                new { itemId, getOnlyBasicInfo });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches one rule by its identity within itemId; left at its default of false,
        /// getOnlyBasicInfo asks for more than the basic view.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetTransportRule"),
                    new { itemId, identity, getOnlyBasicInfo }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule> GetTransportRuleAsync(int itemId, string identity, bool getOnlyBasicInfo = false)
        {
            var response = await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule, object>(
                EnviromentHelper.GetUri("esExchangeOnline/GetTransportRule"),
                new { itemId, identity, getOnlyBasicInfo });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the whole rule object under the property name rule together with itemId; the
        /// returned string is passed back from response.Data unchanged.
        /// </summary>
        public string CreateTransportRule(int itemId, Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule rule)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<string, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/CreateTransportRule"),
                    new { itemId, rule }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<string> CreateTransportRuleAsync(int itemId, Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule rule)
        {
            var response = await SendPostRequestAsync<string, object>(
                EnviromentHelper.GetUri("esExchangeOnline/CreateTransportRule"),
                new { itemId, rule });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same body shape as CreateTransportRule but on the UpdateTransportRule route, and the
        /// reply is read as a bool instead of a string.
        /// </summary>
        public bool UpdateTransportRule(int itemId, Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule rule)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/UpdateTransportRule"),
                    new { itemId, rule }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaited counterpart of UpdateTransportRule with the same route and body.
        /// </summary>
        public async Task<bool> UpdateTransportRuleAsync(int itemId, Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRule rule)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/UpdateTransportRule"),
                new { itemId, rule });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Remove, enable, disable and move all address a rule by itemId and identity and read a
        /// bool from response.Data; among the first three only the route differs.
        /// </summary>
        public bool RemoveTransportRule(int itemId, string identity)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/RemoveTransportRule"),
                    new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> RemoveTransportRuleAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/RemoveTransportRule"),
                new { itemId, identity });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the same itemId and identity body as RemoveTransportRule, on the
        /// EnableTransportRule route.
        /// </summary>
        public bool EnableTransportRule(int itemId, string identity)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/EnableTransportRule"),
                    new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> EnableTransportRuleAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/EnableTransportRule"),
                new { itemId, identity });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Counterpart of EnableTransportRule on the DisableTransportRule route.
        /// </summary>
        public bool DisableTransportRule(int itemId, string identity)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/DisableTransportRule"),
                    new { itemId, identity }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> DisableTransportRuleAsync(int itemId, string identity)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/DisableTransportRule"),
                new { itemId, identity });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// moveDown is posted as a plain flag next to the rule's identity; the method itself makes
        /// no check on the rule's current position before sending.
        /// </summary>
        public bool MoveTransportRule(int itemId, string identity, bool moveDown)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/MoveTransportRule"),
                    new { itemId, identity, moveDown }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaited form of MoveTransportRule with the same three-property body.
        /// </summary>
        public async Task<bool> MoveTransportRuleAsync(int itemId, string identity, bool moveDown)
        {
            var response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esExchangeOnline/MoveTransportRule"),
                new { itemId, identity, moveDown });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Takes no arguments yet still posts an empty anonymous object, keeping the call on the
        /// same generic POST path as the other methods.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate[] GetGlobalTransportRuleTemplates()
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate[], object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetGlobalTransportRuleTemplates"),
                    new { }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate[]> GetGlobalTransportRuleTemplatesAsync()
        {
            var response = await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate[], object>(
                EnviromentHelper.GetUri("esExchangeOnline/GetGlobalTransportRuleTemplates"),
                new { });

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Unlike most methods here, itemId is passed as the body itself instead of as an itemId
        /// property of an anonymous object. Any change to this shape must be made in the async form
        /// below as well.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplateForImport[] GetGlobalTransportRuleTemplatesForImport(int itemId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplateForImport[], object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetGlobalTransportRuleTemplatesForImport"),
                    itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaited twin of GetGlobalTransportRuleTemplatesForImport, passing itemId in the same
        /// unwrapped form.
        /// </summary>
        public async Task<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplateForImport[]> GetGlobalTransportRuleTemplatesForImportAsync(int itemId)
        {
            var response = await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplateForImport[], object>(
                EnviromentHelper.GetUri("esExchangeOnline/GetGlobalTransportRuleTemplatesForImport"),
                itemId);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// As with the import listing, the template id is passed directly as the body instead of
        /// inside an anonymous object.
        /// </summary>
        public Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate GetGlobalTransportRuleTemplate(int id)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/GetGlobalTransportRuleTemplate"),
                    id));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate> GetGlobalTransportRuleTemplateAsync(int id)
        {
            var response = await SendPostRequestAsync<Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate, object>(
                EnviromentHelper.GetUri("esExchangeOnline/GetGlobalTransportRuleTemplate"),
                id);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The template object itself is the body; the int returned is read from response.Data
        /// after the success check.
        /// </summary>
        public int AddGlobalTransportRuleTemplate(Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate template)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri("esExchangeOnline/AddGlobalTransportRuleTemplate"),
                    template));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> AddGlobalTransportRuleTemplateAsync(Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate template)
        {
            var response = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esExchangeOnline/AddGlobalTransportRuleTemplate"),
                template);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the template as the body through the non-generic overload, so the only sign of
        /// success is that no exception is thrown.
        /// </summary>
        public void UpdateGlobalTransportRuleTemplate(Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate template)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/UpdateGlobalTransportRuleTemplate"),
                    template));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaited form of UpdateGlobalTransportRuleTemplate; a failed response faults the returned
        /// Task.
        /// </summary>
        public async Task UpdateGlobalTransportRuleTemplateAsync(Providers.Base.ExchangeOnlineServices.GlobalExchangeOnlineTransportRuleTemplate template)
        {
            var response = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esExchangeOnline/UpdateGlobalTransportRuleTemplate"),
                template);

            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Passes the id directly as the body, as GetGlobalTransportRuleTemplate does, and returns
        /// nothing, so a failure shows up only as the exception thrown after the call.
        /// </summary>
        public void DeleteGlobalTransportRuleTemplate(int id)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.GetUri("esExchangeOnline/DeleteGlobalTransportRuleTemplate"),
                    id));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
    }
}
