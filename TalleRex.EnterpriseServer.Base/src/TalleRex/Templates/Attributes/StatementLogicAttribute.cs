namespace TalleRex.Templates.Attributes;

/// <summary>
/// Decorates the statements and determines logic conditions for the statement
/// </summary>
public class StatementLogicAttribute : Attribute
{
}
