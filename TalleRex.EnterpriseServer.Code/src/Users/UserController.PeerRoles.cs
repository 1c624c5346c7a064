using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.Users;

// Peer roles: the named sets of page and control rights an account gives its peers.
public partial class UserController
{
    public List<PeerRole> GetPeerRoles(int userId)
    {
        // The account's roles over the PeerRoles set (Migration4553 drops the GetPeerRoles procedure).
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.PeerRoles.AsNoTracking().Where(r => r.OwnerUserId == userId).OrderBy(r => r.Name).ToList().Select(EsMapper.ToPeerRole).ToList();
    }

    public async Task<List<PeerRoleViewTiny>> GetPeerRolesForViewList(int userId)
    {
        // The account's own and inherited roles, and the system roles the caller may see.
        List<PeerRoleViewTiny> roles = GetPeerRoles(userId)
            .Select(r => new PeerRoleViewTiny { Id = r.Id, OwnerUserId = r.OwnerUserId, Name = r.Name, Inheritable = r.Inheritable })
            .ToList();

        await using EnterpriseServerContext db = _dbContextFactory.Create();
        List<PeerRolesEntity> systemRoles = await db.PeerRoles.AsNoTracking().Where(r => r.SystemRole != null).ToListAsync();
        HashSet<int> listed = roles.Select(r => r.Id).ToHashSet();
        roles.AddRange(systemRoles
            .Where(r => !listed.Contains(r.ID) && _securityContext.MaySeeSystemPeerRole(r.SystemRole))
            .Select(r => new PeerRoleViewTiny { Id = r.ID, OwnerUserId = r.OwnerUserId, Name = r.Name, Inheritable = r.Inheritable ?? false }));

        return roles;
    }

    public List<PeerRoleTiny> GetPeerRolesForPeerForm(int userId)
    {
        return GetPeerRoles(userId).Select(EsMapper.ToPeerRoleTiny).ToList();
    }

    public List<PeerRoleModule> GetPeerRoleModules(int peerRoleId)
    {
        return ObjectUtils.CreateListFromDataSet<PeerRoleModule>(_dataProvider.GetPeerRoleModules(peerRoleId));
    }

