using System;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Lync;

namespace TalleRex.WebPortal.Code.PortalModules.Lync
{
    /// <summary>
    /// Fetches the response groups of a Skype for Business organization (its agent groups, queues and workflows) through
    /// the modules library's data tables of that name (TalleRex.Portal.Code.DataTableData.Lync).
    /// </summary>
    public class SkypeResponseGroupsPortalModulesData : BasePortalModulesData
    {
        private const string DataTableNamespace = "TalleRex.Portal.Code.DataTableData.Lync.";

        public SkypeResponseGroupsPortalModulesData() : base("TalleRex.Portal.Modules", DataTableNamespace + "SkypeGroupsDataTable")
        {
        }

        public PageDataTableModel GetRgsAgentGroups(SkypeGroupsFilter filter) => Read("SkypeGroupsDataTable", "GetRgsAgentGroups", filter);

        public PageDataTableModel GetRgsQueues(SkypeQueuesFilter filter) => Read("SkypeQueuesDataTable", "GetRgsQueues", filter);

        public PageDataTableModel GetRgsWorkflows(SkypeWorkflowsFilter filter) => Read("SkypeWorkflowsDataTable", "GetRgsWorkflows", filter);

        private PageDataTableModel Read(string dataTable, string method, object filter)
        {
            var type = Assembly.GetType(DataTableNamespace + dataTable);
            return (PageDataTableModel)type.GetMethod(method).Invoke(Activator.CreateInstance(type), new[] { filter });
        }
    }
}
