using System;
using RestSharp;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// Turns the response of an API call into the exception to throw, or null when it succeeded.
    /// </summary>
    public delegate Exception ExceptionFactory(string methodName, RestResponse response);
}
