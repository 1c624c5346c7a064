using System;

namespace TalleRex.EnterpriseServer.Base.Common.Attributes
{
    /// <summary>
    /// Marks a DevicesReportParametersTask member as a setting (true) or as a device check
    /// (false); DevicesReportParametersTaskValues lists only the members whose ExcludeValue is
    /// false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class Exclude : Attribute
    {
        public Exclude(bool excludeValue)
        {
            ExcludeValue = excludeValue;
        }

        public bool ExcludeValue { get; }
    }
}
