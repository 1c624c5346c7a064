/*
 * Deletes a user as a background task. The caller sets `UserId`, `TaskId` and optionally
 * `ThreadUserId` and the organization ID arrays, then calls `DeleteUser`. That method runs under
 * an impersonated user and first hands the user's packages to a `PackageAsyncWorker` to delete
 * their service items. It then removes ecommerce subscriptions, documentation data, albums and
 * public links, records a deleted-peer entry, and deletes the user row. Failures mark the user
 * `DeleteError` and are written to the task log instead of being thrown.
 */
using System.Globalization;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Certificate;
using TalleRex.EnterpriseServer.Code.Documentation.Gallery;
using TalleRex.EnterpriseServer.Code.Documentation.Notes;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.PublicLinks;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.Users;

public class UserAsyncWorker
{
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    private readonly IDataProvider _dataProvider;
    private readonly Defer<IEcommerceController> _ecommerceController;
    private readonly Defer<IFilesController> _filesController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<IOrganizationFoldersManager> _spaceFoldersManager;
    private readonly EcommerceDataProvider _ecommerceDataProvider;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly ISystemController _systemController;
    private readonly ITaskManager _taskManager;
    private readonly IUserController _userController;

    public UserAsyncWorker(ApiEnviromentHelper apiEnviromentHelper, SecurityContext securityContext,
        IUserController userController, ITaskManager taskManager, Defer<IFilesController> filesController,
        IDataProvider dataProvider, Defer<IEcommerceController> ecommerceController,
        Defer<IOrganizationFoldersManager> spaceFoldersManager, EcommerceDataProvider ecommerceDataProvider,
        IDbContextFactory dbContextFactory, ISystemController systemController)
    {
        _ecommerceController = ecommerceController;
        _spaceFoldersManager = spaceFoldersManager;
        _ecommerceDataProvider = ecommerceDataProvider;
        _dbContextFactory = dbContextFactory;
        _systemController = systemController;
        _apiEnviromentHelper = apiEnviromentHelper;
        _dataProvider = dataProvider;
        _securityContext = securityContext;
        _userController = userController;
        _taskManager = taskManager;
        _filesController = filesController;
    }

    /// <summary>
    /// -1 means "not set": `DeleteUser` then acts as the current security context user.
    /// </summary>
    public int ThreadUserId { get; set; } = -1;
    public int UserId { get; set; }
    public string TaskId { get; set; }
    public UserInfo User { get; set; }
    /// <summary>
    /// This array and the next are passed unchanged to the `PackageAsyncWorker` that deletes the
    /// user's packages.
    /// </summary>
    public int[] OrganizationIdsForLeaveO365Users { get; set; }
    public int[] OrganizationIdsForRemovePartnerRelationship { get; set; }

