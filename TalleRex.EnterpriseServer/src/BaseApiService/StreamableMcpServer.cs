using Microsoft.Extensions.DependencyInjection;
using ModelContextProtocol;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.BaseApiService
{
    /// <summary>
    /// Cross-cuts <see cref="GuardedActionAttribute"/> onto the streamable MCP server: a tool that
    /// carries one is authorized by the guarded action service before it runs, refused or reported
    /// as already done where the service decides so, and completed with its outcome and caller.
    /// </summary>
    public static class GuardedActionMcpFilter
    {
        /// <summary>
        /// Production entry point, resolving tools from the registered tool methods.
        /// </summary>
        public static McpRequestHandler<CallToolRequestParams, CallToolResult> CallToolFilter(McpRequestHandler<CallToolRequestParams, CallToolResult> next)
        {
            return CreateFilter(name => McpSecretMasking.ToolMethods.TryGetValue(name, out MethodInfo method) ? method : null)(next);
        }

        public static McpRequestFilter<CallToolRequestParams, CallToolResult> CreateFilter(Func<string, MethodInfo> resolveTool)
        {
            return next => async (request, cancellationToken) =>
            {
                // A missing tool name or a name the resolver does not know yields no guard, so the
                // call passes to the next handler unguarded and the access filter decides alone.
                string toolName = request?.Params?.Name; MethodInfo method = toolName == null ? null : resolveTool(toolName);
                GuardedActionAttribute guard = method == null ? null : GuardedActionPipeline.GuardOf(method);
                if (guard == null) return await next(request, cancellationToken);
                // Any failure while resolving services or building the request refuses the call,
                // so an unevaluable guard never lets the tool run.
                GuardedActionRequest guarded; IGuardedActionService service; IGuardedActionContext actionContext;
                try
                {
                    service = request.Services.GetRequiredService<IGuardedActionService>();
                    actionContext = request.Services.GetRequiredService<IGuardedActionContext>();
                    var identity = request.Services.GetRequiredService<IGuardedActionIdentity>();
                    // Arguments are bound the same way the access filter binds them, so the guard
                    // sees the values the permission check saw.
                    guarded = GuardedActionPipeline.BuildRequest(method, guard, p => ArgumentValue(p, request.Params.Arguments), identity.GetCaller(), out var reason);
                    if (guarded == null) return Denied(toolName, reason);
                }
                catch (Exception) { return Denied(toolName, "The guard of this action could not be evaluated."); }
                GuardedActionDecision decision = service.Authorize(guarded);
                // An action the service reports as already done is answered with a non-error
                // result and the tool itself is never invoked.
                if (decision.AlreadyDone)
                    return Text(JsonSerializer.Serialize(GuardedActionPipeline.AlreadyDone(guarded, decision), McpSecretMasking.SerializerOptions), false);
                if (!decision.Allowed) return Denied(toolName, decision.Message);
                CallToolResult result;
                // A thrown tool is completed as failed with its message as result, then rethrown
                // unchanged so the SDK still reports the original exception.
                try { result = await next(request, cancellationToken); }
                catch (Exception exception)
                {
                    service.Complete(guarded, decision, new GuardedActionOutcome
                    {
                        Succeeded = false, Error = exception, Result = exception.Message, BeforeState = actionContext.BeforeStateJson
                    });
                    throw;
                }
                // Success follows the result's error flag, where null counts as success; a summary
                // the tool left in the action context takes precedence over its text content.
                service.Complete(guarded, decision, new GuardedActionOutcome
                {
                    Succeeded = result.IsError != true, Result = actionContext.ResultSummary ?? ResultText(result), BeforeState = actionContext.BeforeStateJson
                });
                // Stamping happens only after the outcome is recorded, so a completed action is
                // always recorded before the caller sees it.
                GuardedActionPipeline.StampMcpResult(result, guarded, decision);
                return result;
            };
        }

        private static object ArgumentValue(ParameterInfo parameter, IDictionary<string, JsonElement> arguments)
            => McpAccessEnforcement.ArgumentValue(parameter, arguments);

        /// <summary>
        /// Only text blocks contribute, joined by single spaces; null or non-text content gives an
        /// empty string.
        /// </summary>
        private static string ResultText(CallToolResult result)
            => string.Join(" ", (result.Content ?? new List<ContentBlock>()).OfType<TextContentBlock>().Select(t => t.Text)).Trim();

        private static CallToolResult Denied(string toolName, string reason)
            => Text("The action '" + toolName + "' was refused: " + reason, true);

        private static CallToolResult Text(string text, bool isError) => new CallToolResult
        {
            IsError = isError, Content = new List<ContentBlock> { new TextContentBlock { Text = text } }
        };
    }

    /// <summary>
    /// Cross-cuts the node's REST grants onto the streamable MCP server: a tool runs only when the
    /// <see cref="SecurityContext"/> for the API key satisfies the same <see cref="AccessAttribute"/>
    /// predicates the tool's REST action would, and a tool that declares none falls back to the
    /// administrator gate every ungranted REST action falls back to.
    /// </summary>
    public static class McpAccessEnforcement
    {
        /// <summary>
        /// Production entry point: the enforcement filter every streamable MCP endpoint chains in,
        /// resolving tools the same way <see cref="GuardedActionMcpFilter.CallToolFilter"/> does.
        /// </summary>
        public static McpRequestHandler<CallToolRequestParams, CallToolResult> CallToolFilter(McpRequestHandler<CallToolRequestParams, CallToolResult> next)
        {
            return CreateFilter(name => McpSecretMasking.ToolMethods.TryGetValue(name, out MethodInfo method) ? method : null)(next);
        }

        /// <summary>
        /// Tools that declare no <see cref="AccessAttribute"/> yet may run without the implicit
        /// administrator gate.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> UnprotectedTools = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Builds the filter around an explicit tool resolver, applied in the MCP SDK's
        /// (next) => (request, cancellation) => result shape.
        /// </summary>
        public static McpRequestFilter<CallToolRequestParams, CallToolResult> CreateFilter(Func<string, MethodInfo> resolveTool)
        {
            return next => async (request, cancellationToken) =>
            {
                string toolName = request?.Params?.Name;
                MethodInfo method = toolName == null ? null : resolveTool(toolName);
                // GetService rather than GetRequiredService: a missing security context leaves the
                // call denied instead of throwing.
                SecurityContext securityContext = request?.Services?.GetService<SecurityContext>();
                bool allowed = false;
                // The database factory is deferred so it is resolved only when an attribute
                // predicate asks for it.
                try { allowed = method != null && securityContext != null && IsAllowed(toolName, method, request.Params.Arguments, securityContext, new Defer<IDbContextFactory>(() => request.Services.GetService<IDbContextFactory>())); }
                catch (Exception) { }
                return allowed ? await next(request, cancellationToken) : Denied(toolName);
            };
        }

        /// <summary>
        /// Runs exactly the attribute predicates the MVC ACL pipeline runs for the same tool: a tool
        /// carrying no <see cref="AccessAttribute"/> requires the administrator role (the same
        /// fallback every ungranted REST action ships with); otherwise the REST grant decides, and a
        /// carried <see cref="IParameterAccessAttribute"/> is checked against the matching argument
        /// just as its body parameter is in a REST action.
        /// </summary>
        public static bool IsAllowed(string toolName, MethodInfo method, IDictionary<string, JsonElement> arguments,
            SecurityContext securityContext, Defer<IDbContextFactory> dbContextFactory)
        {
            ArgumentNullException.ThrowIfNull(method); ArgumentNullException.ThrowIfNull(securityContext);
            // API-key callers reach only tools marked AiExposed, checked before any grant so a
            // REST grant cannot widen what they may call.
            if (securityContext.User.Identity?.AuthenticationType == "AiApiKeyAuthentication"
                && method.GetCustomAttribute<AiExposedAttribute>(inherit: true) == null)
                return false;
            List<AccessAttribute> accessAttributes = method.GetCustomAttributes<AccessAttribute>().ToList();
            // With no declared grant, only a name listed in UnprotectedTools or the administrator
            // role lets the tool run; names compare ordinally, so case must match exactly.
            if (accessAttributes.Count == 0)
                return UnprotectedTools.ContainsKey(toolName) || securityContext.HasAdminSystemRole(securityContext.User);
            // Method grants are alternatives: any one attribute passing is enough.
            if (!accessAttributes.Any(a => { AccessDenial denial = default; return a.CheckAccess(securityContext, null, method, dbContextFactory, out denial); })) return false;
            string reason = null;
            // Parameter checks run only after a method grant passed, and every attribute on every
            // parameter must pass; one failure denies the whole call.
            foreach (ParameterInfo parameter in method.GetParameters())
            {
                List<IParameterAccessAttribute> parameterAttributes = parameter.GetCustomAttributes().OfType<IParameterAccessAttribute>().ToList();
                if (parameterAttributes.Count == 0) continue;
                object value = ArgumentValue(parameter, arguments);
                foreach (IParameterAccessAttribute attribute in parameterAttributes)
                    if (!attribute.CheckAccess(value, securityContext, out reason)) return false;
            }
            return true;
        }

        /// <summary>
        /// Binds a call's arguments to a <see cref="ParameterInfo"/> the way the MVC runtime binds a
        /// REST call's: a value the caller supplied is taken verbatim; an absent one falls back to the
        /// declared default, then to null for a reference or nullable type and to the type's default
        /// for any other value type.
        /// </summary>
        internal static object ArgumentValue(ParameterInfo parameter, IDictionary<string, JsonElement> arguments)
        {
            // A JSON null or undefined argument is treated as absent, falling back to the default
            // rather than binding null.
            if (arguments != null && arguments.TryGetValue(parameter.Name, out JsonElement argument) && argument.ValueKind != JsonValueKind.Null && argument.ValueKind != JsonValueKind.Undefined)
                return JsonSerializer.Deserialize(argument, parameter.ParameterType, McpJsonUtilities.DefaultOptions);
            // DBNull as DefaultValue marks an optional parameter without a usable default, so it
            // is skipped here.
            if (parameter.HasDefaultValue && parameter.DefaultValue != DBNull.Value) return parameter.DefaultValue;
            Type type = parameter.ParameterType;
            // For an int parameter with no argument and no default this returns 0; for int? it
            // returns null.
            if (!type.IsValueType || Nullable.GetUnderlyingType(type) != null) return null;
            return Activator.CreateInstance(type);
        }

        private static CallToolResult Denied(string toolName)
            => new CallToolResult { IsError = true, Content = new List<ContentBlock> { new TextContentBlock { Text = "You don't have access to the tool '" + toolName + "'." } } };
    }
}
