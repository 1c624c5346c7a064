/*
 * Logic attribute for statements that holds four optional string settings, each null unless set.
 */
namespace TalleRex.Templates.Attributes;

public class ForeachStatementAttribute : StatementLogicAttribute
{
    public string? Variable { get; set; }

    public string? Index { get; set; }

    public string? InnerIndex { get; set; }

    public string? DependencyProperty { get; set; }
}