    public List<PeerRoleTiny> GetSystemPeerRoles()
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.PeerRoles.AsNoTracking()
            .Where(r => r.SystemRole != null)
            .OrderBy(r => r.SystemRole)
            .ToList()
            .Where(r => _securityContext.MaySeeSystemPeerRole(r.SystemRole))
            .Select(r => new PeerRoleTiny { Id = r.ID, Name = r.Name })
            .ToList();
    }

    public async Task<PeerRoleViewTiny> GetPeerRole(int id, int userId)
    {
        // A role the account does not see in its own list is not handed out.
        List<PeerRoleViewTiny> roles = await GetPeerRolesForViewList(userId);
        return roles.FirstOrDefault(r => r.Id == id);
    }

    public int GetPeerRoleUsers(int id)
    {
        var caller = _securityContext.User;
        int callerId = caller.IsPeer ? caller.OwnerId : caller.UserId;
        return _dataProvider.GetPeerRoleUsers(callerId, id);
    }

    public Task<int> AddPeerRole(PeerRole peerRole)
    {
        int result = CheckPeerRoleEditor("add");
        if (result < 0)
            return Task.FromResult(result);

        using (_taskManager.StartTask(UserTaskSource, "ADD_PEERROLE", peerRole.Name))
        {
            try
            {
                int roleId = _dataProvider.AddPeerRole(_securityContext.User.UserId, peerRole.OwnerUserId, peerRole.Name);

                if (roleId == -1)
                {
                    _taskManager.WriteWarning("Peer Role with such name already exists");
                    return Task.FromResult(BusinessErrorCodes.ERROR_PEER_ROLENAME_EXISTS);
                }

                if (roleId == -2)
                {
                    _taskManager.WriteWarning("You do not have access to adding peer roles");
                    return Task.FromResult(BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS);
                }

                return Task.FromResult(roleId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public Task UpdatePeerRole(PeerRole peerRole)
    {
        ThrowOnError(CheckPeerRoleEditor("update"));

        using (_taskManager.StartTask(UserTaskSource, "UPDATE_PEERROLE", peerRole.Name))
        {
            try
            {
                _dataProvider.UpdatePeerRole(_securityContext.User.UserId, _securityContext.User.UserId, peerRole.Id, peerRole.Name, peerRole.Inheritable);
                PeerRoleAccessCache.Clear(peerRole.Id);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public async Task SetPeerRoleInheritance(int peerRoleId, int userId, bool inheritable)
    {
        ThrowOnError(CheckPeerRoleEditor("update"));

        using (_taskManager.StartTask(UserTaskSource, "SET_PEERROLE_INHERITANCE", peerRoleId))
        {
            try
            {
                await using EnterpriseServerContext db = _dbContextFactory.Create();
                PeerRolesEntity role = await db.PeerRoles.FirstOrDefaultAsync(r => r.ID == peerRoleId && r.OwnerUserId == userId)
                    ?? throw new Exception("Peer Role could not be found");

                role.Inheritable = inheritable;
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public Task<int> DeletePeerRole(int id)
    {
        int result = CheckPeerRoleEditor("delete");
        if (result < 0)
            return Task.FromResult(result);

        using (_taskManager.StartTask(UserTaskSource, "DELETE_PEERROLE"))
        {
            try
            {
                PeerRole role = ObjectUtils.FillObjectFromDataReader<PeerRole>(_dataProvider.GetPeerRole(id))
                    ?? throw new Exception("Peer Role could not be found");

                _dataProvider.DeletePeerRole(_securityContext.User.UserId, _securityContext.User.UserId, role.Id);
                PeerRoleAccessCache.Clear(role.Id);

                return Task.FromResult(0);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Gives the role the right to one page or control (PeerRoleModule's page, control and access type).
    /// </summary>
    public int AddPeerRoleModule(PeerRoleModule peerRoleModule)
    {
        int result = CheckPeerRoleEditor("add");
        if (result < 0)
            return result;

        using (_taskManager.StartTask(UserTaskSource, "ADD_PEERROLEMODULE", peerRoleModule.PageControlName))
        {
            try
            {
                PeerRole role = ObjectUtils.FillObjectFromDataReader<PeerRole>(_dataProvider.GetPeerRole(peerRoleModule.PeerRoleId))
                    ?? throw new Exception("Peer Role could not be found");

                _dataProvider.AddPeerRoleModule(_securityContext.User.UserId, _securityContext.User.UserId, role.Id, peerRoleModule.Page, peerRoleModule.Control, peerRoleModule.AccessType);
                PeerRoleAccessCache.Clear(role.Id);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Takes every page and control right from the role; the editor then adds the chosen ones back one by one.
    /// </summary>
    public int ClearPeerRoleModules(int peerRoleId)
    {
        int result = CheckPeerRoleEditor("delete");
        if (result < 0)
            return result;

        using (_taskManager.StartTask(UserTaskSource, "CLEAR_PEERROLEMODULES"))
        {
            try
            {
                PeerRole role = ObjectUtils.FillObjectFromDataReader<PeerRole>(_dataProvider.GetPeerRole(peerRoleId))
                    ?? throw new Exception("Peer Role could not be found");

                _dataProvider.ClearPeerRoleModules(_securityContext.User.UserId, _securityContext.User.UserId, role.Id);
                PeerRoleAccessCache.Clear(role.Id);

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    /// <summary>
    /// Administrators edit peer roles; a peer that has a role of its own does not.
    /// </summary>
    private int CheckPeerRoleEditor(string action)
    {
        int result = _securityContext.CheckAccount(DemandAccount.IsAdmin);
        if (result < 0)
            return result;

        if (_securityContext.User.IsPeer && _securityContext.User.PeerRoleId > 0)
        {
            _taskManager.WriteWarning($"Peer do not have access to {action} peer roles");
            return BusinessErrorCodes.ERROR_NO_ACCESS_RIGHTS;
        }

        return 0;
    }

    private static void ThrowOnError(int result)
    {
        if (result < 0)
            throw BusinessErrorCodes.Exception(result);
    }
}
