/*
 * Builds a PowerShell script as one growing string. The constructor takes the starting command
 * text and every chainable method appends to it, so the order of calls is the order of the script.
 * Because Select and AddOnResultCommand append a pipe, parameters added after them attach to the
 * last piped command. AddParameter chooses the formatting from the value's runtime type, and
 * GetResultCommand returns the text built so far.
 */
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using System;
using System.Linq.Expressions;
using System.Management.Automation;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Scripts
{
    public abstract class RunspaceScriptBuilder<TScriptObject> : RunspaceActionBuilderBase<IRunspaceScriptBuilder<TScriptObject>, string, TScriptObject>, IRunspaceScriptBuilder<TScriptObject>
    {
        protected string _command;

        public RunspaceScriptBuilder(string command)
        {
            _command = command;
        }

        public override IRunspaceScriptBuilder<TScriptObject> AddParameter(string name, object value)
        {
            name = name.Trim();
            // The type comes from the value itself; a null value leaves the type null and is
            // written as $null.
            Type type = value?.GetType();

            AddToCommand(name, value, type);

            return this;
        }

        public IRunspaceScriptBuilder<TScriptObject> AddParameterWithoutValue(string name)
        {
            // No duplicate check is made here, unlike the fixed switches below.
            _command += " -" + name.Trim();

            return this;
        }

        public override IRunspaceScriptBuilder<TScriptObject> AddConfirm()
        {
            // Contains is a plain substring test, so the switch is skipped whenever that text
            // already appears anywhere in the script.
            if (!_command.Contains("-Confirm:$false"))
            {
                _command += " -Confirm:$false";
            }

            return this;
        }

        public override IRunspaceScriptBuilder<TScriptObject> AddForce()
        {
            if (!_command.Contains("-Force"))
            {
                _command += " -Force";
            }

            return this;
        }

        public override IRunspaceScriptBuilder<TScriptObject> AddMakeDefault()
        {
            if (!_command.Contains("-MakeDefault"))
            {
                _command += " -MakeDefault";
            }

            return this;
        }

        public IRunspaceScriptBuilder<TScriptObject> Select(string property)
        {
            // Example: command "Get-Mailbox" followed by Select("Alias") gives "Get-Mailbox|
            // select -expandproperty Alias"; the property name is inserted without quotes.
            _command += "| select -expandproperty " + property;

            return this;
        }

        public IRunspaceScriptBuilder<TScriptObject> Select<T, R>(Expression<Func<T, R>> expression)
        {
            // The property name is taken from the expression through the inherited _reflector.
            var propertyName = this._reflector.GetPropertyName(expression);

            return Select(propertyName);
        }

        public IRunspaceScriptBuilder<TScriptObject> Select<R>(Expression<Func<TScriptObject, R>> expression)
        {
            return this.Select<TScriptObject, R>(expression);
        }

        public IRunspaceScriptBuilder<TScriptObject> AddOnResultCommand(string command)
        {
            _command += "| " + command;

            return this;
        }

        public override string GetResultCommand()
        {
            return _command;
        }

        /// <summary>
        /// Lets the caller force a formatting. AddParameter("Enabled", "true", typeof(bool)) writes
        /// " -Enabled $true", whereas the two-argument overload would quote it as 'true'.
        /// </summary>
        public IRunspaceScriptBuilder<TScriptObject> AddParameter(string name, object value, Type type)
        {
            name = name.Trim();

            AddToCommand(name, value, type);

            return this;
        }


        public void AddToCommand(string name, object value, Type type)
        {
            if (value == null)
            {
                _command += string.Format(" -{0} {1}", name, "$null");
            }
            else
            if (type == typeof(bool))
            {
                // Example: true formats as " -Enabled $True", which PowerShell reads as its
                // boolean variable.
                _command += string.Format(" -{0} ${1}", name, value);
            }
            else
            if (type == typeof(string))
            {
                // The text "$null", and text starting with @ or {, is inserted without quotes so
                // PowerShell parses it as an expression such as @(...), @{...} or a script block.
                if ((value as string) == "$null" || ((string)value).StartsWith("@") || ((string)value).StartsWith("{"))
                {
                    _command += string.Format(" -{0} {1}", name, value);
                }
                else
                {
                    // Other strings are single-quoted with inner quotes doubled, so O'Brien
                    // becomes 'O''Brien'.
                    _command += string.Format(" -{0} '{1}'", name, EscapeQuotes(value));
                }
            }
            else
            {
                // Values of other types go through Convert.ToString, which uses the current
                // culture, and are then quoted, so 5 becomes '5'.
                _command += string.Format(" -{0} '{1}'", name, EscapeQuotes(value));
            }
        }

        private static string EscapeQuotes(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
