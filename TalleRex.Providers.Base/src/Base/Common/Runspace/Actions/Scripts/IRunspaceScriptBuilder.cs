/*
 * Script-text variant of the action builder. Its built command is a string, and its extra members
 * append bare switches, a select -expandproperty step, or any piped command to that text.
 */
using System;
using System.Linq.Expressions;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Scripts
{
    public interface IRunspaceScriptBuilder<TScriptObject> : IRunspaceActionBuilder<IRunspaceScriptBuilder<TScriptObject>, string, TScriptObject>
    {
        IRunspaceScriptBuilder<TScriptObject> AddParameterWithoutValue(string name);
        IRunspaceScriptBuilder<TScriptObject> Select(string property);
        IRunspaceScriptBuilder<TScriptObject> Select<T, R>(Expression<Func<T, R>> expression);
        IRunspaceScriptBuilder<TScriptObject> Select<R>(Expression<Func<TScriptObject, R>> expression);
        IRunspaceScriptBuilder<TScriptObject> AddOnResultCommand(string command);
    }
}
