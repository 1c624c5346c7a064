using System;
using System.Collections.Generic;
using System.Data;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Wsus;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class WsusAndCloudFoldersTests
    {
        [Fact]
        public void A_Wsus_sync_with_no_service_in_the_Wsus_group_logs_an_error_and_syncs_nothing()
        {
            var servers = global::System.Reflection.DispatchProxy.Create<IServerController, SchedulerTasks2Tests.Answering>();
            var serverCalls = (SchedulerTasks2Tests.Answering)(object)servers;
            var noServices = new DataSet();
            noServices.Tables.Add(new DataTable());
            serverCalls.Answer = (name, _) => name == nameof(IServerController.GetRawServicesByGroupName) ? noServices : null;

            var tasks = global::System.Reflection.DispatchProxy.Create<ITaskManager, SchedulerTasks2Tests.Answering>();
            var taskCalls = (SchedulerTasks2Tests.Answering)(object)tasks;

            // No database, crypto or Windows agent is given: the run must stop before it needs them.
            var wsus = new WsusController(null, new Defer<IServerController>(() => servers), tasks, null, null, null, null);
            wsus.SyncAutopilotComputerGroups();

            Assert.Contains(serverCalls.Calls, c => c.Name == nameof(IServerController.GetRawServicesByGroupName) && (string)c.Args[0] == "Wsus");
            Assert.Contains(taskCalls.Calls, c => c.Name == nameof(ITaskManager.WriteError) && c.Args[0] as string == "Can't find service by ResourceGroup Wsus");
        }

        [Fact]
        public void A_storage_space_query_for_no_login_answers_the_default_without_running()
        {
            var folders = new CynedexCloudFoldersController(null, null, null, null, null, null, null, null, null, null, null);
            var ran = false;

            var answer = folders.ExecuteStorageSpaceQueryForUser<string>("", @"\docs", _ => { ran = true; return "ran"; }, () => "default");

            Assert.Equal("default", answer);
            Assert.False(ran);
            Assert.Empty(folders.GetFolderChildItems(null, @"\docs"));
        }
    }
}
