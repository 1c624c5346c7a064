/*
 * Links one tag, given by TagType and TagTypeId, to one item, given by LinkedItemType and
 * LinkedItemId. It also records the owner, the creation time and the tag type's name.
 */
using System;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

public class TaggedItem
{
    public long Id { get; set; }
    public int UserId { get; set; }
    public TagType TagType { get; set; }
    public int TagTypeId { get; set; }
    public LinkedItemType LinkedItemType { get; set; }
    public int LinkedItemId { get; set; }
    public DateTime CreatedDate { get; set; }
    public string TagTypeName { get; set; }
}
