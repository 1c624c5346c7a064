using System;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Marks a device-report section that is kept with the report data but left out of the
    /// report's own columns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReportIgnoreAttribute : Attribute
    {
    }
}
