/*
 * Non-generic base contract for building a PowerShell action. Its chainable methods add confirm,
 * force, make-default and named parameters, or register properties to include.
 * GetPropertiesToExpand lists the collected expansion requests. GetResultCommand returns the built
 * command as object, so any builder can be handed to one executor.
 */
using TalleRex.Providers.Base.Common.Runspace.Actions.Commands;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TalleRex.Providers.Base.Common.Runspace.Actions
{
    public interface IRunspaceActionBuilder
    {
        IRunspaceActionBuilder AddConfirm();
        IRunspaceActionBuilder AddForce();
        IRunspaceActionBuilder AddMakeDefault();
        IRunspaceActionBuilder AddParametersFromObject(object item);
        IRunspaceActionBuilder AddParameter(string name, object value);
        IRunspaceActionBuilder AddParameter<T, R>(Expression<Func<T, R>> func, object value);
        IRunspaceActionBuilder IncludeProperty<TIn, TOut>(Expression<Func<TIn, TOut>> propertyToInclude, IRunspacePropertyIncluder includer);
        List<RunspaceCommandExpandProperty> GetPropertiesToExpand();
        object GetResultCommand();
    }
}
