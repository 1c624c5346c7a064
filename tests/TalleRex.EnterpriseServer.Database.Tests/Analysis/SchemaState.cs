using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FluentMigrator;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    /// <summary>
    /// The objects a database holds while the scripts and migrations run over it, statement by statement as SQL
    /// Server takes them: tables with their columns, views, functions, procedures with their parameters, table
    /// types, and the names of indexes and constraints. An IF whose condition asks the catalog (OBJECT_ID,
    /// COL_LENGTH, EXISTS over sys.* or INFORMATION_SCHEMA) takes the branch the state gives; one that asks the
    /// data runs both branches as guarded. Bodies of procedures, views and functions are not run.
    /// Faults lists each statement that needs an object that does not stand (or creates one that does).
    /// </summary>
    public sealed class SchemaState : IQuerySchema
    {
        static readonly StringComparer Names = StringComparer.OrdinalIgnoreCase;
        public readonly Dictionary<string, HashSet<string>> Tables = new Dictionary<string, HashSet<string>>(Names);
        public readonly HashSet<string> Views = new HashSet<string>(Names);
        public readonly HashSet<string> Functions = new HashSet<string>(Names);
        public readonly HashSet<string> Types = new HashSet<string>(Names);
        public readonly HashSet<string> Indexes = new HashSet<string>(Names);
        public readonly HashSet<string> Constraints = new HashSet<string>(Names);
        public readonly Dictionary<string, List<SqlParameterDefinition>> Procedures = new Dictionary<string, List<SqlParameterDefinition>>(Names);
        public readonly List<string> Faults = new List<string>();
        /// <summary>The statement (its migration) that dropped each procedure, view, function or table that no longer stands.</summary>
        public readonly Dictionary<string, string> DroppedBy = new Dictionary<string, string>(Names);

        string _at;
        string _text;

        public string DatabaseType => "SqlServer2016";
        public IList<string> DatabaseTypeAliases => new List<string>();
        public bool SchemaExists(string schemaName) => true;
        public bool TableExists(string schemaName, string tableName) => Tables.ContainsKey(tableName);
        public bool ColumnExists(string schemaName, string tableName, string columnName) => Tables.TryGetValue(tableName, out var c) && c.Contains(columnName);
        public bool ConstraintExists(string schemaName, string tableName, string constraintName) => Constraints.Contains(constraintName);
        public bool IndexExists(string schemaName, string tableName, string indexName) => Indexes.Contains(indexName);
        public bool SequenceExists(string schemaName, string sequenceName) => false;
        public bool DefaultValueExists(string schemaName, string tableName, string columnName, object defaultValue) => false;

        public void AddTable(string name, params string[] columns) => Tables[name] = new HashSet<string>(columns, Names);

        /// <summary>Runs one statement's SQL (its parsed text) over the state; at names the statement in faults.</summary>
        public void Run(TSqlFragment fragment, string text, string at)
        {
            if (!(fragment is TSqlScript script))
                return;
            _at = at;
            _text = text;
            foreach (var batch in script.Batches)
                Run(batch.Statements, false);
        }

        void Fault(bool guarded, TSqlFragment node, string message)
        {
            if (!guarded)
                Faults.Add($"{_at}, line {node.StartLine}: {message}");
        }

        static string Last(string literal)
        {
            var parts = literal.Split('.');
            return parts[parts.Length - 1].Trim().Trim('[', ']');
        }

        static string Name(SchemaObjectName name) => name?.BaseIdentifier?.Value;

        static bool Outside(SchemaObjectName name) => name == null || name.DatabaseIdentifier != null || Name(name).StartsWith("#")
            || name.SchemaIdentifier != null && !string.Equals(name.SchemaIdentifier.Value, "dbo", StringComparison.OrdinalIgnoreCase);

        bool Exists(string name) => Tables.ContainsKey(name) || Views.Contains(name) || Functions.Contains(name) || Procedures.ContainsKey(name) || Types.Contains(name);

        void Run(IList<TSqlStatement> statements, bool guarded)
        {
            foreach (var s in statements)
                Run(s, guarded);
        }

        void Run(TSqlStatement s, bool guarded)
        {
            switch (s)
            {
                case BeginEndBlockStatement b: Run(b.StatementList.Statements, guarded); return;
                case TryCatchStatement t: Run(t.TryStatements.Statements, guarded); return;
                case WhileStatement w: Run(w.Statement, true); return;
                case IfStatement i:
                {
                    var known = Eval(i.Predicate);
                    if (known != false) Run(i.ThenStatement, guarded || known == null);
                    if (known != true && i.ElseStatement != null) Run(i.ElseStatement, guarded || known == null);
                    return;
                }
                case CreateTableStatement c:
                {
                    if (Outside(c.SchemaObjectName)) return;
                    var name = Name(c.SchemaObjectName);
                    if (Tables.ContainsKey(name)) { Fault(guarded, s, $"CREATE TABLE {name}: the table already stands"); return; }
                    AddTable(name, c.Definition?.ColumnDefinitions.Select(d => d.ColumnIdentifier.Value).ToArray() ?? new string[0]);
                    if (c.Definition != null)
                        Keys(name, c.Definition.TableConstraints.Concat(c.Definition.ColumnDefinitions.SelectMany(d => d.Constraints)), guarded, s);
                    return;
                }
                case AlterTableStatement a:
                {
                    if (Outside(a.SchemaObjectName)) return;
                    var name = Name(a.SchemaObjectName);
                    if (!Tables.TryGetValue(name, out var columns)) { Fault(guarded, s, $"ALTER TABLE {name}: no such table"); return; }
                    if (a is AlterTableAddTableElementStatement add)
                    {
                        columns.UnionWith(add.Definition.ColumnDefinitions.Select(d => d.ColumnIdentifier.Value));
                        Keys(name, add.Definition.TableConstraints.Concat(add.Definition.ColumnDefinitions.SelectMany(d => d.Constraints)), guarded, s);
                    }
                    else if (a is AlterTableDropTableElementStatement drop)
                        foreach (var e in drop.AlterTableDropTableElements)
                            if (e.TableElementType == TableElementType.Column) columns.Remove(e.Name.Value);
                            else Constraints.Remove(e.Name.Value);
                    return;
                }
                case CreateIndexStatement ix:
                    if (Outside(ix.OnName)) return;
                    if (!Tables.ContainsKey(Name(ix.OnName)) && !Views.Contains(Name(ix.OnName))) Fault(guarded, s, $"CREATE INDEX {ix.Name.Value}: no table {Name(ix.OnName)}");
                    else Indexes.Add(ix.Name.Value);
                    return;
                case DropIndexStatement di:
                    foreach (var c in di.DropIndexClauses.OfType<DropIndexClause>())
                        Indexes.Remove(c.Index.Value);
                    return;
                case DropTableStatement d: Drop(d, d.Objects, n => Tables.Remove(n), "TABLE", guarded); return;
                case DropViewStatement d: Drop(d, d.Objects, Views.Remove, "VIEW", guarded); return;
                case DropFunctionStatement d: Drop(d, d.Objects, Functions.Remove, "FUNCTION", guarded); return;
                case DropProcedureStatement d: Drop(d, d.Objects, n => Procedures.Remove(n), "PROCEDURE", guarded); return;
                case CreateTypeTableStatement t: if (!Outside(t.Name)) Types.Add(Name(t.Name)); return;
                case CreateProcedureStatement p: Module(s, p.ProcedureReference.Name, Procedures.ContainsKey, n => Procedures[n] = SqlObjects.Parameters(p.Parameters), "PROCEDURE", 1, guarded); return;
                case AlterProcedureStatement p: Module(s, p.ProcedureReference.Name, Procedures.ContainsKey, n => Procedures[n] = SqlObjects.Parameters(p.Parameters), "PROCEDURE", 2, guarded); return;
                case CreateOrAlterProcedureStatement p: Module(s, p.ProcedureReference.Name, Procedures.ContainsKey, n => Procedures[n] = SqlObjects.Parameters(p.Parameters), "PROCEDURE", 3, guarded); return;
                case CreateViewStatement v: Module(s, v.SchemaObjectName, Views.Contains, n => Views.Add(n), "VIEW", 1, guarded); return;
                case AlterViewStatement v: Module(s, v.SchemaObjectName, Views.Contains, n => Views.Add(n), "VIEW", 2, guarded); return;
                case CreateOrAlterViewStatement v: Module(s, v.SchemaObjectName, Views.Contains, n => Views.Add(n), "VIEW", 3, guarded); return;
                case CreateFunctionStatement f: Module(s, f.Name, Functions.Contains, n => Functions.Add(n), "FUNCTION", 1, guarded); return;
                case AlterFunctionStatement f: Module(s, f.Name, Functions.Contains, n => Functions.Add(n), "FUNCTION", 2, guarded); return;
                case CreateOrAlterFunctionStatement f: Module(s, f.Name, Functions.Contains, n => Functions.Add(n), "FUNCTION", 3, guarded); return;
                case ExecuteStatement e: Execute(e, guarded); return;
            }
        }

        void Keys(string table, IEnumerable<ConstraintDefinition> constraints, bool guarded, TSqlFragment node)
        {
            foreach (var c in constraints)
            {
                if (c.ConstraintIdentifier != null)
                    Constraints.Add(c.ConstraintIdentifier.Value);
                if (c is ForeignKeyConstraintDefinition fk && !Outside(fk.ReferenceTableName) && !Tables.ContainsKey(Name(fk.ReferenceTableName)))
                    Fault(guarded, node, $"key {c.ConstraintIdentifier?.Value} of {table}: no table {Name(fk.ReferenceTableName)}");
            }
        }

        void Drop(TSqlStatement s, IList<SchemaObjectName> objects, Func<string, bool> remove, string kind, bool guarded)
        {
            bool ifExists = s is DropObjectsStatement d && d.IsIfExists;
            foreach (var o in objects.Where(o => !Outside(o)))
                if (remove(Name(o)))
                    DroppedBy[Name(o)] = _at;
                else if (!ifExists)
                    Fault(guarded, s, $"DROP {kind} {Name(o)}: it does not stand");
        }

        /// <summary>action: 1 CREATE, 2 ALTER, 3 CREATE OR ALTER.</summary>
        void Module(TSqlStatement s, SchemaObjectName name, Func<string, bool> exists, Action<string> define, string kind, int action, bool guarded)
        {
            if (Outside(name))
                return;
            var n = Name(name);
            if (action == 1 && exists(n)) { Fault(guarded, s, $"CREATE {kind} {n}: it already stands"); return; }
            if (action == 2 && !exists(n)) { Fault(guarded, s, $"ALTER {kind} {n}: it does not stand"); if (guarded) return; }
            define(n);
        }

        void Execute(ExecuteStatement e, bool guarded)
        {
            switch (e.ExecuteSpecification.ExecutableEntity)
            {
                case ExecutableStringList list:
                    var text = string.Concat(list.Strings.Select(x => x is StringLiteral l ? l.Value : ""));
                    RunText(text, guarded || list.Strings.Any(x => !(x is StringLiteral)));
                    return;
                case ExecutableProcedureReference proc when proc.ProcedureReference?.ProcedureReference != null:
                {
                    var name = proc.ProcedureReference.ProcedureReference.Name;
                    var n = Name(name);
                    var args = proc.Parameters.Select(p => (p.Variable?.Name, (p.ParameterValue as StringLiteral)?.Value)).ToList();
                    if (string.Equals(n, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                    {
                        if (args.Count > 0 && args[0].Value != null)
                            RunText(args[0].Value, guarded);
                        return;
                    }
                    if (string.Equals(n, "sp_rename", StringComparison.OrdinalIgnoreCase))
                    {
                        string Arg(int i, string named) => args.FirstOrDefault(a => string.Equals(a.Name, named, StringComparison.OrdinalIgnoreCase)).Value
                            ?? (i < args.Count && args[i].Name == null ? args[i].Value : null);
                        Rename(e, Arg(0, "@objname"), Arg(1, "@newname"), Arg(2, "@objtype"), guarded);
                        return;
                    }
                    if (Outside(name) || n.StartsWith("sp_", StringComparison.OrdinalIgnoreCase) || n.StartsWith("xp_", StringComparison.OrdinalIgnoreCase))
                        return;
                    if (!Procedures.ContainsKey(n))
                        Fault(guarded, e, $"EXEC {n}: no such procedure");
                    return;
                }
            }
        }

        void RunText(string text, bool guarded)
        {
            var fragment = SqlObjects.NewParser().Parse(new System.IO.StringReader(text), out var errors);
            if (fragment is TSqlScript script && errors.Count == 0)
                foreach (var batch in script.Batches)
                    Run(batch.Statements, guarded);
        }

        void Rename(TSqlFragment node, string objname, string newname, string type, bool guarded)
        {
            if (objname == null || newname == null)
            {
                // Names in variables: the pairs of literals the statement lists (Migration4922's table of renames),
                // each renamed where the old table stands and the new does not, as its loop does.
                foreach (Match m in Regex.Matches(_text, @"\(\s*N?'(\w+)'\s*,\s*N?'(\w+)'\s*\)"))
                    if (Tables.TryGetValue(m.Groups[1].Value, out var cols) && !Tables.ContainsKey(m.Groups[2].Value))
                    {
                        Tables.Remove(m.Groups[1].Value);
                        Tables[m.Groups[2].Value] = cols;
                    }
                return;
            }
            var parts = objname.Replace("[", "").Replace("]", "").Split('.').ToList();
            if (parts.Count > 1 && string.Equals(parts[0], "dbo", StringComparison.OrdinalIgnoreCase))
                parts.RemoveAt(0);
            newname = Last(newname);
            if (string.Equals(type, "COLUMN", StringComparison.OrdinalIgnoreCase) || (type == null && parts.Count == 2 && Tables.TryGetValue(parts[0], out var c0) && c0.Contains(parts[1])))
            {
                if (!Tables.TryGetValue(parts[0], out var columns) || !columns.Remove(parts[parts.Count - 1]))
                    Fault(guarded, node, $"sp_rename {objname}: no such column");
                else
                    columns.Add(newname);
                return;
            }
            if (parts.Count == 2 || string.Equals(type, "INDEX", StringComparison.OrdinalIgnoreCase))
            {
                // An index or a constraint of a table.
                if (Indexes.Remove(parts[parts.Count - 1])) Indexes.Add(newname);
                if (Constraints.Remove(parts[parts.Count - 1])) Constraints.Add(newname);
                return;
            }
            var old = parts[0];
            if (Tables.TryGetValue(old, out var t)) { Tables.Remove(old); Tables[newname] = t; }
            else if (Procedures.TryGetValue(old, out var p)) { Procedures.Remove(old); Procedures[newname] = p; }
            else if (Views.Remove(old)) Views.Add(newname);
            else if (Functions.Remove(old)) Functions.Add(newname);
            else if (Constraints.Remove(old)) Constraints.Add(newname);
            else Fault(guarded, node, $"sp_rename {objname}: it does not stand");
        }

        // ---- conditions --------------------------------------------------------------------------------------

        /// <summary>True or false where the condition asks the catalog about named objects; null where it asks the data.</summary>
        bool? Eval(BooleanExpression e)
        {
            switch (e)
            {
                case BooleanParenthesisExpression p: return Eval(p.Expression);
                case BooleanNotExpression n: return !Eval(n.Expression);
                case BooleanBinaryExpression b:
                {
                    var l = Eval(b.FirstExpression);
                    var r = Eval(b.SecondExpression);
                    if (b.BinaryExpressionType == BooleanBinaryExpressionType.And)
                        return l == false || r == false ? false : l == true && r == true ? true : (bool?)null;
                    return l == true || r == true ? true : l == false && r == false ? false : (bool?)null;
                }
                case BooleanIsNullExpression isNull:
                {
                    var v = Catalog(isNull.Expression);
                    return v == null ? null : isNull.IsNot ? v : !v;
                }
                case BooleanComparisonExpression c when c.ComparisonType == BooleanComparisonType.GreaterThan && c.SecondExpression is IntegerLiteral:
                    return Catalog(c.FirstExpression);
                case ExistsPredicate x:
                    return Exists(x.Subquery.QueryExpression);
            }
            return null;
        }

        static string Literal(ScalarExpression e) => (e as StringLiteral)?.Value;

        /// <summary>Whether OBJECT_ID(...), COL_LENGTH(...) or TYPE_ID(...) is not null.</summary>
        bool? Catalog(ScalarExpression e)
        {
            if (!(e is FunctionCall f) || f.CallTarget != null)
                return null;
            var args = f.Parameters.Select(Literal).ToList();
            if (args.Count == 0 || args.Any(a => a == null))
                return null;
            switch (f.FunctionName.Value.ToUpperInvariant())
            {
                case "OBJECT_ID": return ObjectExists(Last(args[0]), args.Count > 1 ? args[1].Trim() : null);
                case "COL_LENGTH": return args.Count == 2 ? ColumnExists(null, Last(args[0]), args[1]) : null;
                case "TYPE_ID": return Types.Contains(Last(args[0]));
            }
            return null;
        }

        bool? ObjectExists(string name, string type)
        {
            switch ((type ?? "").ToUpperInvariant())
            {
                case "": return Exists(name) || Constraints.Contains(name);
                case "U": return Tables.ContainsKey(name);
                case "P": case "PC": return Procedures.ContainsKey(name);
                case "V": return Views.Contains(name);
                case "FN": case "IF": case "TF": return Functions.Contains(name);
                case "F": case "PK": case "UQ": case "D": case "C": return Constraints.Contains(name);
                case "TT": return Types.Contains(name);
            }
            return null;
        }

        enum View { Objects, Tables, Procedures, Views, Routines, Columns, Indexes, Constraints, Types, Other }

        static View Classify(SchemaObjectName n)
        {
            var schema = n.SchemaIdentifier?.Value?.ToLowerInvariant();
            var name = Name(n).ToLowerInvariant();
            if (schema == "information_schema")
                return name switch { "tables" => View.Tables, "columns" => View.Columns, "routines" => View.Routines, "views" => View.Views, _ => View.Other };
            if (schema != "sys")
                return View.Other;
            return name switch
            {
                "objects" or "all_objects" => View.Objects,
                "tables" => View.Tables,
                "procedures" => View.Procedures,
                "views" => View.Views,
                "columns" or "all_columns" => View.Columns,
                "indexes" => View.Indexes,
                "foreign_keys" or "key_constraints" or "default_constraints" or "check_constraints" => View.Constraints,
                "types" or "table_types" => View.Types,
                _ => View.Other,
            };
        }

        /// <summary>EXISTS (SELECT ... FROM a catalog view WHERE its name columns equal literals).</summary>
        bool? Exists(QueryExpression query)
        {
            while (query is QueryParenthesisExpression qp)
                query = qp.QueryExpression;
            if (!(query is QuerySpecification spec) || spec.FromClause == null)
                return null;
            var views = new Dictionary<string, View>(Names);
            var order = new List<View>();
            var conditions = new List<BooleanExpression>();
            void From(TableReference t)
            {
                switch (t)
                {
                    case NamedTableReference n:
                        var v = Classify(n.SchemaObject);
                        views[n.Alias?.Value ?? Name(n.SchemaObject)] = v;
                        order.Add(v);
                        break;
                    case QualifiedJoin j:
                        From(j.FirstTableReference);
                        From(j.SecondTableReference);
                        conditions.Add(j.SearchCondition);
                        break;
                    default:
                        order.Add(View.Other);
                        break;
                }
            }
            foreach (var t in spec.FromClause.TableReferences)
                From(t);
            if (order.Count == 0 || order.Any(v => v == View.Other))
                return null;
            if (spec.WhereClause?.SearchCondition != null)
                conditions.Add(spec.WhereClause.SearchCondition);

            // Facts: (view, column) = literal, and (view, object_id column) = OBJECT_ID(literal).
            var facts = new List<(View View, string Column, string Value)>();
            bool Collect(BooleanExpression c)
            {
                switch (c)
                {
                    case BooleanParenthesisExpression p: return Collect(p.Expression);
                    case BooleanBinaryExpression b when b.BinaryExpressionType == BooleanBinaryExpressionType.And:
                        return Collect(b.FirstExpression) && Collect(b.SecondExpression);
                    case BooleanBinaryExpression _: return false;
                    case BooleanComparisonExpression cmp when cmp.ComparisonType == BooleanComparisonType.Equals:
                        Fact(cmp.FirstExpression, cmp.SecondExpression);
                        Fact(cmp.SecondExpression, cmp.FirstExpression);
                        return true;
                    default: return true;
                }
            }
            void Fact(ScalarExpression column, ScalarExpression value)
            {
                if (!(column is ColumnReferenceExpression col) || col.MultiPartIdentifier == null)
                    return;
                var ids = col.MultiPartIdentifier.Identifiers;
                var view = ids.Count > 1 && views.TryGetValue(ids[ids.Count - 2].Value, out var v) ? v : order[0];
                var name = ids[ids.Count - 1].Value.ToLowerInvariant();
                string text = Literal(value);
                if (text == null && value is FunctionCall f && f.CallTarget == null && f.FunctionName.Value.Equals("OBJECT_ID", StringComparison.OrdinalIgnoreCase) && f.Parameters.Count > 0)
                    text = Literal(f.Parameters[0]) is string s ? "#" + Last(s) : null;
                if (text != null)
                    facts.Add((view, name, text));
            }
            foreach (var c in conditions)
                if (!Collect(c))
                    return null;

            string Get(Func<(View View, string Column, string Value), bool> match) => facts.Where(match).Select(f => f.Value.TrimStart('#')).FirstOrDefault();
            bool IsObject(View v) => v == View.Objects || v == View.Tables || v == View.Procedures || v == View.Views || v == View.Routines;
            var main = order[0];
            if (order.Contains(View.Columns))
            {
                var table = Get(f => f.View == View.Columns && (f.Column == "table_name" || f.Column == "object_id" && f.Value.StartsWith("#")))
                    ?? Get(f => IsObject(f.View) && f.Column == "name") ?? Get(f => f.Value.StartsWith("#"));
                var column = Get(f => f.View == View.Columns && (f.Column == "name" || f.Column == "column_name"));
                if (table == null)
                    return null;
                return TableOrColumn(Last(table), column);
            }
            if (main == View.Indexes)
            {
                var index = Get(f => f.View == View.Indexes && f.Column == "name");
                return index == null ? null : Indexes.Contains(index);
            }
            if (main == View.Constraints)
            {
                var constraint = Get(f => f.Column == "name") ?? Get(f => f.Column == "object_id" && f.Value.StartsWith("#"));
                return constraint == null ? null : Constraints.Contains(Last(constraint));
            }
            if (main == View.Types)
            {
                var type = Get(f => f.Column == "name");
                return type == null ? null : Types.Contains(type);
            }
            var objectName = Get(f => f.Column == "name" || f.Column == "table_name" || f.Column == "routine_name") ?? Get(f => f.Column == "object_id" && f.Value.StartsWith("#"));
            if (objectName == null)
                return null;
            objectName = Last(objectName);
            var kind = Get(f => f.Column == "type" || f.Column == "xtype" || f.Column == "routine_type" || f.Column == "table_type");
            switch (main)
            {
                case View.Tables: return kind != null && kind.Equals("VIEW", StringComparison.OrdinalIgnoreCase) ? Views.Contains(objectName) : Tables.ContainsKey(objectName);
                case View.Procedures: return Procedures.ContainsKey(objectName);
                case View.Views: return Views.Contains(objectName);
                case View.Routines: return kind == null ? Procedures.ContainsKey(objectName) || Functions.Contains(objectName) : kind.Equals("PROCEDURE", StringComparison.OrdinalIgnoreCase) ? Procedures.ContainsKey(objectName) : Functions.Contains(objectName);
            }
            return kind == null ? Exists(objectName) || Constraints.Contains(objectName) : ObjectExists(objectName, kind.Trim());
        }

        bool TableOrColumn(string table, string column) => column == null ? Tables.ContainsKey(table) || Views.Contains(table) : ColumnExists(null, table, column);
    }
}
