/*
 * Restores Office data for the package owner's customers' users from the location chosen by
 * SELECTED_ITEM_ID. Any exception, including a missing or non-numeric parameter, is logged. The
 * end marker is written afterwards in every case.
 */
using System;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class CustomersUsersOfficeRestoreTask : SchedulerTask
    {
        public override void DoWork()
        {
            try
            {
                TaskManager.Write("Start CustomersUsersOfficeRestoreTask");

                var task = TaskManager.TopTask;

                // SELECTED_ITEM_ID must exist and parse as an int. Otherwise the call throws and
                // the catch logs it.
                var selectedItemId = int.Parse(task.GetParamValue("SELECTED_ITEM_ID").ToString());

                //check package
                var packageOwner = PackageController.GetPackageOwner(task.PackageId);
                TaskManager.WriteParameter("user", packageOwner.Username);

                // The owner's Id, not the package id, is passed along with the selected item.
                OrganizationController.RestoreCustomersUsersOfficeFromLocation(packageOwner.Id, selectedItemId);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }

            TaskManager.Write("End CustomersUsersOfficeRestoreTask");
        }
    }
}
