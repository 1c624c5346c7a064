using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.Base.MvcWebApi
{
    /// <summary>
    /// Turns an exception thrown by an action into a JSON <see cref="FailedApiResponse"/>: the
    /// status <see cref="CallerFacingError"/> marked it with (500 otherwise, with Retry-After when
    /// marked), and as much of the exception as the registered <see cref="IFailureResponsePolicy"/>
    /// discloses (all of it when none is registered).
    /// </summary>
    public class HttpResponseExceptionFilter : IActionFilter, IOrderedFilter
    {
        public const string WithheldMessage = "The request failed.";

        public int Order => int.MaxValue - 10;

        public void OnActionExecuting(ActionExecutingContext context)
        {
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
            var exception = context.Exception;
            if (exception == null || context.ExceptionHandled)
                return;

            var policy = context.HttpContext.RequestServices?.GetService<IFailureResponsePolicy>();
            var disclosure = policy?.Evaluate(context.HttpContext, exception, context.ActionDescriptor.DisplayName)
                             ?? new FailureDisclosure { ShowDetails = true, ShowMessage = true };

            var body = new FailedApiResponse
            {
                Message = disclosure.ShowMessage ? disclosure.Message ?? exception.Message : WithheldMessage,
                AuditReference = disclosure.AuditReference
            };
            if (disclosure.ShowDetails)
            {
                body.ExceptionMessage = exception.Message;
                body.ExceptionType = exception.GetType().FullName;
                body.StackTrace = exception.StackTrace;
            }

            var retryAfter = CallerFacingError.RetryAfterOf(exception);
            if (retryAfter.HasValue)
                context.HttpContext.Response.Headers.RetryAfter = retryAfter.Value.ToString();

            context.Result = new JsonResult(body) { StatusCode = CallerFacingError.StatusOf(exception) ?? 500 };
            context.ExceptionHandled = true;
        }

        /// <summary>
        /// True for a failed or broken connection (socket, I/O, HTTP transport, timeout) here or in
        /// an inner exception.
        /// </summary>
        public static bool IsTransientException(Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is SocketException || current is IOException || current is HttpRequestException || current is TimeoutException)
                    return true;
            }
            return false;
        }
    }
}
