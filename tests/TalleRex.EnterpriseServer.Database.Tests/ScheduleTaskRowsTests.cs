using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Database.Tests.Analysis;
using Xunit;

namespace TalleRex.EnterpriseServer.Database.Tests
{
    /// <summary>
    /// The task rows a new database gets (install_db, then the migrations, replayed over ScheduleTasks and
    /// ScheduleTaskParameters) against the built code: the scheduler builds a schedule's task from its row's TaskType
    /// (Type.GetType, ServiceProviderExtensions.CreateInstance), and GetNextSchedule hands the task only the parameters
    /// its TaskID declares (an inner join of ScheduleTaskParameters; BackgroundTask.GetParamValue matches the name
    /// exactly).
    /// </summary>
    public class ScheduleTaskRowsTests
    {
        /// <summary>Task rows whose class no folder holds in a form the build can take (the README names them).</summary>
        static readonly string[] WithoutClass = { "SCHEDULE_TASK_CHECK_WEBSITE_POINTERS", "SCHEDULE_TASK_CUSTOMERS_USERS_OFFICE_RESTORE" };

        [Fact]
        public void EveryTaskRowResolvesAndDeclaresTheParametersItsTaskReadsAndEveryScheduledIdHasARow()
        {
            var rows = new ScheduleTaskRows();
            foreach (var statement in MigrationSql.Collect())
                rows.Run(statement.Migration, statement.Sql);
            var code = new ScheduleTaskCode(AppContext.BaseDirectory);

            var report = new StringBuilder();
            foreach (var problem in rows.Problems)
                report.AppendLine(problem);
            Assert.Contains(rows.Tasks, t => (string)t["TaskID"] == "SCHEDULE_TASK_DELETE_USER");

            foreach (var task in rows.Tasks.OrderBy(t => (string)t["TaskID"], StringComparer.Ordinal))
            {
                var id = (string)task["TaskID"];
                var typeName = task.TryGetValue("TaskType", out var t) ? t as string : null;
                var type = typeName == null ? null : Type.GetType(typeName, false);
                if (type == null && WithoutClass.Contains(id))
                    continue;
                if (type == null || type.IsAbstract || !typeof(SchedulerTask).IsAssignableFrom(type))
                {
                    report.AppendLine($"{id}: its TaskType '{typeName}' is no task class of the built code");
                    continue;
                }
                var declared = new HashSet<string>(rows.Parameters.Where(p => ScheduleTaskRows.Same(p["TaskID"], id)).Select(p => p["ParameterID"] as string), StringComparer.Ordinal);
                foreach (var read in code.ReadsOf(code.Module.GetType(type.FullName, true).Resolve()).Where(r => !declared.Contains(r.Text))
                    .GroupBy(r => r.Text).OrderBy(g => g.Key, StringComparer.Ordinal))
                    report.AppendLine($"{id}: {type.Name} reads {read.Key} ({read.First().Call} in {read.First().CallerName}), which no row declares");
            }

            foreach (var scheduled in code.Scheduled.Where(s => !rows.Tasks.Any(t => ScheduleTaskRows.Same(t["TaskID"], s.Text)))
                .GroupBy(s => s.Text).OrderBy(g => g.Key, StringComparer.Ordinal))
                report.AppendLine($"{scheduled.Key}: scheduled by {string.Join(", ", scheduled.Select(s => s.CallerName).Distinct())}, but no ScheduleTasks row names it");

            Assert.True(report.Length == 0, report.ToString());
        }

        [Fact]
        public void TheOrganizationUsersReportKeepsNoPasswordNeverExpiresParameterAfterItsRevert()
        {
            var rows = new ScheduleTaskRows();
            foreach (var statement in MigrationSql.Collect())
                rows.Run(statement.Migration, statement.Sql);

            Assert.Contains(rows.Parameters, p => ScheduleTaskRows.Same(p["TaskID"], "SCHEDULE_TASK_ORGANIZATION_USERS_REPORT"));
            Assert.DoesNotContain(rows.Parameters, p => ScheduleTaskRows.Same(p["TaskID"], "SCHEDULE_TASK_ORGANIZATION_USERS_REPORT")
                && ScheduleTaskRows.Same(p["ParameterID"], "PASSWORD_NEVER_EXPIRES"));
        }
    }
}
