using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.MvcWebApi;
using TalleRex.Providers.Base.Common;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;

namespace TalleRex.EnterpriseServer.BaseApiService
{
  /// <summary>
  /// What a failed action tells whoever called it — a person, the models, or the open Internet.
  ///
  /// A caller that is neither on an AI channel nor behind hidden details gets the full answer.
  /// Everyone else gets no details: the message only for an expected failure, a failure with a
  /// caller-facing status, or a caller that is not on an AI channel. An unexpected failure is
  /// recorded against a reference, and the body carries the reference.
  /// </summary>
  public sealed class ErrorDisclosurePolicy : IFailureResponsePolicy
  {
    /// <summary>
    /// When set, failure details are withheld from every caller, not only from AI channels.
    /// </summary>
    public const string HideDetailsSetting = "ErrorResponse:HideDetails";

    private readonly IConfiguration _configuration;

    public ErrorDisclosurePolicy(IConfiguration configuration)
    {
      _configuration = configuration;
    }

    /// <inheritdoc />
    public FailureDisclosure Evaluate(HttpContext httpContext, Exception exception, string action)
    {
      bool aiChannel = SecretMaskingContractResolver.IsAiChannel(httpContext);

      // Full disclosure only when both hold: the caller is not on an AI channel and HideDetails is
      // off or missing, since GetValue<bool> reads a missing key as false.
      if (!aiChannel && !_configuration.GetValue<bool>(HideDetailsSetting))
        return new FailureDisclosure
        {
          ShowDetails = true,
          ShowMessage = true
        };

      // The business errors are the point of having such an API at all — "access period exceeded
      // for IP 10.93.39.52" is actionable, an opaque "an error occurred" on a domain order is a
      // support ticket.
      bool expected = IsExpectedFailure(exception);
      // Past this point details are never shown. The message stays visible for a non-AI caller
      // behind HideDetails, and for an AI caller only when the failure is expected or carries a
      // caller-facing status.
      return new FailureDisclosure
      {
        ShowDetails = false,

        ShowMessage = expected || CallerFacingError.StatusOf(exception) != null || !aiChannel,

        // The business errors, serialized as JSON.
        Message = exception is BusinessErrorException bee ? JsonConvert.SerializeObject(new { bee.Errors }) : null,

        AuditReference = expected ? null : Record(httpContext, exception, action)
      };
    }

    /// <summary>
    /// Expected failures get no audit reference. Everything else, including a plain null
    /// dereference, is recorded and answered with a reference.
    /// </summary>
    public static bool IsExpectedFailure(Exception exception) =>
      exception is BusinessErrorException ||
      exception is UnauthorizedAccessException ||

      // A caller presenting a token the server will not honour is another turn of the protocol,
      // not a fault.
      exception is InvalidTokenException ||

      // A client fault rides the same expected channel as a BusinessErrorException.
      CallerFacingError.IsClientError(exception);

    private static string Record(HttpContext httpContext, Exception exception, string action)
    {
      // Everything up to the return sits inside the try, so a failing task manager, a parameter
      // write or the provider log lookup yields a null reference instead of a second exception.
      try
      {
        // Cancelled work and transient connection failures are noise, not defects, and are not
        // recorded.
        if (exception is OperationCanceledException || HttpResponseExceptionFilter.IsTransientException(exception) ||
            httpContext?.RequestAborted.IsCancellationRequested == true)
          return null;

        // Without a request scope or a registered ITaskManager there is nowhere to record, so the
        // caller gets no reference rather than one that points nowhere.
        var taskManager = httpContext?.RequestServices?.GetService<ITaskManager>();

        if (taskManager == null)
          return null;

        var reference = NewReference();

        // Recorded the way every other failure of this system is — a task in the work item file, so
        // one place answers "what went wrong, in what order, for whom".
        using (taskManager.StartTask("API", "UNHANDLED_ERROR", reference))
        {
          taskManager.WriteParameter("Action", action ?? "(unknown action)");
          // Method and path only, without the query string or body; with no request this reads as
          // a single space.
          taskManager.WriteParameter("Request", httpContext.Request?.Method + " " + httpContext.Request?.Path.Value);

          taskManager.WriteError(exception);

          // What the control panel actually answered, if a provider attached its log to the
          // exception or one of its inner exceptions.
          if (FindProviderLog(exception) is { } externalLog)
            taskManager.Write(externalLog, null, false, "ExternalLog:");
        }

        return reference;
      }
      catch
      {
        // The reference is a convenience, not a reason to turn one failure response into two by
        // letting it throw.
        return null;
      }
    }

    /// <summary>
    /// The provider log attached to the exception or to one of its inner exceptions, if any.
    /// </summary>
    private static ExternalLog FindProviderLog(Exception exception)
    {
      // Walks the whole InnerException chain and returns the outermost log found. Only a value of
      // type ExternalLog under that key counts; anything else under the same key is passed over.
      for (var current = exception; current != null; current = current.InnerException)
        if (current.Data.Contains("ExternalLog") &&
            current.Data["ExternalLog"] is ExternalLog log)
          return log;

      return null;
    }

    /// <summary>
    /// Nine digits, not a GUID: a number a person can read out is a reference that gets used.
    /// </summary>
    private static string NewReference() => RandomNumberGenerator.GetInt32(1, 1000000000).ToString("D9");
  }
}
