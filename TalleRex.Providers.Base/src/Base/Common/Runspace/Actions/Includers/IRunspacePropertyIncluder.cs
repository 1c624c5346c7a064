/*
 * Contract for turning a key value into a value of the given type.
 */
using System;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Includers
{
    public interface IRunspacePropertyIncluder
    {
        object Get(object keyValue, Type targetType);
    }
}
