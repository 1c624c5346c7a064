using System;
using System.Collections.Generic;
using System.Linq;
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using FluentMigrator.Runner;
using FluentMigrator.Runner.Generators.SqlServer;
using Mono.Cecil;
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

        /// <summary>
        /// Every statement of every migration, in the order the runner applies them, each run over the schema
        /// (a new one unless given) before the next migration asks it about its tables.
        /// </summary>
        public static List<MigrationStatement> Collect(Action<string, long> onError = null, SchemaState schema = null)
        {
            schema ??= new SchemaState();
            var generator = new SqlServer2016Generator();
            var statements = new List<MigrationStatement>();
            foreach (var entry in Load())
            {
                List<IMigrationExpression> expressions;
                try
                {
                    expressions = AsksTheServer(entry.Value.Migration) ? SqlOfUp(entry.Value.Migration) : Up(entry.Value.Migration, schema);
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
                    {
                        var parsed = SqlObjects.Parse(statement.Sql);
                        statement.Operations = parsed.Operations;
                        schema.Run(parsed.Fragment, statement.Sql, statement.Migration);
                    }
                    statements.Add(statement);
                }
            }
            return statements;
        }

        /// <summary>Up asks the server itself (MigrationHelper.SupportsMemoryTables opens a connection of its own).</summary>
        static bool AsksTheServer(IMigration migration) =>
            Up(migration)?.Body.Instructions.Any(i => i.Operand is MethodReference m && m.Name == "SupportsMemoryTables") == true;

        static readonly Lazy<ModuleDefinition> Migrations = new Lazy<ModuleDefinition>(() => ModuleDefinition.ReadModule(typeof(Migration0002).Assembly.Location));

        static MethodDefinition Up(IMigration migration) =>
            Migrations.Value.GetType(migration.GetType().FullName)?.Methods.FirstOrDefault(m => m.Name == "Up" && !m.HasParameters && m.HasBody);

        /// <summary>The Execute.Sql texts of Up, read from its code without a connection: both branches of an
        /// if on the server's answer, one after the other.</summary>
        static List<IMigrationExpression> SqlOfUp(IMigration migration)
        {
            var found = new List<IMigrationExpression>();
            var interpreter = new IlInterpreter();
            interpreter.OnCall = (m, ins, callee, args, result) =>
            {
                if (callee.Name == "Sql" && callee.DeclaringType.Name == "IExecuteExpressionRoot" && args.Length == 2 && args[1] is StrValue text)
                    found.Add(new ExecuteSqlStatementExpression { SqlStatement = text.Text });
                return result;
            };
            interpreter.Run(Up(migration));
            return found;
        }
    }
}
