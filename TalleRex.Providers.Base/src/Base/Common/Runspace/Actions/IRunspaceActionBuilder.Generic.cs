/*
 * Generic layers of the action-builder contract. The first interface redeclares every non-generic
 * member with new so each call returns TClass, which keeps fluent chains on the concrete builder
 * type. The second adds TCommand as the type of the built result, and TCommandObject as the type
 * whose properties the expression overloads select, so selectors are checked at compile time.
 */
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using System;
using System.Linq.Expressions;

namespace TalleRex.Providers.Base.Common.Runspace.Actions
{
    public interface IRunspaceActionBuilder<TClass> : IRunspaceActionBuilder
    {
        new TClass AddConfirm();
        new TClass AddForce();
        new TClass AddMakeDefault();
        new TClass AddParametersFromObject(object item);
        new TClass AddParameter(string name, object value);
        new TClass AddParameter<T, R>(Expression<Func<T, R>> func, object value);
        new TClass IncludeProperty<TIn, TOut>(Expression<Func<TIn, TOut>> propertyToInclude, IRunspacePropertyIncluder includer);
    }

    public interface IRunspaceActionBuilder<TClass, TCommand, TCommandObject> : IRunspaceActionBuilder<TClass>, IRunspaceActionBuilder
    {
        TClass AddParameter<R>(Expression<Func<TCommandObject, R>> func, object value);
        TClass IncludeProperty<TOut>(Expression<Func<TCommandObject, TOut>> propertyToExpand, IRunspacePropertyIncluder includer);
        TCommand GetResultCommand();
    }
}
