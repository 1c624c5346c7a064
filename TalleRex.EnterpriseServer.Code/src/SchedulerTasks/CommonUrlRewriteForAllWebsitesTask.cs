/*
 * Applies one set of URL rewrite rules, given as JSON in a task parameter, to every website of
 * every package owned by users with the User role under the task's user. DoWorkAsync deserializes
 * the rules once, then walks customers and their packages. SetCommonUrlRewriteRules pushes the
 * same rules to each site through that site's web server. An exception other than cancellation is
 * logged and ends the whole run, so sites after the failing one are left unchanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WebServers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Web;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CommonUrlRewriteForAllWebsitesTask : SchedulerTask
    {
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IWebServerController> _webServerController;

        public CommonUrlRewriteForAllWebsitesTask(ITaskManager taskManager, Defer<IUserController> userController,
            Defer<IPackageController> packageController, Defer<IWebServerController> webServerController)
        {
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _webServerController = webServerController;
        }

        public override async Task DoWorkAsync()
        {
            // Keeps the method async; the actual work below runs synchronously.
            await Task.CompletedTask;

            _taskManager.Write("Start Common UrlRewrite rules for all websites");

            try
            {
                _taskManager.Write("Getting UrlRewrite rules");

                var topTask = _taskManager.TopTask;

                var rulesJson = ScheduleTaskParamters.CommonUrlRewriteForAllWebsitesTask.RulesJson;
                // The rules are deserialized once, and the same array is sent to every website.
                var rules =
                    JsonConvert.DeserializeObject<UrlRewriteRule[]>(
                        ScheduleTaskParametersHelper.GetStringParameter(topTask, rulesJson, _taskManager));

                _taskManager.Write("Getting all customers");

                // Only users whose role is User are processed; all other roles are skipped.
                var customers = _userController.Value.GetUsers(topTask.UserId, true, false, false)
                    .Where(user => user.Role == UserRole.User);

                foreach (var customer in customers)
                {
                    _taskManager.Write("Customer: " + customer.Username);

                    var packages = _packageController.Value.GetPackages(customer.UserId);

                    foreach (var package in packages)
                    {
                        _taskManager.Write("Package: " + package.PackageName);

                        SetCommonUrlRewriteRules(package.PackageId, rules);
                    }
                }
            }
            catch (OperationCanceledException exception)
            {
                _taskManager.WriteError(exception);
                throw;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception);
            }
        }

        /// <summary>
        /// Looks up the package's WebSite items, and sets the rules on each site through the web
        /// server of that item's service.
        /// </summary>
        private void SetCommonUrlRewriteRules(int packageId, UrlRewriteRule[] rules)
        {
            var websites = _packageController.Value.GetPackageItemsByType(packageId, typeof(WebSite), false);

            foreach (var service in websites)
            {
                _taskManager.Write("Website: " + service.Name);

                var server = _webServerController.Value.GetWebServer(service.ServiceId);

                // The virtual directory carries only the site name and the rules, and the site is
                // identified by its name on the server.
                var wdp = new WebVirtualDirectory
                {
                    Name = service.Name,
                    UrlRewriteRules = rules
                };

                server.SetCommonUrlRewriteRules(wdp);
            }
        }
    }
}
