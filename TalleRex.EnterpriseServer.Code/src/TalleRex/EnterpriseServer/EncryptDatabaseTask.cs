/*
 * Runs a fixed sequence of SecurityDataProvider encryption passes over stored data, writing a log
 * line before each one so the task log shows which pass was in progress if one fails. There is no
 * catch: an exception stops the remaining passes and propagates. The finally block still deletes
 * the task's schedule, so the job runs once.
 */
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Code.Common.Controllers;

namespace TalleRex.EnterpriseServer
{
    public class EncryptDatabaseTask : SchedulerTask
    {
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start EncryptSystemSettings");
                // The passes run strictly in this order; each starts only after the previous one
                // has returned.
                SecurityDataProvider.EncryptSystemSettings();
                TaskManager.Write("Start EncryptExchangeAccountsArchives");
                SecurityDataProvider.EncryptExchangeAccountsArchives();
                TaskManager.Write("Start EncryptExchangeOrganizationSettings");
                SecurityDataProvider.EncryptExchangeOrganizationSettings();
                TaskManager.Write("Start EncryptRDSMessages");
                SecurityDataProvider.EncryptRDSMessages();
                TaskManager.Write("Start EncryptSSLCertificates");
                SecurityDataProvider.EncryptSSLCertificates();
                TaskManager.Write("Start EncryptDevice");
                SecurityDataProvider.EncryptDevice();
                TaskManager.Write("Start EncryptUsers");
                SecurityDataProvider.EncryptUsers();
                TaskManager.Write("Start EncryptStorageSpaces");
                SecurityDataProvider.EncryptStorageSpaces();
                TaskManager.Write("Start EncryptStorageSpaceFolders");
                SecurityDataProvider.EncryptStorageSpaceFolders();
                TaskManager.Write("Start EncryptComments");
                SecurityDataProvider.EncryptComments();
                TaskManager.Write("Start EncryptExchangeAccounts");
                SecurityDataProvider.EncryptExchangeAccounts();
                TaskManager.Write("Start EncryptEmailSecurityRoute");
                SecurityDataProvider.EncryptEmailSecurityRoute();
                TaskManager.Write("Start EncryptRemoteAdUsers");
                SecurityDataProvider.EncryptRemoteAdUsers();
                TaskManager.Write("SetMoreFieldsEncrypted");
                // SetMoreFieldsEncrypted(1) is recorded before EncryptNotes runs, so if the notes
                // pass throws, the setting has already been written.
                SystemController.SetMoreFieldsEncrypted(1);
                TaskManager.Write("Start EncryptNotes");
                SecurityDataProvider.EncryptNotes();
            }
            finally
            {
                // Deleting the schedule here makes this a one-shot task whether or not the passes
                // succeed.
                SchedulerController.DeleteSchedule(TaskManager.TopTask.ScheduleId);
            }
        }
    }
}
