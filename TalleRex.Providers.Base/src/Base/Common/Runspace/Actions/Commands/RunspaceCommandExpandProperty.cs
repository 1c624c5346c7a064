/*
 * Holds one property-expansion request: the property to expand, the type to produce and the
 * IRunspacePropertyIncluder that supplies the value. RealPropertyName can be set only inside this
 * assembly.
 */
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using System;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Commands
{
    public class RunspaceCommandExpandProperty
    {
        public string PropertyNameToExpand { get; set; }

        public string RealPropertyName { get; internal set; }

        public Type ReturnType { get; set; }

        public IRunspacePropertyIncluder Includer { get; set; }
    }
}
