using System;

namespace TalleRex.Providers.Base.Common.Runspace.Actions
{
    /// <summary>A parameter read from an object's PsObjectProperty members.</summary>
    public class RunspaceCommandParameter
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }
    }
}
