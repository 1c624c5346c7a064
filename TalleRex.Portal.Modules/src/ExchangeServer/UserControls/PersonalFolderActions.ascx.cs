using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    /// <summary>
    /// The action list of the personal folders grid (EnterpriseStoragePersonalFolders): the
    /// PersonalFolderTypes actions over the checked accounts' personal folders. SetDriveMap maps each folder to the
    /// chosen drive letter (esCynedexCloudFolders CreateMappedDrive, the folder's name as its label, as the create
    /// forms map a new personal folder); MakeShared turns each into a shared folder (MakeFolderShared). The outcome
    /// goes to the grid through ActionFinished.
    /// </summary>
    public partial class PersonalFolderActions : ActionListControlBase<PersonalFolderTypes, int>
    {
        public event MessageEventHandler ActionFinished;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlFolderActions.Items.Clear();
                ddlFolderActions.Items.Add(new ListItem("Actions", PersonalFolderTypes.None.ToString()));
                ddlFolderActions.Items.Add(new ListItem("Set Drive Map", PersonalFolderTypes.SetDriveMap.ToString()));
                ddlFolderActions.Items.Add(new ListItem("Make Shared", PersonalFolderTypes.MakeShared.ToString()));
            }
        }

        protected override ListItemCollection Items => ddlFolderActions.Items;

        protected override string SelectedValue => ddlFolderActions.SelectedValue;

        public override void ResetSelection()
        {
            ddlFolderActions.ClearSelection();
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            if (SelectedAction == PersonalFolderTypes.None)
                return;
            var ids = Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, CheckboxesName ?? "chkSelectedFolderIds", StorageFieldName);
            var args = new MessageEventArgs();
            try
            {
                var result = ids.Count == 0 ? 0 : DoAction(ids);
                args.Type = ids.Count == 0 ? MessageBoxType.Warning : result < 0 ? MessageBoxType.Error : MessageBoxType.Success;
                args.Message = ids.Count == 0 ? "ENTERPRISE_STORAGE_NO_FOLDERS_SELECTED" : result < 0 ? "ENTERPRISE_STORAGE_PERSONAL_FOLDER_ACTION" : Message;
            }
            catch (Exception ex)
            {
                args.Type = MessageBoxType.Error;
                args.Message = ex.Message;
                args.Exception = ex;
            }
            ResetSelection();
            ActionFinished?.Invoke(this, args);
        }

        protected override int DoAction(List<int> accountIds)
        {
            var action = SelectedAction;
            foreach (var accountId in accountIds)
            {
                var folder = ES.Services.CloudFolders.GetPersonalFolder(PanelRequest.ItemID, accountId, false);
                if (folder == null)
                    return -1;
                if (action == PersonalFolderTypes.MakeShared)
                {
                    ES.Services.CloudFolders.MakeFolderShared(folder.Id);
                    continue;
                }
                var result = ES.Services.CloudFolders.CreateMappedDrive(PanelRequest.ItemID, driveLetter.DriveLetter, folder.Name, folder.Name);
                if (result != null && !result.IsSuccess)
                    return -1;
            }
            return 0;
        }
    }
}
