using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FluentMigrator.Expressions;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Database.Tests.Analysis;
using Xunit;

namespace TalleRex.EnterpriseServer.Database.Tests
{
    /// <summary>
    /// EnterpriseServerContext's model (TalleRex.EnterpriseServer.Code) against the scripts and migrations: every table or view an
    /// entity maps is one that install_db or a migration creates (or renames a table to).
    /// </summary>
    public class EntityTableTests
    {
        [Fact]
        public void EveryEntityMapsATableThatAScriptOrMigrationCreates()
        {
            var created = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var st in MigrationSql.Collect())
            {
                if (st.Expression is CreateTableExpression t)
                    created.Add(t.TableName);
                else if (st.Expression is RenameTableExpression r)
                    created.Add(r.NewName);
                if (st.Sql == null)
                    continue;
                foreach (var op in st.Operations)
                    if ((op.Kind == SqlObjectKind.Table || op.Kind == SqlObjectKind.View) && (op.Action == SqlAction.Create || op.Action == SqlAction.CreateOrAlter))
                        created.Add(op.Name);
                // sp_rename takes the new name as a string (Migration4922 reads its pairs from a table of literals).
                if (st.Sql.IndexOf("sp_rename", StringComparison.OrdinalIgnoreCase) >= 0)
                    foreach (Match m in Regex.Matches(st.Sql, @"N?'(?:dbo\.)?(\w+)'"))
                        created.Add(m.Groups[1].Value);
            }

            using var context = new EnterpriseServerContext(new DbContextOptionsBuilder<EnterpriseServerContext>().UseSqlServer("Server=(none)").Options);
            // A keyless entity that a table-valued function returns (UsersTree) is read through the function.
            var functionResults = context.Model.GetDbFunctions().Where(f => !f.IsScalar).Select(f => f.ReturnType.GetGenericArguments().FirstOrDefault()).ToHashSet();
            var missing = context.Model.GetEntityTypes()
                .Where(e => !functionResults.Contains(e.ClrType))
                .Select(e => (Entity: e.ClrType.Name, Table: e.GetTableName() ?? e.GetViewName()))
                .Where(e => e.Table != null && !created.Contains(e.Table))
                .Select(e => $"{e.Entity} -> {e.Table}")
                .OrderBy(s => s)
                .ToList();
            Assert.True(missing.Count == 0, "Entities mapped to tables no script or migration creates:" + Environment.NewLine + string.Join(Environment.NewLine, missing));
        }
    }
}
