using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    /// <summary>
    /// Implicit values are 0 to 5. Stored parameter types depend on this order.
    /// </summary>
    public enum ScheduleTaskParameterType
    {
        String = 0,
        Integer,
        Boolean,
        DateTime,
        MultiString,
        List,
        // The names some callers give the boolean and integer types.
        Bool = Boolean,
        Number = Integer,
        Int = Integer,
        Int32 = Integer
    }
}
