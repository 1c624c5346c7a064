/*
 * Describes a PowerShell command as text plus named parameters. A parameter added by name only is
 * stored with the EmptyParameterArg sentinel, which RunspaceWrapper later emits as a switch with
 * no value.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.Automation
{
    public class CommandWrapper : MarshalByRefObject
    {
        public static object EmptyParameterArg = new Guid("1C43461C-7424-4421-BAC5-5B6B7D17F901");

        public CommandWrapper(string text, bool isScript = false)
        {
            Text = text;
            IsScript = isScript;
        }

        public string Text { get; set; }

        public bool IsScript { get; set; }

        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        public CommandWrapper AddParameter(string name)
        {
            // Dictionary.Add throws on a duplicate name, so each parameter name can be added only
            // once.
            Parameters.Add(name, EmptyParameterArg);

            return this;
        }
    }
}
