using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Virtualization;

namespace TalleRex.Portal.VPS2016.UserControls
{
    /// <summary>
    /// The action list of the VPS2016 machine grid (VmGrid's "actions"): a drop-down of
    /// VmActionTypes and an Apply button; the chosen action goes to each checked machine (esVirtualizationServer's
    /// ChangeVirtualMachineState, or CreateSnapshot), and the outcome is handed to the grid through ActionFinished.
    /// </summary>
    public partial class VmActions : ActionListControlBase<VmActionTypes, int>
    {
        public event MessageEventHandler ActionFinished;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlVmActions.Items.Clear();
                ddlVmActions.Items.Add(new ListItem("Actions", VmActionTypes.None.ToString()));
                foreach (var action in Enum.GetValues(typeof(VmActionTypes)).Cast<VmActionTypes>().Where(a => a != VmActionTypes.None))
                    ddlVmActions.Items.Add(new ListItem(action.ToString(), action.ToString()));
            }
        }

        protected override ListItemCollection Items => ddlVmActions.Items;

        protected override string SelectedValue => ddlVmActions.SelectedValue;

        public override void ResetSelection()
        {
            ddlVmActions.ClearSelection();
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            if (SelectedAction == VmActionTypes.None)
                return;
            var ids = GridView == null
                ? Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, CheckboxesName, StorageFieldName)
                : Utils.GetCheckboxValuesFromGrid<int>(GridView, CheckboxesName);
            var args = new MessageEventArgs();
            try
            {
                var result = ids.Count == 0 ? 0 : DoAction(ids);
                args.Type = ids.Count == 0 ? MessageBoxType.Warning : result < 0 ? MessageBoxType.Error : MessageBoxType.Success;
                args.Message = ids.Count == 0 ? "VPS_NO_MACHINES_SELECTED" : result < 0 ? "VPS_ERROR_CHANGE_VM_STATE" : Message;
            }
            catch (Exception ex)
            {
                args.Type = MessageBoxType.Error;
                args.Message = ex.Message;
                args.Exception = ex;
            }
            ResetSelection();
            GridView?.DataBind();
            ActionFinished?.Invoke(this, args);
        }

        protected override int DoAction(List<int> ids)
        {
            var action = SelectedAction;
            foreach (var id in ids)
            {
                var result = action == VmActionTypes.Snapshot
                    ? ES.Services.VPS2016.CreateSnapshot(id)
                    : ES.Services.VPS2016.ChangeVirtualMachineState(id, (VirtualMachineRequestedState)Enum.Parse(typeof(VirtualMachineRequestedState), action.ToString()));
                if (result != null && !result.IsSuccess)
                    return -1;
            }
            return 0;
        }
    }
}
