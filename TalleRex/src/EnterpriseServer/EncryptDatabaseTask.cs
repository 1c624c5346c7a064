/*
 * Scheduled job that runs a fixed sequence of SecurityDataProvider encryption steps over stored
 * data. The sequence covers system settings, Exchange records, RDS messages, certificates,
 * devices, users, storage spaces, comments and remote AD users, and ends with notes. A log line
 * comes before each step, so the last "Start" message shows which step was running if one throws.
 * There is no catch: an exception stops the sequence and propagates, but the finally block deletes
 * the schedule in every case.
 */
using System;
using TalleRex.CoreEnterpriseServer;


namespace TalleRex.EnterpriseServer
{
    public class EncryptDatabaseTask : SchedulerTask
    {
        private readonly Lazy<ISystemController> _systemController;
        private readonly Lazy<ISchedulerController> _schedulerController;
        private readonly Lazy<ITaskManager> _taskManager;

        public EncryptDatabaseTask(
                                Lazy<ISystemController> systemController,
                                Lazy<ISchedulerController> schedulerController,
                                Lazy<ITaskManager> taskManager)
        {
            _schedulerController = schedulerController;
            _systemController = systemController;
            _taskManager = taskManager;
        }

        public override void DoWork()
        {
            try
            {
                _taskManager.Value.Write("Start EncryptSystemSettings");
                SecurityDataProvider.EncryptSystemSettings();

                _taskManager.Value.Write("Start EncryptExchangeAccountsArchives");
                SecurityDataProvider.EncryptExchangeAccountsArchives();

                _taskManager.Value.Write("Start EncryptExchangeOrganizationSettings");
                SecurityDataProvider.EncryptExchangeOrganizationSettings();

                _taskManager.Value.Write("Start EncryptRDSMessages");
                SecurityDataProvider.EncryptRDSMessages();

                _taskManager.Value.Write("Start EncryptSSLCertificates");
                SecurityDataProvider.EncryptSSLCertificates();

                _taskManager.Value.Write("Start EncryptDevice");
                SecurityDataProvider.EncryptDevice();

                _taskManager.Value.Write("Start EncryptUsers");
                SecurityDataProvider.EncryptUsers();

                _taskManager.Value.Write("Start EncryptStorageSpaces");
                SecurityDataProvider.EncryptStorageSpaces();

                _taskManager.Value.Write("Start EncryptStorageSpaceFolders");
                SecurityDataProvider.EncryptStorageSpaceFolders();

                _taskManager.Value.Write("Start EncryptComments");
                SecurityDataProvider.EncryptComments();

                _taskManager.Value.Write("Start EncryptExchangeAccounts");
                SecurityDataProvider.EncryptExchangeAccounts();

                _taskManager.Value.Write("Start EncryptEmailSecurityRoute");
                SecurityDataProvider.EncryptEmailSecurityRoute();

                _taskManager.Value.Write("Start EncryptRemoteAdUsers");
                SecurityDataProvider.EncryptRemoteAdUsers();

                // The encrypted-fields flag is set to 1 before EncryptNotes runs, so a failure in
                // the notes step leaves the flag already set.
                _taskManager.Value.Write("SetMoreFieldsEncrypted");
                _systemController.Value.SetMoreFieldsEncrypted(1);

                _taskManager.Value.Write("Start EncryptNotes");
                SecurityDataProvider.EncryptNotes();
            }
            finally
            {
                // The schedule is deleted using the top task's schedule id, without checking the
                // schedule type.
                _schedulerController.Value.DeleteSchedule(_taskManager.Value.TopTask.ScheduleId);
            }
        }
    }
}
