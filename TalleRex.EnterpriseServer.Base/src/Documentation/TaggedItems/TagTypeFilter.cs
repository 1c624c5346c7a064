/*
 * A filter pair of a tag type code and a tag type id, both plain ints.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

public class TagTypeFilter
{
    public int TagType { get; set; }
    public int TagTypeId { get; set; }
}
