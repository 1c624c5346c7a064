using System;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        /// <summary>OpenCryptoKey for a body that returns nothing (the key is open while it runs).</summary>
        public void OpenCryptoKey(Action action) => OpenCryptoKey(_ => { action(); return true; });

        // Documentation items with their owners, for DocumentsController's access checks: an item's owner is the user of
        // the package whose service item is the item's organization (as DocumentationAccessHelper resolves tag owners).
        public IQueryable<DocumentationItemOwner> Accounts => ExchangeAccounts.Select(a => new DocumentationItemOwner
        {
            Id = a.AccountID,
            UserId = ServiceItems.Where(si => si.ItemID == a.ItemID).Select(si => si.Package != null ? (int?)si.Package.UserID : null).FirstOrDefault()
        });

        public IQueryable<DocumentationItemOwner> Devices => Device.Select(d => new DocumentationItemOwner
        {
            DeviceId = d.ID,
            UserId = ServiceItems.Where(si => si.ItemID == d.ItemID).Select(si => si.Package != null ? (int?)si.Package.UserID : null).FirstOrDefault(),
            OrganizationId = d.ItemID ?? 0,
            RemovedDate = d.Deleted ? (DateTime?)d.LastHeartbeat : null,
            DeviceHealthScore = d.DeviceInfo != null ? d.DeviceInfo.DexScoreOverall : null
        });

        public IQueryable<DocumentationItemOwner> Locations => OrganizationLocations.Select(l => new DocumentationItemOwner
        {
            Id = l.Id,
            UserId = ServiceItems.Where(si => si.ItemID == l.ItemId).Select(si => si.Package != null ? (int?)si.Package.UserID : null).FirstOrDefault()
        });
    }
}
