/*
 * Supplies the owner lookup used by the tagged item access checks. Gallery images and album covers
 * are resolved against the gallery tables directly, and both yield the owning album's user id and
 * privacy flag. Every other linked item type is passed to
 * DocumentationAccessHelper.GetOwnerAndPrivacy.
 */
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

// ReSharper disable RedundantToStringCallForValueType

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class TaggedItemsAccessBase : LinkedItemAccessBase
    {
        protected override (int UserId, bool IsPrivate) FetchUserIdAndIsPrivate(
            Defer<IDbContextFactory> dbContextFactory,
            LinkedItemType linkedItemType,
            int linkedItemId)
        {
            switch (linkedItemType)
            {
                case LinkedItemType.GalleryAlbumCover:
                case LinkedItemType.GalleryImage:
                    // A new context is created for each lookup and disposed when the using block
                    // ends, including on the return inside it.
                    using (var context = dbContextFactory.Value.Create())
                    {
                        // An image id is joined through GalleryAlbumId to its album, while a cover
                        // id is taken as the album id itself, so both paths read UserId and
                        // IsPrivate from the album row.
                        var albumData = (linkedItemType == LinkedItemType.GalleryImage ? context.GalleryImageInfo.Where(i => i.Id == linkedItemId).Join(context.GalleryAlbum,
                                                                                                            gi => gi.GalleryAlbumId,
                                                                                                            ga => ga.Id,
                                                                                                            (gi, ga) => ga) : context.GalleryAlbum.Where(g => g.Id == linkedItemId))
                                         .Select(g => new
                                                      {
                                                          g.UserId,
                                                          g.IsPrivate
                                                      })
                                         .FirstOrDefault();


                        // No matching row gives (0, false); the add check then skips its owner
                        // match, and the view check applies its no-owner rule.
                        return albumData == null
                            ? (0, false)
                            : (albumData.UserId, albumData.IsPrivate);
                    }
            }

            return DocumentationAccessHelper.GetOwnerAndPrivacy(dbContextFactory, linkedItemType, linkedItemId);
        }
    }
}
