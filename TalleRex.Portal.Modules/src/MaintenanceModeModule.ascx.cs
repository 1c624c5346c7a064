/*
 * Decides on each page load whether the current request goes to the maintenance page, gets a
 * warning, or is left alone. Page_Load acts on the string CheckMode returns: "Redirect" navigates
 * to the maintenance page, "Message" shows a warning, and an empty string does nothing. CheckMode
 * asks the enterprise server for the maintenance mode only for authenticated users who are not on
 * the exempt pages.
 */
using System;
using System.Linq;

namespace TalleRex.Portal
{
	public partial class MaintenanceModeModule : TalleRexModuleBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
            switch (CheckMode())
            {
                case "Redirect":
                    Response.Redirect(PortalUtils.NavigatePageURL("MaintenanceModePage"));
                    break;
                case "Message":
                    ShowWarningMessage("MaintenanceModeOn");
                    break;
            }
		}

        private string CheckMode()
        {
            try
            {
                string page = PortalUtils.GetCurrentPageId();
                // These pages return early so the redirect target and the login page stay
                // reachable; without this the maintenance page would redirect to itself.
                if (page == "MaintenanceModePage" || page == "UpdateDashboard" || page == "Login")
                    return "";

                if (!Context.User.Identity.IsAuthenticated)
                    return "";

                bool isAdmin = PanelSecurity.SelectedUser.Role == UserRole.Administrator;
                bool isReseller = PanelSecurity.LoggedUser.IsPeer;

                var mode = ES.Services.System.GetMaintenanceMode();

                if(mode != MaintenanceMode.Off)
                {
                    if (isAdmin)
                    {
                        var conf = WebPortal.PortalConfiguration.Site.Pages["Configuration"];
                        var isConfigPage = conf.Pages.Any(p => p.Name == page);
                        // Administrators keep pages under Configuration plus scheduled tasks, user
                        // tasks and the audit log, with a warning; e.g. an admin on "AuditLog"
                        // gets "Message", while one on any other page gets "Redirect".
                        if (!isConfigPage && page != "SpaceScheduledTasks" && page != "UserTasks" && page != "AuditLog")
                            return "Redirect";

                        return "Message";
                    }

                    // Every non-administrator is redirected for any mode other than Off.
                    return "Redirect";
                }
            }
            catch (Exception ex)
            {
                // The error is shown and the method falls through to return an empty string, so
                // the page still renders.
                ShowErrorMessage("MaintenanceModeOn", ex);                
            }
            return "";
        }
    }
}
