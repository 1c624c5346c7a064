using System;

namespace TalleRex.Templates.Attributes
{
    /// <summary>
    /// Represents the ned logic attribute to extended the norrovio statements
    /// </summary>
    public class StatementLogicAttribute : Attribute
    {
    }
}
