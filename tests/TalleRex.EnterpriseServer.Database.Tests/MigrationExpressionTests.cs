using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using FluentMigrator.Runner.Generators.SqlServer;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.DataBase.Migrations;
using Xunit;

namespace TalleRex.EnterpriseServer.Database.Tests
{
    /// <summary>
    /// What a migration declares, collected by FluentMigrator's own in-memory context and turned
    /// into T-SQL by its SQL Server generator, without a server.
    /// </summary>
    public class MigrationExpressionTests
    {
        class Tables : IQuerySchema
        {
            readonly HashSet<string> _tables;
            public Tables(params string[] tables) { _tables = new HashSet<string>(tables); }
            public string DatabaseType => "SqlServer2016";
            public IList<string> DatabaseTypeAliases => new List<string>();
            public bool SchemaExists(string schemaName) => true;
            public bool TableExists(string schemaName, string tableName) => _tables.Contains(tableName);
            public bool ColumnExists(string schemaName, string tableName, string columnName) => false;
            public bool ConstraintExists(string schemaName, string tableName, string constraintName) => false;
            public bool IndexExists(string schemaName, string tableName, string indexName) => false;
            public bool SequenceExists(string schemaName, string sequenceName) => false;
            public bool DefaultValueExists(string schemaName, string tableName, string columnName, object defaultValue) => false;
        }

        static MigrationContext Context(IQuerySchema schema) =>
            new MigrationContext(schema, new ServiceCollection().BuildServiceProvider(), "Server=(none)");

        static ICollection<IMigrationExpression> Up(IMigration migration, IQuerySchema schema)
        {
            var context = Context(schema);
            migration.GetUpExpressions(context);
            return context.Expressions;
        }

        [Fact]
        public void Migration0002_RebuildsWinAgentSettingsKeysWithCascade()
        {
            var generator = new SqlServer2016Generator();
            var sql = Up(new Migration0002(), new Tables()).Select(e => e is ExecuteSqlStatementExpression x
                ? x.SqlStatement
                : generator.Generate((CreateForeignKeyExpression)e)).ToList();

            Assert.Equal(4, sql.Count);
            Assert.Equal("EXEC dbo.DropFk @table='WinAgentSettings', @column='ItemId';", sql[0]);
            Assert.Contains("ALTER TABLE [dbo].[WinAgentSettings] ADD CONSTRAINT [FK_WinAgentSettings_ItemId] FOREIGN KEY ([ItemId]) REFERENCES [dbo].[ServiceItems] ([ItemId]) ON DELETE CASCADE", sql[1]);
            Assert.Equal("EXEC dbo.DropFk @table='WinAgentSettingsValues', @column='SettingId';", sql[2]);
            Assert.Contains("FOREIGN KEY ([SettingId]) REFERENCES [dbo].[WinAgentSettings] ([Id]) ON DELETE CASCADE", sql[3]);
        }

        [Fact]
        public void Migration2249_ReadsTheCreatorsOfEachItemTypeFromItsOwnTable()
        {
            var sql = Up(new Migration2249(), new Tables()).OfType<ExecuteSqlStatementExpression>().Single().SqlStatement;
            var tables = Regex.Matches(sql, @"SELECT (\d+), n\.ID[^\n]*\s+FROM (\w+) n")
                .ToDictionary(m => (LinkedItemType)int.Parse(m.Groups[1].Value), m => m.Groups[2].Value);

            Assert.Equal(new Dictionary<LinkedItemType, string>
            {
                [LinkedItemType.Note] = "Notes",
                [LinkedItemType.Password] = "Passwords",
                [LinkedItemType.Certificate] = "Certificates",
            }, tables);
        }

        [Fact]
        public void Migration4643_RollbackSkipsTheColumns4644sRollbackDropped()
        {
            var context = Context(new Tables("Schedule", "SchedulerInstances"));
            new Migration4643().GetDownExpressions(context);

            // The schema holds none of the four columns, as after 4644's rollback.
            Assert.Empty(context.Expressions.OfType<DeleteColumnExpression>());
        }

        [Fact]
        public void Migration4354_CreatesOnlyTheMissingHistoryTables()
        {
            var created = Up(new Migration4354(), new Tables("CheckInHistory")).OfType<CreateTableExpression>().ToList();

            Assert.Equal(new[] { "CheckInHistoryCustomers", "CheckInHistoryTickets" }, created.Select(t => t.TableName));
            var parent = created[0].Columns.Single(c => c.Name == "CheckInHistoryId").ForeignKey;
            Assert.Equal("CheckInHistory", parent.PrimaryTable);
            Assert.Equal(System.Data.Rule.Cascade, parent.OnDelete);

            var all = Up(new Migration4354(), new Tables()).OfType<CreateTableExpression>().Select(t => t.TableName);
            Assert.Equal(new[] { "CheckInHistory", "CheckInHistoryCustomers", "CheckInHistoryTickets" }, all);
        }
    }
}
