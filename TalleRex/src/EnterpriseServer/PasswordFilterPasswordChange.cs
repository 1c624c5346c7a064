/*
 * Works through stored password change requests, setting each account's password through the
 * Microsoft Online Services controller. A request whose set call does not report success is added
 * again with the same password, and one that succeeds is deleted. An exception while handling one
 * request ends DoWork and leaves the remaining requests untouched.
 */
using System;
using TalleRex.CoreEnterpriseServer;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class PasswordFilterPasswordChange : SchedulerTask
    {
        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Lazy<ITaskManager> _taskManager;

        public PasswordFilterPasswordChange(Lazy<IOrganizationController> organizationController,
                                            Lazy<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
                                            Lazy<ITaskManager> taskManager)
        {
            _organizationController = organizationController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            BackgroundTask topTask = _taskManager.Value.TopTask;

            var requests = _organizationController.Value.GetAllExchangeAccountsPasswordChangeRequests();
            foreach (var request in requests)
            {
                var user = _organizationController.Value.GetAccount(request.ItemId, request.AccountId, true);
                // The password comes from the stored request, while the principal name and object
                // id come from the freshly loaded account.
                if (!_microsoftOnlineServicesController.Value.SetO365CustomerPassword(request.ItemId, user.UserPrincipalName, request.Password, user.AzureObjectId, true).IsSuccess)
                {
                    // Stores the request again under the loaded account's ids so it stays pending.
                    _organizationController.Value.AddExchangeAccountPasswordChangeRequest(user.ItemId, user.AccountId, request.Password);
                }
                else
                {
                    _organizationController.Value.DeleteExchangeAccountPasswordChangeRequest(user.ItemId, user.AccountId);
                }
            }
        }
    }
}
