using System;

namespace TalleRex.Templates.Attributes
{
    /// <summary>
    /// Tells the NorrovioControl that a property should be ignored
    /// </summary>
    public class IgnoreStatementAttribute : Attribute
    {
    }
}
