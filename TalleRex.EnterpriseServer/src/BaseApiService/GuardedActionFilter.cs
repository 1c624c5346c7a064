using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.Providers.Base.Common;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.BaseApiService
{
  /// <summary>
  /// Puts a [GuardedAction] endpoint behind the guarded-action service: builds the request from the
  /// method and its arguments, asks once for the decision, and only then runs the method.
  ///
  /// A turned-away call never reaches the method. The filter answers the same refusal the service
  /// recorded, so the audit log and the caller see one thing happen, not two.
  /// </summary>
  public class GuardedActionFilter : IAsyncActionFilter
  {
    private readonly IGuardedActionService _guardedActionService;
    private readonly IGuardedActionIdentity _identity;
    private readonly IGuardedActionContext _actionContext;

    public GuardedActionFilter(IGuardedActionService guardedActionService, IGuardedActionIdentity identity, IGuardedActionContext actionContext)
    {
      _guardedActionService = guardedActionService;
      _identity = identity;
      _actionContext = actionContext;
    }

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
      // Only marked actions take this path.
      if (context.ActionDescriptor is not ControllerActionDescriptor descriptor ||
          GuardedActionPipeline.GuardOf(descriptor.MethodInfo) is not { } guard)
      {
        await next();
        return;
      }

      string refusal;
      // An argument that is absent from ActionArguments, as with an unbound optional parameter,
      // reads as null, which BuildRequest treats as missing rather than as zero.
      var request = GuardedActionPipeline.BuildRequest(
        descriptor.MethodInfo, guard, p => p.Name != null && context.ActionArguments.TryGetValue(p.Name, out var v) ? v : null, _identity.GetCaller(), out refusal);

      // No organization, or a named parameter that does not exist, is a mis-wired endpoint; it is
      // answered as a refusal that the request could not be interpreted.
      if (request is null)
      {
        context.Result = GuardedActionPipeline.RefusalResult(
          GuardedActionDecision.Refuse(GuardedActionRefusal.UnresolvableIdentity, refusal));
        return;
      }

      // Authorize is asked exactly once per call. Complete further down is reached only when this
      // decision allowed the action, so every recorded outcome pairs with a run of the method.
      var decision = _guardedActionService.Authorize(request);
      if (decision.AlreadyDone)
      {
        // Already in the desired state — success, nothing to do, not a refusal: 200, with the
        // action identity on the wire.
        context.Result = new ObjectResult(GuardedActionPipeline.AlreadyDone(request, decision)) { StatusCode = 200 };
        return;
      }

      if (!decision.Allowed)
      {
        context.Result = GuardedActionPipeline.RefusalResult(decision);
        return;
      }

      // Stamping happens after the action runs, so only fields the action left null are filled in.
      var executed = await next();

      // Stamp the tracking fields and complete the single exit — once, success or failure. The
      // action's own error is left to propagate.
      if (executed.Result is ObjectResult { Value: GuardedActionResult endpointResult })
        GuardedActionPipeline.Stamp(endpointResult, request, decision);

      // An exception that another filter already handled counts as no failure here. Success then
      // rests on the status code of whatever result replaced it.
      var actionFailed = executed.Exception != null && !executed.ExceptionHandled;
      _guardedActionService.Complete(
        request,
        decision,
        new GuardedActionOutcome
        {
          Succeeded = !actionFailed && executed.Result is not IStatusCodeActionResult { StatusCode: >= 400 },
          Result = _actionContext.ResultSummary ?? (actionFailed ? executed.Exception.Message : (executed.Result as ObjectResult)?.Value as GuardedActionResult is { } r ? r.Message : null),
          BeforeState = _actionContext.BeforeStateJson,
          Error = actionFailed ? executed.Exception : null
        });
    }
  }
}
