/*
 * Deletes one user in the background. It optionally takes on a caller's identity, opens a task
 * record, removes the service items of every package the user owns through a PackageAsyncWorker,
 * clears ecommerce subscription data for ecommerce customers, then deletes the user record.
 * DeleteUser reads UserId, TaskId, ThreadUserId and the two organization id arrays from fields, so
 * set them before calling it. Any exception is written to the task log instead of being rethrown,
 * and CompleteTask runs afterwards in every case.
 */
using System;
using System.Collections.Generic;
using TalleRex.CoreEnterpriseServer;
using System.Net.Mail;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.CoreEsToServerProxy;

namespace TalleRex.EnterpriseServer
{
    public class UserAsyncWorker
    {
        public int ThreadUserId
        {
            get => threadUserId;
            set => threadUserId = value;
        }

        int userId;
        string taskId;
        UserInfo user;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IFilesController> _filesController;
        private readonly Lazy<IBelnetiaController> _belnetiaController;
        private readonly IUserController _userController;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<IEcommerceController> _ecommerceController;
        private readonly Lazy<IOrganizationFoldersManager> _spaceFoldersManager;
        /// <summary>
        /// -1 means no thread principal is applied. Any other value becomes the thread principal
        /// before DeleteUser does any work.
        /// </summary>
        private int threadUserId = -1;
        private readonly ApiEnviromentHelper _apiEnviromentHelper;

        public int UserId
        {
            get { return this.userId; }
            set { this.userId = value; }
        }

        public UserInfo User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        public string TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

        /// <summary>
        /// Not read here except to hand it unchanged to the package worker during package deletion.
        /// </summary>
        public int[] OrganizationIdsForLeaveO365Users { get; set; }

        /// <summary>
        /// Also handed unchanged to the package worker; this class does nothing else with it.
        /// </summary>
        public int[] OrganizationIdsForRemovePartnerRelationship { get; set; }

        public UserAsyncWorker(ApiEnviromentHelper apiEnviromentHelper,Lazy<SecurityContext> securityContext, IUserController userController,Lazy<ITaskManager> taskManager,
            Lazy<IFilesController> filesController, Lazy<IDataProvider> dataProvider, Lazy<IBelnetiaController> belnetiaController, Lazy<IEcommerceController> ecommerceController,
            Lazy<IOrganizationFoldersManager> spaceFoldersManager)
        {
            _ecommerceController = ecommerceController;
            _spaceFoldersManager = spaceFoldersManager;
            _belnetiaController = belnetiaController;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _userController = userController;
            _taskManager = taskManager;
            _filesController = filesController;
        }

        /// <summary>
        /// The principal, the package lookup and package deletion use the passed-in securityContext
        /// and controllers. The ecommerce check and the final user deletion go through the injected
        /// fields.
        /// </summary>
        public void DeleteUser(bool deleteSpaceDirectory,Lazy<SecurityContext> securityContext,IUserController userController,
            Lazy<IPackageController> packageController,Lazy<IServerController> serverController,Lazy<IOrganizationController> organizationController,Lazy<IDataProvider> dataProvider)
        {
            try
            {
                if (threadUserId != -1)
                {
                    securityContext.Value.SetThreadPrincipal(threadUserId, true);
                }

                UserInfo user = userController.GetUserInternally(userId);

                // If the user lookup returns null, the task is labelled with the numeric id
                // instead, so a missing user 42 gives "42".
                _taskManager.Value.StartTask(taskId, "USER", "DELETE", user?.Username ?? userId.ToString(), userId);

                // get packages
                List<PackageInfo> packages = packageController.Value.GetMyPackages(userId);
                // Skipped when the user owns no packages, so no package worker is created.
                if (packages.Count > 0)
                {
                    PackageAsyncWorker packageAsyncWorker =
                        new PackageAsyncWorker(_apiEnviromentHelper, _taskManager,_filesController,serverController,_belnetiaController,_spaceFoldersManager);
                    // The package worker gets the acting user's id from the current security
                    // context, not the id of the user being deleted.
                    packageAsyncWorker.UserId = securityContext.Value.User.UserId;
                    packageAsyncWorker.Packages = packages;
                    packageAsyncWorker.OrganizationIdsForLeaveO365Users = OrganizationIdsForLeaveO365Users;
                    packageAsyncWorker.OrganizationIdsForRemovePartnerRelationship = OrganizationIdsForRemovePartnerRelationship;

                    packageAsyncWorker.DeletePackagesServiceItems(deleteSpaceDirectory,securityContext,packageController,serverController,organizationController,dataProvider);
                }

                if (_ecommerceController.Value.IsEcommerceCustomer(userId))
                {
                    Singleton<EcommerceDataProvider>.Inst.DeleteAllSubscriptionsDataForUser(userId);
                }

                //delete user
                _dataProvider.Value.DeleteUser(securityContext.Value.User.UserId, userId);
            }
            catch (Exception ex)
            {
                // The error is swallowed here, so callers learn of a failure only through the task
                // log.
                _taskManager.Value.WriteError(ex);
            }
            finally
            {
                // Runs after both success and failure, so the task record is closed either way.
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
