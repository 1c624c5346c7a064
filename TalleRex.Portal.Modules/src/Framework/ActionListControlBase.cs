using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The "Actions" drop-down over a list: the user checks rows (the check boxes named CheckboxesName in
    /// GridView, or posted under that name when the list is drawn in the browser), picks an action and applies
    /// it; DoAction(ids) runs it over the checked ids, and the outcome shows in the module's message box.
    /// </summary>
    public abstract class ActionListControlBase<TAction, TId> : TalleRexControlBase where TAction : struct
    {
        public GridView GridView { get; set; }

        public string CheckboxesName { get; set; }

        /// <summary>A hidden field that keeps ids checked on other pages of the list (comma-separated).</summary>
        public string StorageFieldName { get; set; }

        protected abstract ListItemCollection Items { get; }

        protected abstract string SelectedValue { get; }

        public abstract void ResetSelection();

        /// <summary>Runs the selected action over the ids; a negative result is an error code.</summary>
        protected abstract int DoAction(List<TId> ids);

        public TAction SelectedAction
        {
            get
            {
                TAction action;
                return Enum.TryParse(SelectedValue, true, out action) ? action : default(TAction);
            }
        }

        /// <summary>The message key of the selected action: its text in the drop-down.</summary>
        protected string Message { get => _message ?? Items?.FindByValue(SelectedValue ?? "")?.Text; set => _message = value; }

        private string _message; // an action that queues a task sets its own message key (UserActions)

        protected SimpleMessageBox MessageBox => (Page == null ? null : Utils.FindControlRecursive(Page, "messageBox") as SimpleMessageBox)
            ?? FindFirst<SimpleMessageBox>(Page);

        private static T FindFirst<T>(Control root) where T : Control
        {
            if (root == null) return null;
            foreach (Control child in root.Controls)
            {
                if (child is T found) return found;
                var inner = FindFirst<T>(child);
                if (inner != null) return inner;
            }
            return null;
        }

        /// <summary>Applies the selected action to the checked rows.</summary>
        protected void FireExecuteAction()
        {
            DoAction();
        }

        protected virtual void DoAction()
        {
            if (GridView == null && string.IsNullOrWhiteSpace(CheckboxesName))
                return;

            var ids = GridView == null
                ? Utils.GetCheckboxValuesFromRequestCollection<TId>(Request.Form, CheckboxesName, StorageFieldName)
                : Utils.GetCheckboxValuesFromGrid<TId>(GridView, CheckboxesName);

            if (ids.Count == 0)
            {
                MessageBox?.ShowWarningMessage(Message);
                return;
            }

            try
            {
                MessageBox?.HideMessage();
                var resultCode = DoAction(ids);
                if (resultCode < 0)
                {
                    HostModule?.ShowResultMessage(resultCode);
                    return;
                }
                MessageBox?.ShowSuccessMessage(Message);
            }
            catch (Exception ex)
            {
                MessageBox?.ShowErrorMessage(Message, ex);
            }
            finally
            {
                GridView?.DataBind();
            }
        }

        /// <summary>Takes an action out of the drop-down (its value is the action's name or number); the list of another action type may name it.</summary>
        protected void RemoveActionItem(Enum action)
        {
            var item = Items?.FindByValue(action.ToString()) ?? Items?.FindByValue(Convert.ToInt32(action).ToString());
            if (item != null) Items.Remove(item);
        }
    }
}
