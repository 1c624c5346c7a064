/*
 * Hosts the storage volume list and sends its row commands, add button and import results to the
 * storage service or to the add and edit pages. On first load it warns and hides the list when S2D
 * is not enabled. Deletions run in place and show their result in the message box, while add and
 * edit leave the page by redirect.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ResultObjects;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.Common;

namespace TalleRex.Portal.StorageSpaces
{
    public class StorageVolumeList : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.UpdatePanel messageBoxPanel;
        protected SimpleMessageBox messageBox;
        protected CynedexDataTable TableStorageVolumeList;
        protected Localize Localize1;
        protected SimpleButton btnAddStoragSpace;
        protected StorageVolumeImport VolumeImport;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The check runs only on first load, so a postback neither repeats the warning nor
            // changes the list's visibility again.
            if (!IsPostBack && !EnterpriseStorageHelper.S2DEnabled())
            {
                messageBox.ShowWarningMessage("STORAGE_VOLUME_NOT_SUPPORTED");
                TableStorageVolumeList.Visible = false;
            }
        }

        protected void gvStorageSpaces_RowCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                // Starts as a failure, so a command argument that is not an integer still shows a
                // removal error without calling the service.
                var result = new ResultObject { IsSuccess = false };
                int volumeId;
                if (int.TryParse(e.CommandArgument.ToString(), out volumeId))
                {
                    result = ES.Services.StorageSpaces.RemoveStorageVolume(volumeId);
                }

                messageBox.ShowMessage(result, "STORAGE_VOLUME_REMOVE");
            }
            else if (e.CommandName == "EditStorageVolume")
            {
                EditStorageVolume(e.CommandArgument.ToString());
            }
        }

        protected void btnAddStoragSpace_Click(object sender, EventArgs e)
        {
            // Opens the add page with a volume id of -1 under the add_storage_volume control key.
            Response.Redirect(EditUrl("StorageVolumeId", "-1", "add_storage_volume"));
        }

        private void EditStorageVolume(string volumeId)
        {
            Response.Redirect(EditUrl("StorageVolumeId", volumeId, "edit_storage_volume"));
        }

        /// <summary>
        /// Maps the import message type to the matching message box style. Information is shown as
        /// success, and any other type throws.
        /// </summary>
        protected void VolumeImport_OnImportFinished(object sender, MessageEventArgs e)
        {
            switch (e.Type)
            {
                case MessageBoxType.Information:
                    messageBox.ShowSuccessMessage(e.Message);
                    break;
                case MessageBoxType.Warning:
                    messageBox.ShowWarningMessage(e.Message);
                    break;
                case MessageBoxType.Error:
                    messageBox.ShowErrorMessage(e.Message, e.Exception);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
