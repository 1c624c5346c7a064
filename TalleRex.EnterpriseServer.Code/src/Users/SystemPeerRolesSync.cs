/*
 * Fills in missing permission rows for every peer role that has a system role. It creates one row
 * per `PeerPerm` value, skipping page/control pairs the role already has, with matching done
 * case-insensitively. A new row gets full access when the permission is available to the role's
 * account context, and 0 otherwise. All rows are saved in one batch, the access cache is cleared
 * for the system roles, and the method returns how many rows were added.
 */
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Users;

public static class SystemPeerRolesSync
{
    public static int AddMissingPermissions(EnterpriseServerContext db)
    {
        ArgumentNullException.ThrowIfNull(db);

        var systemRoles = db.PeerRoles
            .Where(r => r.SystemRole != null)
            .Select(r => new { r.ID, SystemRole = r.SystemRole!.Value })
            .ToList();

        if (systemRoles.Count == 0)
            return 0;

        var roleIds = systemRoles
            .Select(r => r.ID)
            .ToList();

        // Rows are fetched first and uppercased in memory, with a null `Control` read as empty, so
        // existing rows match regardless of case.
        var existing = db.PeerRoleModules
            .Where(m => roleIds.Contains(m.PeerRoleId))
            .Select(m => new { m.PeerRoleId, m.Page, m.Control })
            .ToList()
            .Select(m => (
                m.PeerRoleId,
                PageUpper: m.Page.ToUpperInvariant(),
                ControlUpper: (m.Control ?? string.Empty).ToUpperInvariant()))
            .ToHashSet();

        var toAdd = new List<PeerRoleModulesEntity>();

        foreach (var role in systemRoles)
        {
            // The role's system role picks the context that `IsAvailableTo` checks below.
            var context = AccountTypeOf((SystemPeerRole)role.SystemRole);

            foreach (PeerPerm perm in Enum.GetValues<PeerPerm>())
            {
                var attr = perm.GetAttr();
                var pageUpper = attr.Page.ToUpperInvariant();
                var controlUpper = (attr.Control ?? string.Empty).ToUpperInvariant();

                if (existing.Contains((role.ID, pageUpper, controlUpper)))
                    continue;

                toAdd.Add(new PeerRoleModulesEntity
                {
                    PeerRoleId = role.ID,
                    Page = attr.Page,
                    Control = attr.Control ?? string.Empty,
                    AccessType = perm.IsAvailableTo(context)
                        ? FullAccess(attr.Type)
                        : 0,
                });
            }
        }

        if (toAdd.Count == 0)
            return 0;

        db.PeerRoleModules.AddRange(toAdd);
        db.SaveChanges();

        // The cache is cleared for every system role ID, including roles that received no new
        // rows.
        foreach (var roleId in roleIds)
            PeerRoleAccessCache.Clear(roleId);

        return toAdd.Count;
    }

    /// <summary>
    /// Maps a permission type to the value stored as full access. Any type other than `Boolean` or
    /// `OnOff` gets 50.
    /// </summary>
    public static int FullAccess(PeerPermType type) => type switch
    {
        PeerPermType.Boolean => 2,
        PeerPermType.OnOff => 22,
        _ => 50,
    };

    /// <summary>
    /// Any system role other than `Reseller` or `Customer` maps to `MasterPeer`.
    /// </summary>
    private static PeerPermContext AccountTypeOf(SystemPeerRole systemRole) => systemRole switch
    {
        SystemPeerRole.Reseller => PeerPermContext.Reseller,
        SystemPeerRole.Customer => PeerPermContext.Customer,
        _ => PeerPermContext.MasterPeer,
    };
}
