using System;
using System.Collections.Generic;
using System.Linq;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Generators.SqlServer;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.DataBase.Migrations;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    /// <summary>One statement a migration hands the processor: its SQL, or the SQL the generator makes of an expression.</summary>
    public sealed class MigrationStatement
    {
        public long Version;
        public string Migration;
        public IMigrationExpression Expression;
        /// <summary>Null for an operation on the connection (Execute.WithConnection), which has no text.</summary>
        public string Sql;
        /// <summary>What the SQL creates, alters, drops and reads (SqlObjects.Parse); empty when there is no SQL.</summary>
        public List<SqlOperation> Operations = new List<SqlOperation>();
    }

    /// <summary>
    /// The Up expressions of every built migration in version order, collected with FluentMigrator's
    /// in-memory context. The schema the migrations ask about holds the tables and columns that the
    /// statements before them create, so each migration takes the branch it takes on a new database.
    /// </summary>
    public static class MigrationSql
    {
        public sealed class TrackedSchema : IQuerySchema
        {
            public readonly HashSet<string> Tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly HashSet<string> Columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly HashSet<string> Constraints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public string DatabaseType => "SqlServer2016";
            public IList<string> DatabaseTypeAliases => new List<string>();
            public bool SchemaExists(string schemaName) => true;
            public bool TableExists(string schemaName, string tableName) => Tables.Contains(tableName);
            public bool ColumnExists(string schemaName, string tableName, string columnName) => Columns.Contains(tableName + "." + columnName);
            public bool ConstraintExists(string schemaName, string tableName, string constraintName) => Constraints.Contains(constraintName);
            public bool IndexExists(string schemaName, string tableName, string indexName) => Constraints.Contains(indexName);
            public bool SequenceExists(string schemaName, string sequenceName) => false;
            public bool DefaultValueExists(string schemaName, string tableName, string columnName, object defaultValue) => false;
        }

        public static SortedList<long, IMigrationInfo> Load()
        {
            var provider = new ServiceCollection()
                .AddFluentMigratorCore().ConfigureRunner(builder => builder
                    .AddSqlServer()
                    .WithGlobalConnectionString("Server=(none)")
                    .WithMigrationsIn(typeof(Migration0002).Assembly))
                .BuildServiceProvider();
            using (var scope = provider.CreateScope())
                return scope.ServiceProvider.GetRequiredService<IMigrationInformationLoader>().LoadMigrations();
        }

        public static List<IMigrationExpression> Up(IMigration migration, IQuerySchema schema)
        {
            var context = new MigrationContext(schema, new ServiceCollection().BuildServiceProvider(), "Server=(none)");
            migration.GetUpExpressions(context);
            return context.Expressions.ToList();
        }

        /// <summary>Every statement of every migration, in the order the runner applies them.</summary>
        public static List<MigrationStatement> Collect(Action<string, long> onError = null)
        {
            var schema = new TrackedSchema();
            var generator = new SqlServer2016Generator();
            var statements = new List<MigrationStatement>();
            foreach (var entry in Load())
            {
                List<IMigrationExpression> expressions;
                try
                {
                    expressions = Up(entry.Value.Migration, schema);
                }
                catch (Exception ex)
                {
                    onError?.Invoke(entry.Value.Migration.GetType().Name + ": " + ex.Message, entry.Key);
                    continue;
                }
                foreach (var expression in expressions)
                {
                    var statement = new MigrationStatement { Version = entry.Key, Migration = entry.Value.Migration.GetType().Name, Expression = expression };
                    switch (expression)
                    {
                        case ExecuteSqlStatementExpression sql:
                            statement.Sql = sql.SqlStatement;
                            break;
                        case PerformDBOperationExpression _:
                            break;
                        default:
                            try
                            {
                                statement.Sql = generator.Generate((dynamic)expression);
                            }
                            catch (Exception ex)
                            {
                                onError?.Invoke(statement.Migration + ": " + expression.GetType().Name + ": " + ex.Message, entry.Key);
                            }
                            break;
                    }
                    if (statement.Sql != null)
                        statement.Operations = SqlObjects.Parse(statement.Sql).Operations;
                    Track(schema, expression, statement.Operations);
                    statements.Add(statement);
                }
            }
            return statements;
        }

        static void Track(TrackedSchema schema, IMigrationExpression expression, List<SqlOperation> operations)
        {
            switch (expression)
            {
                case CreateTableExpression t:
                    schema.Tables.Add(t.TableName);
                    foreach (var c in t.Columns)
                        schema.Columns.Add(t.TableName + "." + c.Name);
                    return;
                case CreateColumnExpression c:
                    schema.Columns.Add(c.TableName + "." + c.Column.Name);
                    return;
                case DeleteTableExpression d:
                    schema.Tables.Remove(d.TableName);
                    return;
                case CreateForeignKeyExpression fk:
                    schema.Constraints.Add(fk.ForeignKey.Name ?? "");
                    return;
                case CreateIndexExpression ix:
                    schema.Constraints.Add(ix.Index.Name ?? "");
                    return;
                case CreateConstraintExpression cc:
                    schema.Constraints.Add(cc.Constraint.ConstraintName ?? "");
                    return;
            }
            foreach (var op in operations)
            {
                switch (op.Kind)
                {
                    case SqlObjectKind.Table when op.Action == SqlAction.Create:
                        schema.Tables.Add(op.Name);
                        foreach (var c in op.Columns)
                            schema.Columns.Add(op.Name + "." + c);
                        break;
                    case SqlObjectKind.Table when op.Action == SqlAction.AddColumns:
                        foreach (var c in op.Columns)
                            schema.Columns.Add(op.Name + "." + c);
                        break;
                    case SqlObjectKind.Table when op.Action == SqlAction.Drop:
                        schema.Tables.Remove(op.Name);
                        break;
                }
            }
        }
    }
}
