/*
 * Runs a user update or a user deletion as a tracked task, either on a new thread or on the
 * calling thread. The caller sets TaskId, User or UserId and, optionally, ThreadUserId and the two
 * organization id arrays before calling. Each run opens a task with TaskManager, logs any
 * exception through WriteError without rethrowing, and completes the task in finally.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer
{
    public class UserAsyncWorker
    {
        /// <summary>
        /// -1 means no principal is set on the running thread.
        /// </summary>
        int threadUserId = -1;

        public int ThreadUserId
        {
            get { return this.threadUserId; }
            set { this.threadUserId = value; }
        }

        private int userId;
        public int UserId
        {
            get { return this.userId; }
            set { this.userId = value; }
        }

        private string taskId;
        public string TaskId
        {
            get { return this.taskId; }
            set { this.taskId = value; }
        }

        private UserInfo user;
        public UserInfo User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        public int[] OrganizationIdsForLeaveO365Users { get; set; }

        public int[] OrganizationIdsForRemovePartnerRelationship { get; set; }

        public void UpdateUserAsync()
        {
            // Returns right away; UpdateUser catches its own exceptions, so nothing reaches the
            // caller.
            Thread thread = new Thread(UpdateUser);
            thread.Start();
        }

        public void UpdateUser()
        {
            try
            {
                TaskManager.StartTask(taskId, "USER", "UPDATE_ASYNC", user.Username, user.UserId);
                // Here the principal is set after the task starts, so the task is opened under the
                // caller's context.
                if (threadUserId != -1)
                    SecurityContext.SetThreadPrincipal(threadUserId);
                UserController.UpdateUser(taskId, user);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        public void DeleteUserAsync(bool deleteSpaceDirectory)
        {
            Thread thread = new Thread(() => DeleteUser(deleteSpaceDirectory));
            thread.Start();
        }

        public void DeleteUser(bool deleteSpaceDirectory)
        {
            try
            {
                // The principal is set first because SecurityContext.User is read later as the
                // acting user for package removal and for DataProvider.DeleteUser.
                if (threadUserId != -1)
                    SecurityContext.SetThreadPrincipal(threadUserId);
                UserInfo user = UserController.GetUserInternally(userId);
                // If the user is not found, the task is labeled with the numeric id.
                TaskManager.StartTask(taskId, "USER", "DELETE", user?.Username ?? userId.ToString(), userId);

                List<PackageInfo> userActivePackages = PackageController.GetMyPackages(userId);
                // Service items of the user's packages are removed synchronously before the user
                // record, and the organization id arrays are passed along for the Office 365
                // steps.
                if (userActivePackages.Count > 0)
                {
                    PackageAsyncWorker deleteWorker = new PackageAsyncWorker();
                    deleteWorker.UserId = SecurityContext.User.UserId;
                    deleteWorker.Packages = userActivePackages;
                    deleteWorker.OrganizationIdsForLeaveO365Users = OrganizationIdsForLeaveO365Users;
                    deleteWorker.OrganizationIdsForRemovePartnerRelationship = OrganizationIdsForRemovePartnerRelationship;
                    deleteWorker.DeletePackagesServiceItems(deleteSpaceDirectory);
                }

                if (Singleton<EcommerceController>.Inst.IsEcommerceCustomer(userId))
                {
                    Singleton<EcommerceDataProvider>.Inst.DeleteAllSubscriptionsDataForUser(userId);
                }

                // Deleting the user record is the last step; an exception in any earlier step
                // skips it.
                DataProvider.DeleteUser(SecurityContext.User.UserId, userId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }
    }
}
