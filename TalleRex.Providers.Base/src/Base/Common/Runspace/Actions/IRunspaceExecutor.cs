/*
 * Runs a built action. One overload returns raw PSObjects and takes an optional ResultObject; the
 * other maps the results to TOut, which needs a parameterless constructor.
 */
using System.Collections.Generic;
using System.Management.Automation;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.Providers.Base.Common.Runspace.Actions
{
    public interface IRunspaceExecutor
    {
        IEnumerable<PSObject> Execute(IRunspaceActionBuilder command, ResultObject result = null);
        IEnumerable<TOut> Execute<TOut>(IRunspaceActionBuilder command) where TOut : new();
    }
}
