using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    public enum SqlObjectKind { Table, View, Function, Procedure, Type }

    public enum SqlAction { Create, Alter, CreateOrAlter, Drop, AddColumns, AlterColumns, DropColumns, Reference, Execute }

    public sealed class SqlParameterDefinition
    {
        public string Name;
        public string Type;
        public bool Output;
        /// <summary>It has a default (or is a READONLY table), so a caller may leave it out.</summary>
        public bool Optional;
    }

    /// <summary>What one statement does to, or reads of, a database object.</summary>
    public sealed class SqlOperation
    {
        public SqlObjectKind Kind;
        public SqlAction Action;
        public string Name;
        public List<string> Columns = new List<string>();
        public List<SqlParameterDefinition> Parameters = new List<SqlParameterDefinition>();
        /// <summary>Inside an IF (a check of OBJECT_ID, EXISTS, COL_LENGTH, ...).</summary>
        public bool Guarded;
        /// <summary>The procedure, view or function whose body holds a reference.</summary>
        public string Within;
        public string Text;
        /// <summary>For a function reference: the arguments as written.</summary>
        public string Arguments;
    }

    public sealed class SqlParseResult
    {
        public IList<ParseError> Errors = new List<ParseError>();
        public List<SqlOperation> Operations = new List<SqlOperation>();
        public TSqlFragment Fragment;
    }

    /// <summary>The objects a T-SQL text creates, alters, drops and reads, parsed with ScriptDom (dynamic SQL of EXEC('...') and sp_executesql too).</summary>
    public static class SqlObjects
    {
        public static TSqlParser NewParser() => new TSql160Parser(true);

        public static SqlParseResult Parse(string sql)
        {
            var result = new SqlParseResult();
            Parse(sql, result, false, null, false);
            return result;
        }

        static void Parse(string sql, SqlParseResult result, bool guarded, string within, bool dynamic)
        {
            var fragment = NewParser().Parse(new StringReader(sql), out var errors);
            // The text of EXEC('...') or sp_executesql leaves its variables out: its errors are not the script's.
            if (!dynamic)
                foreach (var e in errors)
                    result.Errors.Add(e);
            if (fragment == null)
                return;
            if (!dynamic)
                result.Fragment = fragment;
            var names = new NameCollector();
            fragment.Accept(names);
            fragment.Accept(new Visitor(result, names, guarded, within));
        }

        static string Name(SchemaObjectName name) => name?.BaseIdentifier?.Value;

        /// <summary>The parameters a procedure or function declares.</summary>
        public static List<SqlParameterDefinition> Parameters(IList<Microsoft.SqlServer.TransactSql.ScriptDom.ProcedureParameter> parameters) =>
            parameters.Select(p => new SqlParameterDefinition
            {
                Name = p.VariableName.Value,
                Type = Text(p.DataType),
                Output = p.Modifier == ParameterModifier.Output,
                Optional = p.Value != null || p.Modifier == ParameterModifier.ReadOnly,
            }).ToList();

        static string Text(TSqlFragment f)
        {
            if (f == null || f.ScriptTokenStream == null || f.FirstTokenIndex < 0)
                return null;
            return string.Concat(f.ScriptTokenStream.Skip(f.FirstTokenIndex).Take(f.LastTokenIndex - f.FirstTokenIndex + 1).Select(t => t.Text));
        }

        sealed class NameCollector : TSqlFragmentVisitor
        {
            public readonly HashSet<string> Local = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public override void Visit(CommonTableExpression node) => Local.Add(node.ExpressionName.Value);
            public override void Visit(TableReferenceWithAlias node)
            {
                if (node.Alias != null)
                    Local.Add(node.Alias.Value);
            }
        }

        sealed class Visitor : TSqlFragmentVisitor
        {
            readonly SqlParseResult _result;
            readonly NameCollector _names;
            int _ifDepth;
            string _within;

            public Visitor(SqlParseResult result, NameCollector names, bool guarded, string within)
            {
                _result = result;
                _names = names;
                _ifDepth = guarded ? 1 : 0;
                _within = within;
            }

            bool Guarded => _ifDepth > 0;

            SqlOperation Add(SqlObjectKind kind, SqlAction action, SchemaObjectName name, TSqlFragment node)
            {
                var schema = name?.SchemaIdentifier?.Value;
                var n = Name(name);
                if (n == null || n.StartsWith("#") || n.StartsWith("@") || name.DatabaseIdentifier != null
                    || string.Equals(schema, "sys", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(schema, "INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
                    return null;
                var op = new SqlOperation { Kind = kind, Action = action, Name = n, Guarded = Guarded, Within = _within };
                if (action != SqlAction.Reference && action != SqlAction.Execute)
                    op.Text = Text(node);
                _result.Operations.Add(op);
                return op;
            }

            public override void ExplicitVisit(IfStatement node)
            {
                _ifDepth++;
                base.ExplicitVisit(node);
                _ifDepth--;
            }

            void Module(SqlObjectKind kind, SqlAction action, SchemaObjectName name, IList<Microsoft.SqlServer.TransactSql.ScriptDom.ProcedureParameter> parameters, TSqlFragment node, Action visitBase)
            {
                var op = Add(kind, action, name, node);
                if (op != null && parameters != null)
                    op.Parameters.AddRange(Parameters(parameters));
                var outer = _within;
                _within = Name(name);
                visitBase();
                _within = outer;
            }

            public override void ExplicitVisit(CreateProcedureStatement node) =>
                Module(SqlObjectKind.Procedure, SqlAction.Create, node.ProcedureReference.Name, node.Parameters, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(AlterProcedureStatement node) =>
                Module(SqlObjectKind.Procedure, SqlAction.Alter, node.ProcedureReference.Name, node.Parameters, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(CreateOrAlterProcedureStatement node) =>
                Module(SqlObjectKind.Procedure, SqlAction.CreateOrAlter, node.ProcedureReference.Name, node.Parameters, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(CreateFunctionStatement node) =>
                Module(SqlObjectKind.Function, SqlAction.Create, node.Name, node.Parameters, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(AlterFunctionStatement node) =>
                Module(SqlObjectKind.Function, SqlAction.Alter, node.Name, node.Parameters, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(CreateOrAlterFunctionStatement node) =>
                Module(SqlObjectKind.Function, SqlAction.CreateOrAlter, node.Name, node.Parameters, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(CreateViewStatement node) =>
                Module(SqlObjectKind.View, SqlAction.Create, node.SchemaObjectName, null, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(AlterViewStatement node) =>
                Module(SqlObjectKind.View, SqlAction.Alter, node.SchemaObjectName, null, node, () => base.ExplicitVisit(node));
            public override void ExplicitVisit(CreateOrAlterViewStatement node) =>
                Module(SqlObjectKind.View, SqlAction.CreateOrAlter, node.SchemaObjectName, null, node, () => base.ExplicitVisit(node));

            public override void Visit(CreateTypeTableStatement node) => Add(SqlObjectKind.Type, SqlAction.Create, node.Name, node);

            public override void Visit(CreateTableStatement node)
            {
                var op = Add(SqlObjectKind.Table, SqlAction.Create, node.SchemaObjectName, node);
                if (op != null && node.Definition != null)
                    op.Columns.AddRange(node.Definition.ColumnDefinitions.Select(c => c.ColumnIdentifier.Value));
            }

            public override void Visit(AlterTableAddTableElementStatement node)
            {
                var op = Add(SqlObjectKind.Table, SqlAction.AddColumns, node.SchemaObjectName, node);
                if (op != null)
                    op.Columns.AddRange(node.Definition.ColumnDefinitions.Select(c => c.ColumnIdentifier.Value));
            }

            public override void Visit(AlterTableAlterColumnStatement node) =>
                Add(SqlObjectKind.Table, SqlAction.AlterColumns, node.SchemaObjectName, node)?.Columns.Add(node.ColumnIdentifier.Value);

            public override void Visit(AlterTableDropTableElementStatement node)
            {
                var op = Add(SqlObjectKind.Table, SqlAction.DropColumns, node.SchemaObjectName, node);
                if (op != null)
                    op.Columns.AddRange(node.AlterTableDropTableElements.Where(e => e.TableElementType == TableElementType.Column).Select(e => e.Name.Value));
            }

            public override void Visit(DropTableStatement node) { foreach (var o in node.Objects) Add(SqlObjectKind.Table, SqlAction.Drop, o, node); }
            public override void Visit(DropViewStatement node) { foreach (var o in node.Objects) Add(SqlObjectKind.View, SqlAction.Drop, o, node); }
            public override void Visit(DropFunctionStatement node) { foreach (var o in node.Objects) Add(SqlObjectKind.Function, SqlAction.Drop, o, node); }
            public override void Visit(DropProcedureStatement node) { foreach (var o in node.Objects) Add(SqlObjectKind.Procedure, SqlAction.Drop, o, node); }

            public override void Visit(NamedTableReference node)
            {
                if (node.SchemaObject.SchemaIdentifier == null && _names.Local.Contains(Name(node.SchemaObject)))
                    return;
                Add(SqlObjectKind.Table, SqlAction.Reference, node.SchemaObject, node);
            }

            public override void Visit(SchemaObjectFunctionTableReference node)
            {
                // Xml.nodes(...) is a method of a column, not a function of a schema.
                var schema = node.SchemaObject.SchemaIdentifier?.Value;
                if (schema != null && !string.Equals(schema, "dbo", StringComparison.OrdinalIgnoreCase))
                    return;
                var op = Add(SqlObjectKind.Function, SqlAction.Reference, node.SchemaObject, node);
                if (op != null)
                    op.Arguments = string.Join(", ", node.Parameters.Select(Text));
            }

            public override void Visit(FunctionCall node)
            {
                // A user function is called by its schema (dbo.Name(...)); X.nodes(...) and the like are methods of a column.
                if (node.CallTarget is MultiPartIdentifierCallTarget target && target.MultiPartIdentifier.Identifiers.Count == 1
                    && string.Equals(target.MultiPartIdentifier.Identifiers[0].Value, "dbo", StringComparison.OrdinalIgnoreCase))
                {
                    var name = new SchemaObjectName();
                    name.Identifiers.Add(target.MultiPartIdentifier.Identifiers[0]);
                    name.Identifiers.Add(node.FunctionName);
                    var op = Add(SqlObjectKind.Function, SqlAction.Reference, name, node);
                    if (op != null)
                        op.Arguments = string.Join(", ", node.Parameters.Select(Text));
                }
            }

            public override void Visit(ExecuteSpecification node)
            {
                switch (node.ExecutableEntity)
                {
                    case ExecutableProcedureReference proc when proc.ProcedureReference?.ProcedureReference != null:
                    {
                        var name = proc.ProcedureReference.ProcedureReference.Name;
                        if (string.Equals(Name(name), "sp_executesql", StringComparison.OrdinalIgnoreCase))
                        {
                            if (proc.Parameters.Count > 0 && proc.Parameters[0].ParameterValue is StringLiteral s)
                                Parse(s.Value, _result, Guarded, _within, true);
                            return;
                        }
                        var op = Add(SqlObjectKind.Procedure, SqlAction.Execute, name, node);
                        if (op != null)
                            op.Arguments = string.Join(", ", proc.Parameters.Select(p => (p.Variable != null ? p.Variable.Name + "=" : "") + Text(p.ParameterValue)));
                        return;
                    }
                    case ExecutableStringList list:
                    {
                        // Variables in the text are left out: what they add is not known here.
                        var text = string.Concat(list.Strings.Select(s => s is StringLiteral l ? l.Value : ""));
                        if (text.Trim().Length > 0)
                            Parse(text, _result, Guarded, _within, true);
                        return;
                    }
                }
            }
        }
    }
}
