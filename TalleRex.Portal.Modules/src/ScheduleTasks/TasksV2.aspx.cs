/*
 * Code-behind for a task list page that exposes URL strings built on BaseUrl for the page's markup
 * to bind to. The task-list URL is filtered by the selected user, while the stop-task and details
 * URLs end with an empty task id meant to be appended. Page_Load data-binds the page so those
 * bindings are evaluated.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.WebPortal;
using System.Web.UI;

namespace TalleRex.Portal.ScheduleTasks
{
    public partial class TasksV2 : TalleRexModuleBase
    {
        public string GetTasksUrl
        {
            get { return BaseUrl + "/api/Tasks/GetTasks" + string.Format("?userId={0}", PanelSecurity.SelectedUserId); }
        }

        public string StopTaskUrl
        {
            get { return BaseUrl + "/api/TasksTaskDetails/StopTask?TaskId="; }
        }

        public string TaskDetailsUrl
        {
            get
            {
                return string.Format("{0}/Default.aspx?pid=UserTasks&mid={1}&ctl=view_details&TaskID=", BaseUrl, GetModuleId("tasks"));
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.DataBind();
        }

        public static int GetModuleId(string moduleName)
        {
            // Finds the module whose definition id matches the name, ignoring case under the
            // current culture, and returns its dictionary key; First throws
            // InvalidOperationException when nothing matches.
            return PortalConfiguration.Site.Modules.Where(x => string.Equals(x.Value.ModuleDefinitionID, moduleName, StringComparison.CurrentCultureIgnoreCase)).First().Key;
        }
    }
}
