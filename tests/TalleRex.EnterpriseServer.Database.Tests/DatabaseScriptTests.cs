using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FluentMigrator.Expressions;
using FluentMigrator.Runner.BatchParser;
using FluentMigrator.Runner.BatchParser.Sources;
using FluentMigrator.Runner.BatchParser.SpecialTokenSearchers;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.DataBase;
using TalleRex.EnterpriseServer.DataBase.Migrations;
using TalleRex.EnterpriseServer.Database.Tests.Analysis;
using Xunit;

namespace TalleRex.EnterpriseServer.Database.Tests
{
    /// <summary>
    /// The scripts of Properties/Resources.resx that Migration0001 and Migration2000 run, checked
    /// without a server: they parse, they split into batches as the SQL Server processor splits them,
    /// and they (with the migrations) create every stored procedure the built code calls.
    /// </summary>
    public class DatabaseScriptTests
    {
        static readonly string[] Scripts = { "install_db", "update_db", "update_db_2_0" };

        /// <summary>Migrations that remove a feature with its procedures (CRM, BlackBerry and OCS users: 3122; the Skype
        /// Online plans: 4285; the Lync plans and users: 4654, 4703), whose data-provider methods are left calling them (README).</summary>
        static readonly string[] FeaturesRemoved = { "Migration3122", "Migration4285", "Migration4654", "Migration4703" };

