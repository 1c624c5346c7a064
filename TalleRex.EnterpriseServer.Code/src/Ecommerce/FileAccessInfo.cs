/*
 * Plain data holder with an optional owner user id, referencing user ids and a catalog-image flag.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Ecommerce;

public class FileAccessInfo
{
    public int? OwnerUserId { get; set; }
    public List<int> ReferencingUserIds { get; } = [];
    public bool IsCatalogImage { get; set; }
}
