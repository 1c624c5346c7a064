/*
 * Links one image id to a tag, given as type text and a long tag id.
 */
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class TaggedImageViewModel
{
    public long ImageId { get; set; }
    public string TagType { get; set; }
    public long TagId { get; set; }
}
