/*
 * Receives notice when a tag is added to or removed from a linked item. Both calls take the same
 * five values describing the tag and the item.
 */
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;

public interface IDocumentationTagLog
{
    void TagAdded(TagType tagType,
                  int tagTypeId,
                  string tagName,
                  LinkedItemType linkedItemType,
                  int linkedItemId);

    void TagRemoved(TagType tagType,
                    int tagTypeId,
                    string tagName,
                    LinkedItemType linkedItemType,
                    int linkedItemId);
}
