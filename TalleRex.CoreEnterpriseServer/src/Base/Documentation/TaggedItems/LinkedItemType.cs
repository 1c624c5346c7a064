/*
 * Kinds of linked item, with NotSet at 0 as the default.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems
{
    public enum LinkedItemType
    {
        NotSet = 0,
        Note = 1,
        Password = 2,
        Document = 3,
        Gallery = 4,
        Certificate = 5
    }
}
