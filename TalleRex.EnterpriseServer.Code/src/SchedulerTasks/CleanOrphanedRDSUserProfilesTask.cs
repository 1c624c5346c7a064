/*
 * Removes empty user profile folders from the Remote Desktop session host servers known to a named
 * connection broker. The broker name comes from the SERVER_NAME parameter and is looked up in the
 * server records. A missing name or an unknown server produces a warning and ends the run. The
 * command runs through an operating system proxy initialised for that broker's server id, and the
 * command's returned output is written to the task log.
 */
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class CleanOrphanedRDSUserProfilesTask : SchedulerTask
    {
        private readonly Defer<ApiEnviromentHelper> _apiEnviromentHelper;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IServerController> _serverController;
        private readonly ITaskManager _taskManager;

        public CleanOrphanedRDSUserProfilesTask(
            ITaskManager taskManager,
            Defer<IServerController> serverController,
            Defer<ApiEnviromentHelper> apiEnviromentHelper,
            Defer<IMailHelper> mailHelper,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController)
        {
            _mailHelper = mailHelper;
            _apiEnviromentHelper = apiEnviromentHelper;
            _serverController = serverController;
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

        public override async Task DoWorkAsync()
        {
            await Task.CompletedTask;
            var serviceName = (string)_taskManager.TopTask.GetParamValue("SERVER_NAME");
            var fileName = "powershell.exe";
            // PowerShell lists every server with the RDS-RD-SERVER role and enumerates each one's
            // Users folder over the C$ administrative share. It recursively deletes only those
            // folders for which Get-ChildItem -Force, which includes hidden items, returns
            // nothing.
            var arguments = "Import-Module RemoteDesktop; Get-RDServer -Role \"RDS-RD-SERVER\" | ForEach-Object { Get-ChildItem -Path \"\\\\$($_.Server)\\c$\\Users\" | ForEach-Object { if (![bool](Get-ChildItem $_.FullName -Force)) {Remove-Item -Path $_.FullName -Force -Recurse -Verbose} } }";

            if (string.IsNullOrEmpty(serviceName))
            {
                _taskManager.WriteWarning("Specify 'Connection Broker Name' task parameter");
                return;
            }

            _taskManager.Write($"Task run on Connection Broker '{serviceName}'");

            // Deferred dependencies are resolved through Value only at this point, after the name
            // check has passed.
            var connectionBrokerServer = _serverController.Value.GetServerByName(serviceName);
            if (connectionBrokerServer == null)
            {
                _taskManager.WriteWarning($"Connection Broker with the name '{serviceName}' was not found");
                return;
            }

            var operatingSystemProxy = new OperatingSystemProxy();
            // Initialisation ties the proxy to the broker's server id and has to happen before
            // Execute is called.
            ServiceProviderHelper.ServerInit(_apiEnviromentHelper.Value, _serverController.Value, operatingSystemProxy, connectionBrokerServer.ServerId);

            _taskManager.Write(operatingSystemProxy.Execute(fileName, arguments, null, false));
        }
    }
}
