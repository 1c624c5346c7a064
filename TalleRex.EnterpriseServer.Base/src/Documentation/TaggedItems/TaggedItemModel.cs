/*
 * Pairs one TaggedItem with a string value.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

public class TaggedItemModel
{
    public TaggedItem TaggedItem { get; set; }
    public string Value { get; set; }
}
