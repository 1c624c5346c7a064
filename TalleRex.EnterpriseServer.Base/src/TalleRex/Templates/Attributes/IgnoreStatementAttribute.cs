namespace TalleRex.Templates.Attributes;

/// <summary>
/// Decorates properties that should be ignored when the statement is evaluated
/// </summary>
public class IgnoreStatementAttribute
	: Attribute
{
}
