/*
 * One tag on an image: the tag type as text, plus the tagged item's id and name.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class ImageTagViewModel
{
    public string TagType { get; set; }
    public long ItemId { get; set; }
    public string ItemName { get; set; }
}
