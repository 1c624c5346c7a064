using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using UserStatusChangeTaskParameters = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParamters.UserStatusChangeTask;

namespace TalleRex.EnterpriseServer.Code.Users;

// Account status, peers linked to organization users, deleted peers and the images and names
// other parts read.
public partial class UserController
{
    // The system space one-off tasks of the panel itself run in.
    private const int SystemPackageId = 1;

    public int ChangeUserStatus(int userId, UserStatus status)
    {
        return ChangeUserStatus(null, userId, status);
    }

    public int ChangeUserStatus(string taskId, int userId, UserStatus status)
    {
        UserInfo user = GetUserInternally(userId);

        using (_taskManager.StartTask(taskId, UserTaskSource, "CHANGE_STATUS", user.Username, user.UserId))
        {
            try
            {
                var packages = new List<PackageInfo>(_packageController.Value.GetPackages(userId));

                int result = ChangeUserStatusInternal(userId, status);
                if (result < 0)
                    return result;

                foreach (UserInfo peer in GetUserPeers(userId))
                {
                    result = ChangeUserStatusInternal(peer.UserId, status);
                    if (result < 0)
                        return result;
                }

                // Every account below follows, with its peers and spaces.
                foreach (UserInfo childUser in GetUsers(userId, true))
                {
                    packages.AddRange(_packageController.Value.GetPackages(childUser.UserId));

                    foreach (UserInfo peer in GetUserPeers(childUser.UserId))
                    {
                        result = ChangeUserStatusInternal(peer.UserId, status);
                        if (result < 0)
                            return result;
                    }

                    result = ChangeUserStatusInternal(childUser.UserId, status);
                    if (result < 0)
                        return result;
                }

                PackageStatus packageStatus = status switch
                {
                    UserStatus.Cancelled => PackageStatus.Cancelled,
                    UserStatus.Pending => PackageStatus.New,
                    UserStatus.Suspended => PackageStatus.Suspended,
                    _ => PackageStatus.Active
                };

                var azurePolicyParameters = new AzurePolicyParameters(userId, this);

                // Subscriptions are suspended before the spaces and resumed after them.
                if (status == UserStatus.Suspended)
                {
                    ChangeMosSubscriptionsStatus(status, azurePolicyParameters, packages);
                }

                result = _packageController.Value.ChangePackagesStatus(packages, packageStatus, true, false);
                if (result < 0)
                    return result;

                if (status == UserStatus.Active)
                {
                    ChangeMosSubscriptionsStatus(status, azurePolicyParameters, packages);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public int RunChangeUserStatusTask(int userId, UserStatus status)
    {
        // A one-off task of the system space changes the status in the background
        // (UserStatusChangeTask reads both parameters).
        return _schedulerController.Value.CreateOneTimeTask(SystemPackageId, UserStatusChangeTaskParameters.ScheduleTaskId, $"Change status of user {userId}", new[]
        {
            new ScheduleTaskParameterInfo
            {
                DataType = ScheduleTaskParameterType.Integer,
                ParameterId = UserStatusChangeTaskParameters.UserIdParameter,
                ParameterValue = userId.ToString(CultureInfo.InvariantCulture)
            },
            new ScheduleTaskParameterInfo
            {
                DataType = ScheduleTaskParameterType.Integer,
                ParameterId = UserStatusChangeTaskParameters.UserStatusParameter,
                ParameterValue = ((int)status).ToString(CultureInfo.InvariantCulture)
            }
        }, UserStatusChangeTaskParameters.MaximumExecutionTimeInSec);
    }

    public bool IsUserStatusChangeTaskScheduled(int userId)
    {
        return _schedulerController.Value
            .GetSchedulersByTask(UserStatusChangeTaskParameters.ScheduleTaskId, UserStatusChangeTaskParameters.UserIdParameter, userId.ToString(CultureInfo.InvariantCulture))
            .Any();
    }

    public int DeleteUser(int userId, int[] organizationIdsForLeaveO365Users = null, bool deleteSpaceDirectory = true, int[] organizationIdsForRemovePartnerRelationship = null)
    {
        // An account with customers of its own is not deleted.
        if (GetUsers(userId, false).Count > 0)
            return BusinessErrorCodes.ERROR_RESELLER_DELETE_HAS_USERS;

        int[] leaveO365 = organizationIdsForLeaveO365Users ?? new int[0];
        _backgroundController.Value.Start<IUserController>(controller =>
            controller.DeleteUserAsync(null, userId, leaveO365, deleteSpaceDirectory, organizationIdsForRemovePartnerRelationship));

        return 0;
    }

    public int DeleteUserAsync(string taskId, int userId, int[] organizationIdsForLeaveO365Users, bool deleteSpaceDirectory, int[] organizationIdsForRemovePartnerRelationship)
    {
        var worker = new UserAsyncWorker(_apiEnviromentHelper, _securityContext, this, _taskManager, _filesController, _dataProvider,
            _ecommerceController, _spaceFoldersManager, _ecommerceDataProvider, _dbContextFactory, _systemController.Value)
        {
            ThreadUserId = _securityContext.User.UserId,
            UserId = userId,
            TaskId = taskId,
            OrganizationIdsForLeaveO365Users = organizationIdsForLeaveO365Users,
            OrganizationIdsForRemovePartnerRelationship = organizationIdsForRemovePartnerRelationship
        };

        worker.DeleteUser(deleteSpaceDirectory, _securityContext, this, _packageController, _serverController, _organizationController, _dataProvider,
            _passwordsController, _certificatesController, _notesController, _galleryService, _emailSecurityController, _publicLinksController);

        return 0;
    }

    public void BindPeerToOrgUser(int accountId, int? peerId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        ExchangeAccountsEntity account = db.ExchangeAccounts.FirstOrDefault(a => a.AccountID == accountId);
        if (account == null)
            return;

        // One organization user per peer: a link the peer had elsewhere is dropped.
        if (peerId.HasValue)
        {
            foreach (ExchangeAccountsEntity other in db.ExchangeAccounts.Where(a => a.PeerId == peerId && a.AccountID != accountId))
            {
                other.PeerId = null;
            }
        }

        account.PeerId = peerId;
        db.SaveChanges();
    }

    public int[] GetPeerOrgUserIds(int ownerId)
    {
        HashSet<int> peers = GetUserPeers(ownerId).Select(p => p.UserId).ToHashSet();
        return GetAllPeerOrgUserIds().Where(peers.Contains).ToArray();
    }

    public int[] GetAllPeerOrgUserIds()
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.ExchangeAccounts.Where(a => a.PeerId != null).Select(a => a.PeerId.Value).Distinct().ToArray();
    }

    public int? GetLinkedPeerIdByOrgUserAccountId(int accountId)
    {
        using EnterpriseServerContext db = _dbContextFactory.Create();
        return db.ExchangeAccounts.Where(a => a.AccountID == accountId).Select(a => a.PeerId).FirstOrDefault();
    }

    public ExchangeAccount GetLinkedOrgUserByPeerId(int peerId, bool withDecryption = true)
    {
        int accountId;
        int itemId;
        using (EnterpriseServerContext db = _dbContextFactory.Create())
        {
            var link = db.ExchangeAccounts.Where(a => a.PeerId == peerId).Select(a => new { a.AccountID, a.ItemID }).FirstOrDefault();
            if (link == null)
                return null;

            accountId = link.AccountID;
            itemId = link.ItemID;
        }

        return withDecryption
            ? _exchangeServerController.Value.GetAccount(itemId, accountId)
            : ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccount(itemId, accountId));
    }

    public async Task<List<ExchangeAccount>> GetEmployeesIncludedInEmployeeReportFromPartnerOrg()
    {
        string partnerOrgId = _systemController.Value.GetPartnerOrganizationInternal();
        if (string.IsNullOrEmpty(partnerOrgId))
            return new List<ExchangeAccount>();

        int partnerItemId = _dataProvider.GetItemIdByOrganizationId(partnerOrgId);
        IList<int> includedPeers = await GetUserIdsIncludedInEmployeeCheckInReportAsync();

        await using EnterpriseServerContext db = _dbContextFactory.Create();
        List<ExchangeAccountsDecryptedEntity> accounts = await db.ExchangeAccountsDecrypted.AsNoTracking()
            .Where(a => a.ItemID == partnerItemId && a.PeerId != null && includedPeers.Contains(a.PeerId.Value))
            .ToListAsync();

        return accounts.Select(EsMapper.ToExchangeAccount).ToList();
    }

    public DateTime? GetPeerExpirationPasswordDate(int peerId)
    {
        using (_taskManager.StartTask(UserTaskSource, "GET_PEER_EXPIRATION_PASSWORD_DATE"))
        {
            _taskManager.WriteParameter("PEER_ID", peerId);
            try
            {
                string policy = GetUserSettings(peerId, UserSettings.TalleRex_POLICY)[UserSettings.TALLEREX_POLICY_PASSWORD_POLICY];
                if (string.IsNullOrEmpty(policy))
                    return null;

                int passwordAge = UserPasswordPolicyHelper.GetPartsValueSafe(policy.Split(';'), UserPasswordPolicyHelper.MaxAgeIndex, -1);

                UserSettings neverExpires = GetUserSettings(peerId, UserSettings.PASSWORD_NEVER_EXPIRES);
                if (neverExpires?.SettingsArray != null && neverExpires.GetBool(UserSettings.PASSWORD_NEVER_EXPIRES))
                    return DateTime.MaxValue;

                return GetUser(peerId)?.PasswordChanged?.AddDays(passwordAge);
            }
            catch (Exception ex)
            {
                throw _taskManager.WriteError(ex);
            }
        }
    }

    public ResultObject SendPeerResetNotification(int peerId, string reason, string contactTo, bool sendAsEmail, string baseUrl)
    {
        var res = new ResultObject { IsSuccess = true };
        using (_taskManager.StartTask(UserTaskSource, "SEND_PEER_RESET_PASSWORD_NOTIFICATION"))
        {
            _taskManager.WriteParameter("PEER_ID", peerId);
            _taskManager.WriteParameter("REASON", reason);
            _taskManager.WriteParameter("CONTACT_TO", contactTo);
            _taskManager.WriteParameter("SEND_AS_EMAIL", sendAsEmail);
            try
            {
                UserInfoInternal peer = GetUser(peerId) ?? throw new Exception($"Peer with id = {peerId} not found.");

                ChangeUserPassword(peerId, GeneratePassword(), null, false);
                UpdatePeerPasswordSetting(peer.UserId, "true");

                // The reset link signs the peer in with its link code to choose a new password.
                string url = baseUrl + Uri.EscapeDataString(CreateLinkCode(peerId));

                MailTemplateItem template = GetMailTemplate(SecurityContext.AdminId, "UserPeerPasswordResetLetter");
                var model = new UserPasswordLetter { PasswordResetLink = url, ShowPasswordResetLink = sendAsEmail };
                var items = model.GetTemplateHashtable(this, _organizationController.Value);
                items["user"] = peer;
                items.AddProviderTitle(peer.Id);
                items.AddLogoUrl(peer.Id);

                if (sendAsEmail)
                {
                    bool isHtmlMail = peer.HtmlMail;
                    string body = _packageController.Value.EvaluateTemplate(isHtmlMail ? template.HtmlBody : template.TextBody, items);
                    int result = _mailHelper.Value.SendMessage(template.From, contactTo, template.Subject, body, GetUserGlobalMailCSSSettings(peer.Id), isHtmlMail);
                    if (result != 0)
                        throw new Exception($"Send email finished with error. Error code - {result}");
                }
                else
                {
                    // The account's country applies only to its own mobile phone.
                    string country = contactTo == peer.SecondaryPhone ? peer.Country : null;
                    SendSms(contactTo, _packageController.Value.EvaluateTemplate(template.SmsBody, items), country);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                res.AddError("", ex);
                res.IsSuccess = false;
            }
        }

        return res;
    }

    public string GetUserImage(int userId)
    {
        UserInfoInternal user = GetUser(userId);
        return GetImageSource(user?.ThumbnailFileId);
    }

    public string GetCurrentUserImage()
    {
        return GetUserImage(_securityContext.User.UserId);
    }

    public async Task<List<Providers.Base.Users.DeletedPeer>> GetDeletedPeers()
    {
        await using EnterpriseServerContext db = _dbContextFactory.Create();
        List<DeletedPeersEntity> rows = await db.DeletedPeers.AsNoTracking().ToListAsync();

        // Names and address are stored encrypted (UserAsyncWorker writes them).
        return rows.Select(r => new Providers.Base.Users.DeletedPeer
        {
            Id = r.Id,
            PeerId = r.PeerId,
            AccountId = r.AccountId,
            Identifier = r.Identifier,
            Email = CryptoUtils.Decrypt(r.Email, _systemController.Value),
            FirstName = CryptoUtils.Decrypt(r.FirstName, _systemController.Value),
            LastName = CryptoUtils.Decrypt(r.LastName, _systemController.Value),
            DeletedDate = r.DeletedDate
        }).ToList();
    }

    public Task<string> GetUserFirstNameByEmailAsync(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return Task.FromResult<string>(null);

        UserInfoInternal user = GetUser(_dataProvider.GetUserByEmail(SecurityContext.AdminId, email));
        return Task.FromResult(string.IsNullOrWhiteSpace(user?.FirstName) ? null : user.FirstName);
    }

    public Task<string> GeneratePeerUsernameForOrgUser(int accountId, int orgItemId)
    {
        ExchangeAccount account = _exchangeServerController.Value.GetAccount(orgItemId, accountId);
        if (account == null)
            throw new Exception($"Account {accountId} not found in organization {orgItemId}");

        var organization = _organizationController.Value.GetOrganization(orgItemId);
        string[] names = (account.DisplayName ?? string.Empty).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);

        return new PeerUsernameGenerator(this).GenerateUniqueUsernameAsync(
            names.Length > 0 ? names[0] : null,
            names.Length > 1 ? names[1] : null,
            organization?.OrganizationId,
            organization?.Id ?? orgItemId);
    }

    private string GetImageSource(int? fileId)
    {
        if (!(fileId > 0))
            return null;

        var file = _ecommerceController.Value.GetFile(fileId.Value);
        return file == null ? null : "data:image/" + global::System.IO.Path.GetExtension(file.Name) + ";base64, " + file.Base64;
    }

    private int ChangeUserStatusInternal(int userId, UserStatus status)
    {
        UserInfo user = GetUser(userId);
        if (user != null && user.Status != status)
        {
            user.Status = status;
            UpdateUserInternal(user, false);
        }

        return 0;
    }

    private void ChangeMosSubscriptionsStatus(UserStatus status, AzurePolicyParameters azurePolicyParameters, List<PackageInfo> packages)
    {
        if (azurePolicyParameters.PartnerType != CloudSolutionPartnerType.Direct)
            return;

        try
        {
            if (status == UserStatus.Suspended)
                _microsoftOnlineServicesController.Value.SuspendMicrosoftOnlineSubscriptions(packages);
            else if (status == UserStatus.Active)
                _microsoftOnlineServicesController.Value.ResumeMicrosoftOnlineSubscriptions(packages);
        }
        catch (Exception e) when (e.Message.Contains("There exists no reseller relationship between the partner and customer"))
        {
            _taskManager.WriteError(e);
        }
    }
}
