using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.Users;

// Privileged access: the PAM identity of a user and the service shadow groups it may be
// elevated into.
public partial class UserController
{
    public List<UserPAMShadowGroup> GetUserPAMShadowGroup(int userId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.UsersPAMShadowGroup.Where(g => g.UserId == userId).ToList().Select(EsMapper.ToUserPAMShadowGroup).ToList();
    }

    public List<UserPAMShadowGroup> GetCurrentUserPAMShadowGroup()
    {
        return GetUserPAMShadowGroup(_securityContext.User.UserId);
    }

    public void UpdateUserPAMShadowGroups(int userId, List<int> pamShadowGroupsIds)
    {
        // The list given is the whole set: groups not in it are dropped, new ones added.
        HashSet<int> wanted = (pamShadowGroupsIds ?? new List<int>()).ToHashSet();

        using EnterpriseServerContext db = _dbContextFactory.Create();
        List<UsersPAMShadowGroupEntity> current = db.UsersPAMShadowGroup.Where(g => g.UserId == userId).ToList();

        db.UsersPAMShadowGroup.RemoveRange(current.Where(g => !wanted.Contains(g.ServicePAMShadowGroupId)));

        HashSet<int> kept = current.Select(g => g.ServicePAMShadowGroupId).ToHashSet();
        db.UsersPAMShadowGroup.AddRange(wanted.Where(id => !kept.Contains(id))
            .Select(id => new UsersPAMShadowGroupEntity { UserId = userId, ServicePAMShadowGroupId = id }));

        db.SaveChanges();
    }

    /// <summary>
    /// Writes the PAM identity, which the UpdateUser procedure does not carry.
    /// </summary>
    private void UpdatePamIdentity(UserInfo user)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        UsersEntity entity = db.Users.Find(user.UserId);
        if (entity == null)
            return;

        entity.PAMIdentity = user.PAMIdentity;
        db.SaveChanges();
    }
}