    /// <summary>
    /// Most collaborators arrive as parameters. `_ecommerceController`, `_ecommerceDataProvider`,
    /// `_dataProvider`, `_userController` and `_taskManager` come from the constructor.
    /// </summary>
    public void DeleteUser(bool deleteSpaceDirectory, SecurityContext securityContext, IUserController userController,
        Defer<IPackageController> packageController, Defer<IServerController> serverController,
        Defer<IOrganizationController> organizationController, IDataProvider dataProvider,
        Defer<IPasswordsController> passwordController, Defer<ICertificatesController> certificateController,
        Defer<INotesController> noteController, Defer<IGalleryService> galleryService,
        Defer<IEmailSecurityController> emailSecurityController, Defer<IPublicLinksController> publicLinksController)
    {
        try
        {
            // The outer catch covers failures before the task's own handler runs, such as in
            // `ExecuteBehalf` or `StartTask`. Those are only logged, and the user status is left
            // unchanged.
            securityContext.ExecuteBehalf(ThreadUserId == -1 ? securityContext.User.UserId : ThreadUserId, () =>
            {
                UserInfo user = userController.GetUserInternally(UserId);

                // `user` can be null here, in which case the task is named by the ID in invariant
                // culture (for example "42").
                using (RunningBackgroundTask task = _taskManager.StartTask(TaskId, "USER", "DELETE",
                           user?.Username ?? UserId.ToString(CultureInfo.InvariantCulture), UserId))
                {
                    try
                    {
                        List<PackageInfo> myPackages = packageController.Value.GetMyPackages(UserId);

                        if (myPackages.Count > 0)
                        {
                            // The package worker's `ThreadUserId` comes from the injected
                            // `_securityContext`, not the `securityContext` parameter.
                            var packageWorker = new PackageAsyncWorker(_apiEnviromentHelper, _taskManager,
                                _filesController, serverController,
                                _spaceFoldersManager, _dbContextFactory)
                            {
                                ThreadUserId = _securityContext.User.UserId,
                                Packages = myPackages,
                                OrganizationIdsForLeaveO365Users = OrganizationIdsForLeaveO365Users,
                                OrganizationIdsForRemovePartnerRelationship =
                                    OrganizationIdsForRemovePartnerRelationship
                            };
                            packageWorker.DeletePackagesServiceItems(deleteSpaceDirectory, securityContext,
                                packageController, serverController, organizationController, dataProvider,
                                emailSecurityController);
                        }

                        if (_ecommerceController.Value.IsEcommerceCustomer(UserId))
                        {
                            _ecommerceDataProvider.DeleteAllSubscriptionsDataForUser(UserId);
                        }

                        // The pattern is true only for a non-null user whose `IsPeer` is false, so
                        // passwords, certificates and notes are skipped for peers and for a null
                        // user.
                        if (user is { IsPeer: false })
                        {
                            passwordController.Value.DeleteAllUserPasswords(UserId);
                            certificateController.Value.DeleteAllUserCertificates(UserId);
                            noteController.Value.DeleteAllUserNotes(UserId);
                        }

                        galleryService.Value.DeleteAllUserAlbums(UserId);
                        publicLinksController.Value.DeleteAllUserPublicLinks(UserId);

                        // This call runs before the user row is deleted. It catches and logs its
                        // own failures, so they don't stop the deletion.
                        SaveDeletedPeerInfo(user);

                        _dataProvider.DeleteUser(securityContext.User.UserId, UserId);
                    }
                    catch (Exception ex)
                    {
                        // Any failing step lands here. The user is marked `DeleteError`, and this
                        // catch does not roll back the steps already completed.
                        _userController.ChangeUserStatus(UserId, UserStatus.DeleteError);
                        _taskManager.WriteError(ex);
                    }
                }
            });
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
    }

    /// <summary>
    /// Keeps an encrypted record of a deleted peer in `DeletedPeers` and moves the peer's check-in
    /// history onto that record. It does nothing for non-peers.
    /// </summary>
    private void SaveDeletedPeerInfo(UserInfo user)
    {
        try
        {
            if (!user.IsPeer)
                return;

            using EnterpriseServerContext db = _dbContextFactory.Create();
            // An existing entry is reused, so running the deletion again doesn't create a second
            // `DeletedPeers` row for the same peer.
            DeletedPeersEntity deletedPeerEntity = db.DeletedPeers.FirstOrDefault(dp => dp.PeerId == user.UserId);

            if (deletedPeerEntity == null)
            {
                // With no Exchange account, `AccountId` becomes 0 and the email falls back from
                // the user principal name to `user.Email`.
                ExchangeAccountsEntity? exchangeAccountEntity =
                    db.ExchangeAccounts.FirstOrDefault(x => x.PeerId == user.UserId);
                deletedPeerEntity = new DeletedPeersEntity
                {
                    PeerId = user.UserId,
                    AccountId = exchangeAccountEntity?.AccountID ?? 0,
                    Identifier = user.Username ?? user.UserId.ToString(),
                    Email = CryptoUtils.Encrypt(exchangeAccountEntity?.UserPrincipalName ?? user.Email, _systemController) ?? string.Empty,
                    FirstName = CryptoUtils.Encrypt(user.FirstName, _systemController) ?? string.Empty,
                    LastName = CryptoUtils.Encrypt(user.LastName, _systemController) ?? string.Empty,
                    DeletedDate = DateTime.UtcNow
                };

                db.DeletedPeers.Add(deletedPeerEntity);
                // The row is saved immediately so it has an `Id` before the check-in records below
                // point at it.
                db.SaveChanges();
            }

            List<CheckInHistoryEntity> checkInRecords = db.CheckInHistory
                .Where(ch => ch.EditorId == user.UserId)
                .ToList();

            foreach (CheckInHistoryEntity record in checkInRecords)
            {
                // Each record keeps its link to the editor through `DeletedEditorId`, and
                // `EditorId` is cleared.
                record.DeletedEditorId = deletedPeerEntity.Id;
                record.EditorId = null;
            }

            // A second save and a log entry happen only when some records were changed.
            if (checkInRecords.Any())
            {
                db.SaveChanges();
                _taskManager.WriteParameter($"Updated {checkInRecords.Count} CheckInHistory records for deleted peer {user.UserId}", DateTime.UtcNow);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged with a message and not rethrown, so the caller continues.
            _taskManager.WriteError(ex, "Failed to save deleted peer information");
        }
    }
}
