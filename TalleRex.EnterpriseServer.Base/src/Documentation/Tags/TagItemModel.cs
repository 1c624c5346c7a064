/*
 * A tag choice with text, owner name, item id and group value. It holds the type both as TagType
 * and as TagTypeInt, and each is set independently.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Tags;

public class TagItemModel
{
    public int Id { get; set; }
    public string Text { get; set; }
    public TagType TagType { get; set; }
    public int TagTypeInt { get; set; }
    public string OwnerName { get; set; }
    public int ItemId { get; set; }
    public string GroupValue { get; set; }

}