        static string ScriptPath(string name)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "TalleRex.EnterpriseServer.DataBase")))
                dir = dir.Parent;
            Assert.NotNull(dir);
            return Path.Combine(dir.FullName, "TalleRex.EnterpriseServer.DataBase", "src", "DataBase", "Properties", name + ".sql");
        }

        /// <summary>The batches FluentMigrator's SQL Server processor sends for one Execute.Sql text.</summary>
        static List<string> Batches(string sql)
        {
            var batches = new List<string>();
            var current = new StringBuilder();
            var parser = new SqlServerBatchParser();
            parser.SqlText += (s, e) => current.Append(e.SqlText);
            parser.SpecialToken += (s, e) =>
            {
                if (e.Opaque is GoSearcher.GoSearcherParameters)
                {
                    batches.Add(current.ToString());
                    current.Clear();
                }
            };
            using (var source = new TextReaderSource(new StringReader(sql), true))
                parser.Process(source, false);
            if (current.ToString().Trim().Length > 0)
                batches.Add(current.ToString());
            return batches;
        }

        [Fact]
        public void Migration0001And2000RunTheScriptsText()
        {
            var install = MigrationSql.Up(new Migration0001(), new SchemaState())
                .OfType<ExecuteSqlStatementExpression>().Select(e => e.SqlStatement).ToList();
            Assert.Equal(File.ReadAllText(ScriptPath("install_db")), install[0]);
            Assert.Equal(File.ReadAllText(ScriptPath("update_db")), install[1]);

            // A database that has SystemSettings gets only the update.
            var existing = new SchemaState();
            existing.AddTable("SystemSettings");
            var update = MigrationSql.Up(new Migration0001(), existing).OfType<ExecuteSqlStatementExpression>().First();
            Assert.Equal(File.ReadAllText(ScriptPath("update_db")), update.SqlStatement);

            var v2 = MigrationSql.Up(new TalleRex.EnterpriseServer.Database.Migrations.Migration2000(), existing).OfType<ExecuteSqlStatementExpression>().Single();
            Assert.Equal(File.ReadAllText(ScriptPath("update_db_2_0")), v2.SqlStatement);
        }

        [Fact]
        public void ScriptsParseBatchByBatch()
        {
            var problems = new List<string>();
            foreach (var script in Scripts)
            {
                var batches = Batches(File.ReadAllText(ScriptPath(script)));
                for (int i = 0; i < batches.Count; i++)
                {
                    var fragment = (TSqlScript)SqlObjects.NewParser().Parse(new StringReader(batches[i]), out var errors);
                    foreach (var e in errors)
                        problems.Add($"{script} batch {i + 1}, line {e.Line}: {e.Message}");
                    var statements = fragment?.Batches.SelectMany(b => b.Statements).ToList() ?? new List<TSqlStatement>();
                    // CREATE PROCEDURE, VIEW, FUNCTION and TRIGGER must each stand alone in their batch.
                    var modules = statements.Where(s => s is ProcedureStatementBody || s is ViewStatementBody || s is FunctionStatementBody || s is TriggerStatementBody).ToList();
                    if (modules.Count > 0 && statements.Count > 1)
                        problems.Add($"{script} batch {i + 1}, line {modules[0].StartLine}: a CREATE/ALTER of a procedure, view, function or trigger shares its batch with another statement (end the batch with a GO line)");
                }
            }
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        /// <summary>
        /// install_db, update_db and every migration, followed in the runner's order over the objects they make
        /// (SchemaState): no statement needs an object that does not stand, and at the end every procedure the
        /// built code calls stands, with each parameter its callers pass and none they leave out that it requires.
        /// </summary>
        [Fact]
        public void ANewDatabaseGetsPastEveryMigrationAndMeetsTheCodesCalls()
        {
            var errors = new List<string>();
            var schema = new SchemaState();
            MigrationSql.Collect((message, version) => errors.Add(message), schema);
            var report = new StringBuilder();
            foreach (var line in errors.Concat(schema.Faults))
                report.AppendLine(line);

            var calls = ProcedureCalls.Read(new[] { typeof(DataProvider).Assembly.Location, typeof(MigrationManager).Assembly.Location })
                .Where(c => c.Procedure != null && !c.Procedure.StartsWith("sp_", StringComparison.OrdinalIgnoreCase))
                // ConnectWiseDbConnector runs GetTemplateTasks on the ConnectWise database its policy names.
                .Where(c => c.CallerName == null || !c.CallerName.StartsWith("ConnectWiseDbConnector.", StringComparison.Ordinal))
                .ToList();
            Assert.NotEmpty(calls);
            foreach (var proc in calls.GroupBy(c => c.Procedure, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key))
            {
                if (!schema.Procedures.TryGetValue(proc.Key, out var declared))
                {
                    if (schema.DroppedBy.TryGetValue(proc.Key, out var by) && FeaturesRemoved.Contains(by))
                        continue;
                    report.AppendLine($"{proc.Key} does not stand <- {Callers(proc)}");
                    continue;
                }
                foreach (var p in proc.SelectMany(c => c.Parameters).Where(p => p.Direction != 6).Select(p => p.Name).Distinct(StringComparer.OrdinalIgnoreCase))
                    if (!declared.Any(d => string.Equals(d.Name, p, StringComparison.OrdinalIgnoreCase)))
                        report.AppendLine($"{proc.Key} has no parameter {p} <- {Callers(proc.Where(c => c.Parameters.Any(x => string.Equals(x.Name, p, StringComparison.OrdinalIgnoreCase))))}");
                foreach (var d in declared.Where(d => !d.Optional))
                {
                    var leaving = proc.Where(c => !c.Parameters.Any(x => string.Equals(x.Name, d.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (leaving.Count > 0)
                        report.AppendLine($"{proc.Key} requires {d.Name} <- not passed by {Callers(leaving)}");
                }
            }
            Assert.True(report.Length == 0, report.ToString());
        }

        /// <summary>
        /// Each definition the migrations run of these paged procedures, which put the caller's filter and sort
        /// columns into dynamic SQL, passes them through QUOTENAME or lets only a name through (the sort once its
        /// ASC or DESC is dropped): no space, comma or bracket, so "Name DESC" passes and an expression does not.
        /// </summary>
        [Fact]
        public void PagedProceduresCheckTheirFilterAndSortColumns()
        {
            var procedures = new[] { "GetStorageSpaceLevelsPaged", "GetStorageVolumesPaged", "GetLocationsIPAddresses", "GetDeviceLocalUsers" };
            const string nameOnly = @"(NOT )?LIKE '%\[\^A-Za-z0-9_\.\]%'";
            var sort = new Regex(@"QUOTENAME\((PARSENAME\()?@Sort|@SortName " + nameOnly, RegexOptions.IgnoreCase);
            var filter = new Regex(@"QUOTENAME\((PARSENAME\()?@FilterColumn|@FilterColumn " + nameOnly, RegexOptions.IgnoreCase);
            var open = ProcedureDefinitions(MigrationSql.Collect())
                .Where(x => procedures.Contains(x.o.Name, StringComparer.OrdinalIgnoreCase))
                .Where(x => !sort.IsMatch(x.o.Text) || !filter.IsMatch(x.o.Text))
                .Select(x => $"{x.Migration}: {x.o.Name}").ToList();
            Assert.Empty(open);
        }

        /// <summary>
        /// Each definition the migrations run of GetPasswordById joins TaggedItems by LinkedItemType 2 (Password) as well as
        /// by id, so the tags of a note or another item with the same id do not come back as the password's.
        /// </summary>
        [Fact]
        public void GetPasswordByIdReturnsOnlyThePasswordsTags()
        {
            var join = new Regex(@"ON n\.ID = ti\.LinkedItemId\s+AND ti\.LinkedItemType\s*=\s*2", RegexOptions.IgnoreCase);
            var definitions = ProcedureDefinitions(MigrationSql.Collect())
                .Where(x => string.Equals(x.o.Name, "GetPasswordById", StringComparison.OrdinalIgnoreCase))
                .ToList();
            Assert.NotEmpty(definitions);
            Assert.Empty(definitions.Where(x => !join.IsMatch(x.o.Text)).Select(x => x.Migration));
        }

        /// <summary>
        /// The scheduler writes back through UpdateSchedule the schedule that GetNextSchedule read (Scheduler.RunSchedule):
        /// the last GetNextSchedule the migrations make returns each column that the last UpdateSchedule sets.
        /// </summary>
        [Fact]
        public void GetNextScheduleReturnsEveryColumnUpdateScheduleWrites()
        {
            var last = ProcedureDefinitions(MigrationSql.Collect())
                .GroupBy(x => x.o.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.Last().o.Text, StringComparer.OrdinalIgnoreCase);
            var set = Regex.Match(last["UpdateSchedule"], @"UPDATE Schedule\s+SET(.*?)WHERE", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value;
            var columns = Regex.Matches(set, @"(\w+)\s*=\s*@").Select(m => m.Groups[1].Value).ToList();
            Assert.Contains("NextRun", columns);
            Assert.Empty(columns.Where(c => !Regex.IsMatch(last["GetNextSchedule"], @"\bS\." + c + @"\b", RegexOptions.IgnoreCase)));
        }

        /// <summary>
        /// The organization settings records the migrations insert (Azure and Microsoft 365 security) are stored through the
        /// function the last UpdateOrganizationSettings stores the settings with, which keeps the text as it is where no key
        /// encrypts it; GetOrganizationSettings reads them back through NewBigFieldDecrypt.
        /// </summary>
        [Fact]
        public void MigrationsStoreNewOrganizationSettingsAsUpdateOrganizationSettingsDoes()
        {
            var statements = MigrationSql.Collect();
            var writer = ProcedureDefinitions(statements)
                .Last(x => string.Equals(x.o.Name, "UpdateOrganizationSettings", StringComparison.OrdinalIgnoreCase)).o.Text;
            var store = Regex.Match(writer, @"SET \[Xml\] = dbo\.(\w+)\(@Xml\)").Groups[1].Value;
            var inserts = statements.Where(s => s.Sql != null)
                .SelectMany(s => Regex.Matches(s.Sql, @"INSERT INTO \[dbo\]\.\[ExchangeOrganizationSettings\][^;]*?SELECT ItemID, '(\w+)', dbo\.(\w+)\(")
                    .Select(m => $"{s.Migration} {m.Groups[1].Value}: {m.Groups[2].Value}")).ToList();

            Assert.Equal("NewBigFieldEncrypt", store);
            Assert.Equal(new[] { "Migration3288 AzureSecuritySettings: " + store, "Migration3290 Microsoft365SecuritySettings: " + store }, inserts);
        }

        /// <summary>Each procedure definition (CREATE, ALTER or CREATE OR ALTER) of the statements, in their order.</summary>
        static IEnumerable<(string Migration, SqlOperation o)> ProcedureDefinitions(IEnumerable<MigrationStatement> statements) =>
            statements.SelectMany(s => s.Operations.Where(o => o.Kind == SqlObjectKind.Procedure && o.Action is SqlAction.Create or SqlAction.Alter or SqlAction.CreateOrAlter).Select(o => (s.Migration, o)));

        static string Callers(IEnumerable<ProcedureCall> calls) =>
            string.Join(", ", calls.Select(c => $"{c.CallerName} ({RelativePath(c.File)})").Distinct());

        static string RelativePath(string file)
        {
            if (file == null)
                return "(no source line)";
            file = file.Replace('\\', '/');
            foreach (var root in new[] { "/015_", "/018_", "/020_", "/023_" })
            {
                int at = file.IndexOf(root, StringComparison.Ordinal);
                if (at >= 0)
                    return file.Substring(at + 1);
            }
            return file;
        }
    }
}
