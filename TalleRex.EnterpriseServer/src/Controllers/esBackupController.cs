/*
 * Exposes backup summaries, backups and restores as authenticated POST actions, each handing its
 * arguments unchanged to the injected full-backup controller. A summary needs Read on Backup, a
 * backup needs Update on Backup, and a restore is gated separately by Update on Restore.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.Access;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Provisioning;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// Unlike the automation controllers, this controller has no ApiController attribute.
/// </summary>
[Authorize]
[RouteAttribute("[controller]/[action]")]
public class esBackupController(IFullBackupController backupController) : ControllerBase
{
    /// <summary>
    /// This is the only state, and every action delegates to it.
    /// </summary>
    private readonly IFullBackupController _backupController = backupController;

    /// <summary>
    /// Of the three actions, only this read-only summary is marked AiExposed.
    /// </summary>
    [Access(PeerPerm.Backup, RoleAccessType.Read)]
    [HttpPost]
    [AiExposedAttribute]

    public KeyValueBunch GetBackupContentSummary([UserId] int userId, [PackageId(false)] int packageId, int serviceId, int serverId)
    {
        return _backupController.GetBackupContentSummary(userId, packageId, serviceId, serverId);
    }
    [Access(PeerPerm.Backup, RoleAccessType.Update)]
    [HttpPost]
    public int Backup(bool @async, string? taskId, [UserId] int userId, [PackageId(false)] int packageId,
        int serviceId, int serverId, string backupFileName,
       int storePackageId, string? storePackageFolder, string? storeServerFolder, bool deleteTempBackup)
    {
        // Argument order must match the interface, since several adjacent int parameters would
        // still compile if swapped.
        return _backupController.Backup(@async, taskId, userId, packageId, serviceId, serverId, backupFileName,
            storePackageId, storePackageFolder, storeServerFolder, deleteTempBackup);
    }
    [Access(PeerPerm.Restore, RoleAccessType.Update)]
    [HttpPost]
    public int Restore(bool @async, string? taskId, [UserId] int userId, [PackageId(false)] int packageId,
        int serviceId, int serverId, int storePackageId, string storePackageBackupPath, string storeServerBackupPath)
    {
        // Restore takes stored backup paths instead of a file name.
        return _backupController.Restore(@async, taskId, userId, packageId, serviceId, serverId,
            storePackageId, storePackageBackupPath, storeServerBackupPath);
    }

}
