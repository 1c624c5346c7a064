/*
 * Shows one password's log in a data table whose rows come from a Web API path, passing
 * LinkedItemId as PasswordId, and then runs the access check.
 */
using System;
using System.Web.UI.WebControls;

using TalleRex.WebPortal.Code;
using TalleRex.Portal.Code.Framework.Documentation.Notes;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.Documentation.Passwords
{
    public class PasswordsLog : TalleRexDocumentationModule
    {
        protected PasswordsLogTabs tabs;
        protected SimpleMessageBox messageBox;
        protected CynedexDataTable PasswordsLogDataTable;
        protected Localize locTitle;
        protected BootstrapDropDownList FilterColumn;

        #region Protected methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // The URL is set before the check, so it is assigned even when access is denied.
            PasswordsLogDataTable.ApiUrl = $"/api/PasswordsLog/GetPasswordsLogPage?PasswordId={LinkedItemId}";

            string error = CheckAvailableAccess();
            if (!string.IsNullOrEmpty(error)) { messageBox.ShowErrorMessage(error); return; }

            if (!IsPostBack) { }
        }

        #endregion
    }
}
