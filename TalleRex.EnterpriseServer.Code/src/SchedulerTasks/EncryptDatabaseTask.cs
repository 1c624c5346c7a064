/*
 * Runs a fixed sequence of encryption passes over stored data through the security data provider,
 * then converts secrets at rest and calls SetMoreFieldsEncrypted(1) on the system controller. Each
 * pass is preceded by a log line, so the task log shows which pass was running when a run stopped.
 * There is no catch block: an exception from any pass skips every later pass and the final flag
 * update, then propagates to the caller once the finally block has run. The one-time schedule is
 * deleted in that finally block on both success and failure.
 */
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public class EncryptDatabaseTask : SchedulerTask
    {
        public const string TASK_ID = "SCHEDULE_TASK_ENCRYPT_DATABASE";

        private readonly Defer<ISchedulerController> _schedulerController;
        private readonly Defer<ISystemController> _systemController;
        private readonly ITaskManager _taskManager;
        private readonly SecurityDataProvider _securityDataProvider;
        private readonly SecretsAtRestConverter _secretsConverter;

        public EncryptDatabaseTask(
            Defer<ISystemController> systemController,
            Defer<ISchedulerController> schedulerController,
            ITaskManager taskManager,
            SecurityDataProvider securityDataProvider,
            SecretsAtRestConverter secretsConverter)
        {
            _schedulerController = schedulerController;
            _systemController = systemController;
            _taskManager = taskManager;
            _securityDataProvider = securityDataProvider;
            _secretsConverter = secretsConverter;
        }

        public override async Task DoWorkAsync()
        {
            // Awaiting an already completed task continues synchronously, so the whole body runs
            // synchronously inside this async override.
            await Task.CompletedTask;

            try
            {
                _taskManager.Write("Start EncryptSystemSettings");
                _securityDataProvider.EncryptSystemSettings();
                _taskManager.Write("Start EncryptExchangeAccountsArchives");
                _securityDataProvider.EncryptExchangeAccountsArchives();
                _taskManager.Write("Start EncryptExchangeOrganizationSettings");
                _securityDataProvider.EncryptExchangeOrganizationSettings();
                _taskManager.Write("Start EncryptRDSMessages");
                _securityDataProvider.EncryptRDSMessages();
                _taskManager.Write("Start EncryptSSLCertificates");
                _securityDataProvider.EncryptSSLCertificates();
                _taskManager.Write("Start EncryptDevice");
                _securityDataProvider.EncryptDevice();
                _taskManager.Write("Start EncryptUsers");
                _securityDataProvider.EncryptUsers();
                _taskManager.Write("Start EncryptStorageSpaces");
                _securityDataProvider.EncryptStorageSpaces();
                _taskManager.Write("Start EncryptStorageSpaceFolders");
                _securityDataProvider.EncryptStorageSpaceFolders();
                _taskManager.Write("Start EncryptComments");
                _securityDataProvider.EncryptComments();
                _taskManager.Write("Start EncryptExchangeAccounts");
                _securityDataProvider.EncryptExchangeAccounts();
                _taskManager.Write("Start EncryptEmailSecurityRoute");
                _securityDataProvider.EncryptEmailSecurityRoute();
                _taskManager.Write("Start EncryptRemoteAdUsers");
                _securityDataProvider.EncryptRemoteAdUsers();
                _taskManager.Write("Start EncryptNotes");
                _securityDataProvider.EncryptNotes();
                // The converter's result is logged through its ToString output rather than
                // inspected here.
                _taskManager.Write("Start EncryptSecretsAtRest");
                _taskManager.Write(_secretsConverter.Convert().ToString());
                // Reached only when every pass above has returned without throwing, so the flag is
                // set only after a complete run.
                _taskManager.Write("SetMoreFieldsEncrypted");
                _systemController.Value.SetMoreFieldsEncrypted(1);
            }
            finally
            {
                // Runs whether the passes succeed or throw, so a failed run still removes its
                // schedule.
                _taskManager.TryDeleteOneTimeSchedule(_taskManager.TopTask);
            }
        }
    }
}
