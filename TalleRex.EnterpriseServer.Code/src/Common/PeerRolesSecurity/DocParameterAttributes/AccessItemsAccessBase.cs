/*
 * Supplies the owner and privacy of a linked item for the access checks that derive from this
 * class. Gallery albums are read straight from the database, and every other item type is
 * delegated to DocumentationAccessHelper.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class AccessItemsAccessBase : LinkedItemAccessBase
    {
        protected override (int UserId, bool IsPrivate) FetchUserIdAndIsPrivate(Defer<IDbContextFactory> dbContextFactory, LinkedItemType linkedItemType, int linkedItemId)
        {
            if (linkedItemType != LinkedItemType.GalleryAlbum)
            {
                return DocumentationAccessHelper.GetOwnerAndPrivacy(dbContextFactory, linkedItemType, linkedItemId);
            }
            
            // A fresh context is created for each call and disposed by the using block.
            using (var dbContext = dbContextFactory.Value.Create())
            {
                var item = dbContext.GalleryAlbum
                    .Where(g => g.Id == linkedItemId)
                    .Select(g => new
                    {
                        OwnerUserId = g.UserId,
                        IsPrivateVisibility = g.IsPrivate
                    })
                    .FirstOrDefault();

                // A missing album returns (0, false), so callers see owner 0 rather than an
                // exception.
                return item != null ? (item.OwnerUserId, item.IsPrivateVisibility) : (0, false);
            }
        }
    }
}
