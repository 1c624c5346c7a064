using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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

        static string ScriptPath(string name)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "018_TalleRexEnterpriseServer")))
                dir = dir.Parent;
            Assert.NotNull(dir);
            return Path.Combine(dir.FullName, "018_TalleRexEnterpriseServer", "src", "DataBase", "Properties", name + ".sql");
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
            var install = MigrationSql.Up(new Migration0001(), new MigrationSql.TrackedSchema())
                .OfType<ExecuteSqlStatementExpression>().Select(e => e.SqlStatement).ToList();
            Assert.Equal(File.ReadAllText(ScriptPath("install_db")), install[0]);
            Assert.Equal(File.ReadAllText(ScriptPath("update_db")), install[1]);

            // A database that has SystemSettings gets only the update.
            var existing = new MigrationSql.TrackedSchema();
            existing.Tables.Add("SystemSettings");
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

        [Fact]
        public void EveryCalledProcedureIsCreatedWithTheParametersItsCallersPass()
        {
            var statements = MigrationSql.Collect();
            var defined = new Dictionary<string, (SqlOperation Op, MigrationStatement At)>(StringComparer.OrdinalIgnoreCase);
            var alteredFirst = new Dictionary<string, MigrationStatement>(StringComparer.OrdinalIgnoreCase);
            foreach (var st in statements)
                foreach (var op in st.Operations.Where(o => o.Kind == SqlObjectKind.Procedure))
                {
                    // A CREATE inside an IF (Migration0001's placeholder when the procedure is missing)
                    // leaves a procedure that already stands as it is.
                    if (op.Guarded && op.Action == SqlAction.Create && defined.ContainsKey(op.Name))
                        continue;
                    if (op.Action == SqlAction.Create || op.Action == SqlAction.CreateOrAlter || op.Action == SqlAction.Alter && defined.ContainsKey(op.Name))
                        defined[op.Name] = (op, st);
                    else if (op.Action == SqlAction.Alter && !alteredFirst.ContainsKey(op.Name))
                        alteredFirst[op.Name] = st;
                    // A procedure that a later migration drops was still created, with the parameters
                    // of its last definition before the drop.
                }

            var calls = ProcedureCalls.Read(new[] { typeof(DataProvider).Assembly.Location, typeof(MigrationManager).Assembly.Location })
                .Where(c => c.Procedure != null && !c.Procedure.StartsWith("sp_", StringComparison.OrdinalIgnoreCase))
                // ConnectWiseDbConnector runs GetTemplateTasks on the ConnectWise database its policy names.
                .Where(c => c.CallerName == null || !c.CallerName.StartsWith("ConnectWiseDbConnector.", StringComparison.Ordinal))
                .ToList();
            Assert.NotEmpty(calls);

            var report = new StringBuilder();
            var missing = calls.Where(c => !defined.ContainsKey(c.Procedure)).ToList();
            if (missing.Count > 0)
            {
                report.AppendLine($"{missing.Select(c => c.Procedure).Distinct(StringComparer.OrdinalIgnoreCase).Count()} procedures that the code calls are created by no script or migration, by caller file:");
                foreach (var file in missing.GroupBy(c => RelativePath(c.File)).OrderBy(g => g.Key))
                {
                    report.AppendLine("  " + file.Key);
                    foreach (var proc in file.GroupBy(c => c.Procedure, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key))
                    {
                        var altered = alteredFirst.TryGetValue(proc.Key, out var at) ? $" [{at.Migration} ALTERs it first]" : "";
                        var parameters = proc.SelectMany(c => c.Parameters.Select(p => p.Name)).Distinct(StringComparer.OrdinalIgnoreCase);
                        report.AppendLine($"    {proc.Key}({string.Join(", ", parameters)}) <- {string.Join(", ", proc.Select(c => c.CallerName).Distinct())}{altered}");
                    }
                }
            }

            var wrong = calls.Where(c => defined.ContainsKey(c.Procedure))
                .SelectMany(c => c.Parameters
                    .Where(p => p.Direction != 6 && !defined[c.Procedure].Op.Parameters.Any(d => string.Equals(d.Name, p.Name, StringComparison.OrdinalIgnoreCase)))
                    .Select(p => (Call: c, Parameter: p.Name)))
                .ToList();
            if (wrong.Count > 0)
            {
                report.AppendLine($"{wrong.Select(w => w.Call.Procedure).Distinct(StringComparer.OrdinalIgnoreCase).Count()} procedures lack parameters their callers pass, by procedure (its last definition):");
                foreach (var proc in wrong.GroupBy(w => w.Call.Procedure, StringComparer.OrdinalIgnoreCase).OrderBy(g => g.Key))
                {
                    report.AppendLine($"  {proc.Key} (defined in {defined[proc.Key].At.Migration})");
                    foreach (var p in proc.GroupBy(w => w.Parameter, StringComparer.OrdinalIgnoreCase))
                        report.AppendLine($"    {p.Key} <- {string.Join(", ", p.Select(w => $"{w.Call.CallerName} ({RelativePath(w.Call.File)})").Distinct())}");
                }
            }
            Assert.True(report.Length == 0, report.ToString());
        }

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
