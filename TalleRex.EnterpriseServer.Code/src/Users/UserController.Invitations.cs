using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;

namespace TalleRex.EnterpriseServer.Code.Users;

// Peer invitations (link codes for new peers) and invitations of self-created users.
public partial class UserController
{
    public int AddUserPeer(UserInfo user, bool sendLetter, string password, string baseUrl)
    {
        try
        {
            // The peer chooses its own password through the link; the one set here is random.
            string thisPassword = GeneratePassword();
            int userId = AddUser(user, sendLetter, thisPassword, false);
            if (userId <= 0)
                return userId;

            string code = CreateLinkCode(userId);
            string url = baseUrl + Uri.EscapeDataString(code);

            int validity = UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.InviteValidityHoursIndex, 0);
            DateTime created = DateTime.UtcNow;

            AddPeerInvitation(userId, code, created.Date, created.AddHours(validity).Date);
            SendPeerInvitationLetter(user, userId, url);

            return userId;
        }
        catch (Exception ex)
        {
            throw _taskManager.WriteError(ex);
        }
    }

    public int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode)
    {
        using (_taskManager.StartTask(UserTaskSource, "ADD_PEER_INVITATION"))
        {
            _taskManager.WriteParameter("PEER_ID", userId);
            try
            {
                return _dataProvider.AddPeerInvitation(userId, inviteCode, createdCode, expiredCode);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation)
    {
        using (_taskManager.StartTask(UserTaskSource, "UPDATE_PEER_INVITATION"))
        {
            _taskManager.WriteParameter("PEER_ID", updatedPeerInvitation.UserId);
            try
            {
                return _dataProvider.UpdatePeerInvitation(updatedPeerInvitation);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeletePeerInvitation(int userId)
    {
        using (_taskManager.StartTask(UserTaskSource, "DELETE_PEER_INVITATION"))
        {
            _taskManager.WriteParameter("PEER_ID", userId);
            try
            {
                return _dataProvider.DeletePeerInvitation(userId);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int DeleteUserInvitation(int userId)
    {
        using (_taskManager.StartTask(UserTaskSource, "DELETE_USER_INVITATION"))
        {
            _taskManager.WriteParameter("PEER_ID", userId);
            try
            {
                using EnterpriseServerContext db = _dbContextFactory.Create();
                db.UserInvitations.RemoveRange(db.UserInvitations.Where(i => i.UserId == userId));
                db.SaveChanges();
                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public PeerInvitationsPaged GetPeersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_PEERS_INVITATIONS_PAGED"))
        {
            _taskManager.WriteParameter("PEER_ID", userId);
            try
            {
                var pagedList = new PeerInvitationsPaged();
                using (IDataReader reader = _dataProvider.GetPeersInvitationsPaged(_securityContext.User.UserId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows))
                {
                    reader.Read();
                    pagedList.Count = (int)reader[0];
                    reader.NextResult();
                    pagedList.Items = ObjectUtils.CreateListFromDataReader<PeerInvitation>(reader).ToArray();
                }

                return pagedList;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public UserForApprovingPaged GetUsersForApprovingPaged(int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_USERS_INVITATIONS_PAGED"))
        {
            _taskManager.WriteParameter("USER_ID", userId);
            try
            {
                List<UserInfo> waiting = GetUsers(userId, true).Where(u => u.NeedApproving).ToList();

                Dictionary<int, UserInvitation> invitations;
                using (EnterpriseServerContext db = _dbContextFactory.Create())
                {
                    int[] ids = waiting.Select(u => u.UserId).ToArray();
                    invitations = db.UserInvitations.Where(i => ids.Contains(i.UserId)).ToList()
                        .GroupBy(i => i.UserId)
                        .ToDictionary(g => g.Key, g => EsMapper.ToUserInvitation(g.First()));
                }

                IEnumerable<UserInfoForApproving> items = waiting.Select(u => new UserInfoForApproving(u)
                {
                    UserInvitation = invitations.TryGetValue(u.UserId, out UserInvitation invitation) ? invitation : null
                });

                if (!string.IsNullOrEmpty(filterValue) && string.Equals(filterColumn, "username", StringComparison.OrdinalIgnoreCase))
                {
                    items = items.Where(t => t.Username != null && t.Username.Contains(filterValue));
                }

                List<UserInfoForApproving> filtered = items.ToList();
                return new UserForApprovingPaged
                {
                    Count = filtered.Count,
                    Items = SortUsersForApproving(filtered, sortColumn).Skip(startRow).Take(maximumRows).ToArray()
                };
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void UpdatePeerInvitationCreatedCode(int userId, string baseUrl)
    {
        using (_taskManager.StartTask(UserTaskSource, "UPDATE_PEER_INVITATION_CREATED_CODE"))
        {
            _taskManager.WriteParameter("PEER_ID", userId);
            try
            {
                UserInfoInternal peer = GetUserInternally(userId) ?? throw new Exception($"User with id = {userId} not found.");

                PeerInvitation peerInvitation = GetPeerInvitationByUserId(userId) ?? throw new Exception($"Peer invitation for user = {userId} not found.");

                if (ChangeUserPassword(userId, GeneratePassword(), null, false) < 0)
                    throw new Exception($"Change password for user {userId} finished with errors.");

                string inviteCode = CreateLinkCode(userId);
                int validity = UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.InviteValidityHoursIndex, 0);

                peerInvitation.InviteCode = inviteCode;
                peerInvitation.CreatedCode = DateTime.UtcNow.Date;
                peerInvitation.ExpiredCode = peerInvitation.CreatedCode.AddHours(validity);

                SendPeerInvitationLetter(peer, userId, baseUrl + Uri.EscapeDataString(inviteCode));
                UpdatePeerInvitation(peerInvitation);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public void ReinvitePeer(int userId, string baseUrl)
    {
        InviteUserOrPeer(userId, baseUrl, false, true);
    }

    public void ReInviteUser(int userId, string baseUrl, bool selfCreatedUser)
    {
        InviteUserOrPeer(userId, baseUrl, selfCreatedUser, false);
    }

    public void InviteUser(string inviteKey)
    {
        // The key of the approve letter: "<userId>,<base url>" encrypted.
        string data = CryptoUtils.Decrypt(inviteKey, _systemController.Value);
        if (string.IsNullOrEmpty(data))
        {
            throw new ApplicationException("Invite data is wrong");
        }

        string[] parts = data.Split(',');
        int userId = int.Parse(parts[0]);
        string baseUrl = string.Concat(parts.Skip(1));

        InviteUserOrPeer(userId, baseUrl, true, false);
    }

    public void RejectUser(int userId, string reason)
    {
        using (_taskManager.StartTask(UserTaskSource, "REJECT_USER"))
        {
            try
            {
                UserInfoInternal user = GetUser(userId);
                if (user != null && user.NeedApproving)
                {
                    SendAccountSelfCreatedRejectionLetter(userId, reason);
                    _dataProvider.DeleteUser(_securityContext.User.UserId, userId);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public PeerInvitation GetPeerInvitationByUserId(int userId)
    {
        return ObjectUtils.FillObjectFromDataReader<PeerInvitation>(_dataProvider.GetPeerInvitationByUserId(userId));
    }

    public UserInvitation GetUserInvitationByUserId(int userId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        UserInvitationsEntity entity = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
        return entity == null ? null : EsMapper.ToUserInvitation(entity);
    }

    public bool PeerInvitationIsExpired(int userId)
    {
        if (!IsSetTempPasswordForPeer(userId))
            return false;

        PeerInvitation invitation = GetPeerInvitationByUserId(userId) ?? throw new Exception($"Invitation for user {userId} not found");
        return invitation.ExpiredCode < DateTime.UtcNow.Date;
    }

    public bool UserInvitationIsExpired(int userId)
    {
        if (!IsUserInvited(userId))
            return false;

        UserInvitation invitation = GetUserInvitationByUserId(userId) ?? throw new Exception($"Invitation for user {userId} not found");
        return invitation.ExpiredCode < DateTime.UtcNow.Date;
    }

    public bool CanReinvitePeer(int peerId)
    {
        return GetPeerInvitationByUserId(peerId) != null && IsSetTempPasswordForPeer(peerId);
    }

    /// <summary>
    /// A link code bound to the account's current password hash (InviteCodes), so a later
    /// password change makes the code useless.
    /// </summary>
    private string CreateLinkCode(int userId)
    {
        UserInfoInternal user = GetUserInternally(userId);
        return InviteCodes.Create(user.Username, user.Password, user.Salt);
    }

    private void InviteUserOrPeer(int userId, string baseUrl, bool selfCreatedUser, bool isPeer)
    {
        using (_taskManager.StartTask(UserTaskSource, isPeer ? "PEER_INVITATION_REINVITE_PEER" : "USER_INVITATION_INVITE"))
        {
            _taskManager.WriteParameter("USER_ID", userId);
            try
            {
                UserInfoInternal user = GetUserInternally(userId) ?? throw new Exception($"User with id = {userId} not found.");

                if (ChangeUserPassword(userId, GeneratePassword(), null, false) < 0)
                    throw new Exception($"Change password for user {userId} finished with errors.");

                string inviteCode = CreateLinkCode(userId);
                string url = baseUrl + Uri.EscapeDataString(inviteCode);

                int validity = UserPasswordPolicyHelper.GetPartsValueSafe(GetTalleRexPolicyParts(userId), UserPasswordPolicyHelper.InviteValidityHoursIndex, 24);
                DateTime created = DateTime.UtcNow;
                DateTime expired = isPeer ? created.AddHours(validity) : DateTime.MaxValue;

                if (isPeer)
                {
                    AddPeerInvitation(userId, inviteCode, created.Date, expired.Date);
                }
                else
                {
                    using EnterpriseServerContext db = _dbContextFactory.Create();
                    UserInvitationsEntity invitation = db.UserInvitations.FirstOrDefault(i => i.UserId == userId);
                    if (invitation == null)
                    {
                        db.UserInvitations.Add(new UserInvitationsEntity { UserId = userId, InviteCode = inviteCode, CreatedCode = created, ExpiredCode = expired });
                    }
                    else
                    {
                        invitation.InviteCode = inviteCode;
                        invitation.CreatedCode = created;
                        invitation.ExpiredCode = expired;
                    }

                    db.SaveChanges();
                }

                if (selfCreatedUser)
                {
                    int result = SendAccountSelfCreatedInviteLetter(userId, url);
                    if (result >= 0)
                    {
                        ChangeUserStatusInternal(userId, UserStatus.Active);
                        UpdateUserInvitedSetting(userId, "true");
                    }
                    else
                    {
                        _taskManager.WriteError($"Error send Invitation. ErrorCode = {result}");
                    }
                }
                else if (isPeer)
                {
                    SendPeerInvitationLetter(user, userId, url);
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    private void SendPeerInvitationLetter(UserInfo user, int userId, string inviteUrl)
    {
        using (_taskManager.StartTask(UserTaskSource, "SEND_PEER_INVITATION_LETTER", user.UserName))
        {
            try
            {
                var model = PeerInvitationLetterExtension.GetModel(user, inviteUrl, this);
                UpdatePeerPasswordSetting(userId, "true");

                MailTemplateItem template = GetMailTemplate(user.UserId, "PeerInvitationLetter");
                bool isHtmlMail = user.HtmlMail;
                string body = isHtmlMail ? template.HtmlBody : template.TextBody;
                if (string.IsNullOrEmpty(body))
                {
                    _taskManager.WriteWarning("The letter body is empty.");
                    return;
                }

                TemplateHashtable items = model.GetTemplateHashtable(this, _organizationController.Value);
                string subject = _packageController.Value.EvaluateTemplate(template.Subject, items);
                body = _packageController.Value.EvaluateTemplate(body, items);

                _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, subject, body, GetUserGlobalMailCSSSettings(userId), template.Priority, isHtmlMail);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    private static IEnumerable<UserInfoForApproving> SortUsersForApproving(List<UserInfoForApproving> items, string sortColumnWithWay)
    {
        if (string.IsNullOrEmpty(sortColumnWithWay))
            return items.OrderBy(t => t.UserName);

        bool descending = sortColumnWithWay.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase);
        string sortColumn = descending ? sortColumnWithWay.Substring(0, sortColumnWithWay.Length - 5) : sortColumnWithWay;

        Func<UserInfoForApproving, object> key = sortColumn.Trim().ToLowerInvariant() switch
        {
            "createdcode" => t => t.UserInvitation?.CreatedCode,
            "expiredcode" => t => t.UserInvitation?.ExpiredCode,
            _ => t => t.UserName
        };

        return descending ? items.OrderByDescending(key) : items.OrderBy(key);
    }
}
