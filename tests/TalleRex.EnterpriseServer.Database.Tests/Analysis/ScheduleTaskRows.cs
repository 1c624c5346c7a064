using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    /// <summary>
    /// The rows of ScheduleTasks and ScheduleTaskParameters as a new database gets them: the INSERT, UPDATE and DELETE
    /// statements of the scripts and migrations run in order over these two tables, with their variables, IF [NOT]
    /// EXISTS checks and REPLACE updates. A check of another table finds it empty; another IF is taken. An INSERT of a key
    /// that stands, or of a value that cannot be worked out, is a problem (the statement would fail or is not followed).
    /// </summary>
    public sealed class ScheduleTaskRows
    {
        static readonly Dictionary<string, string[]> Columns = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["ScheduleTasks"] = new[] { "TaskID", "TaskType", "RoleID", "MaxNumberOfSimultaneousTasks" },
            ["ScheduleTaskParameters"] = new[] { "TaskID", "ParameterID", "DataTypeID", "DefaultValue", "ParameterOrder" },
        };

        static readonly Dictionary<string, string[]> Keys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["ScheduleTasks"] = new[] { "TaskID" },
            ["ScheduleTaskParameters"] = new[] { "TaskID", "ParameterID" },
        };

        sealed class Unknown
        {
            public static readonly Unknown Value = new Unknown();
        }

        public readonly Dictionary<string, List<Dictionary<string, object>>> Tables = Columns.Keys
            .ToDictionary(t => t, t => new List<Dictionary<string, object>>(), StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Problems = new List<string>();

        public IEnumerable<Dictionary<string, object>> Tasks => Tables["ScheduleTasks"];
        public IEnumerable<Dictionary<string, object>> Parameters => Tables["ScheduleTaskParameters"];

        string _source;
        Dictionary<string, object> _variables;

        public void Run(string source, string sql)
        {
            if (sql == null || sql.IndexOf("ScheduleTask", StringComparison.OrdinalIgnoreCase) < 0)
                return;
            _source = source;
            var script = SqlObjects.NewParser().Parse(new StringReader(sql), out _) as TSqlScript;
            foreach (var batch in script?.Batches ?? new List<TSqlBatch>())
            {
                _variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var statement in batch.Statements)
                    Execute(statement);
            }
        }

        void Execute(TSqlStatement statement)
        {
            switch (statement)
            {
                case DeclareVariableStatement declare:
                    foreach (var d in declare.Declarations)
                        _variables[d.VariableName.Value] = d.Value == null ? null : Evaluate(d.Value, null);
                    break;
                case SetVariableStatement set when set.Expression != null:
                    var value = Evaluate(set.Expression, null);
                    if (set.AssignmentKind == AssignmentKind.AddEquals)
                        value = Add(_variables.TryGetValue(set.Variable.Name, out var old) ? old : null, value);
                    _variables[set.Variable.Name] = value;
                    break;
                case IfStatement ifStatement:
                    if (Test(ifStatement.Predicate, null) != false)
                        Execute(ifStatement.ThenStatement);
                    else if (ifStatement.ElseStatement != null)
                        Execute(ifStatement.ElseStatement);
                    break;
                case BeginEndBlockStatement block:
                    foreach (var s in block.StatementList.Statements)
                        Execute(s);
                    break;
                case TryCatchStatement tryCatch:
                    foreach (var s in tryCatch.TryStatements.Statements)
                        Execute(s);
                    break;
                case InsertStatement insert:
                    Insert(insert.InsertSpecification);
                    break;
                case UpdateStatement update:
                    Update(update.UpdateSpecification);
                    break;
                case DeleteStatement delete:
                    Delete(delete.DeleteSpecification);
                    break;
            }
        }

        string Table(TableReference reference) =>
            reference is NamedTableReference named && named.SchemaObject.DatabaseIdentifier == null
            && Columns.ContainsKey(named.SchemaObject.BaseIdentifier.Value) ? named.SchemaObject.BaseIdentifier.Value : null;

        /// <summary>The table an UPDATE or DELETE changes: its target, or the table its FROM names under the target's alias.</summary>
        string Target(TableReference target, FromClause from)
        {
            var table = Table(target);
            if (table != null || from == null || !(target is NamedTableReference alias))
                return table;
            return from.TableReferences.OfType<NamedTableReference>()
                .Where(t => string.Equals(t.Alias?.Value, alias.SchemaObject.BaseIdentifier.Value, StringComparison.OrdinalIgnoreCase))
                .Select(Table).FirstOrDefault(t => t != null);
        }

        void Insert(InsertSpecification insert)
        {
            var table = Table(insert.Target);
            if (table == null)
                return;
            var columns = insert.Columns.Count > 0
                ? insert.Columns.Select(c => c.MultiPartIdentifier.Identifiers.Last().Value).ToArray()
                : Columns[table];
            var rows = new List<IList<ScalarExpression>>();
            switch (insert.InsertSource)
            {
                case ValuesInsertSource values:
                    rows.AddRange(values.RowValues.Select(r => r.ColumnValues));
                    break;
                case SelectInsertSource select when select.Select is QuerySpecification query:
                    // INSERT ... SELECT constants [WHERE NOT EXISTS ...] without a FROM, or FROM a table of its own.
                    if (query.FromClause != null)
                    {
                        if (query.FromClause.TableReferences.Count != 1 || Table(query.FromClause.TableReferences[0]) == null)
                            return;
                        foreach (var source in Rows(query.FromClause.TableReferences[0], query.WhereClause?.SearchCondition).ToList())
                            Add(table, columns, query.SelectElements.Select(e => Evaluate(((SelectScalarExpression)e).Expression, source)).ToList(), insert);
                        return;
                    }
                    if (query.WhereClause == null || Test(query.WhereClause.SearchCondition, null) != false)
                        rows.Add(query.SelectElements.OfType<SelectScalarExpression>().Select(e => e.Expression).ToList());
                    break;
                default:
                    Problems.Add($"{_source}: an INSERT into {table} not followed: {Text(insert)}");
                    return;
            }
            foreach (var row in rows)
                Add(table, columns, row.Select(e => Evaluate(e, null)).ToList(), insert);
        }

        void Add(string table, string[] columns, List<object> values, TSqlFragment statement)
        {
            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < columns.Length && i < values.Count; i++)
                row[columns[i]] = values[i];
            var key = Keys[table];
            if (key.Any(k => !(row.TryGetValue(k, out var v) && v is string)))
            {
                Problems.Add($"{_source}: an INSERT into {table} whose key is not known: {Text(statement)}");
                return;
            }
            if (Tables[table].Any(r => key.All(k => Same(r[k], row[k]))))
            {
                Problems.Add($"{_source}: an INSERT into {table} of a key that stands ({string.Join(", ", key.Select(k => row[k]))}): the statement fails");
                return;
            }
            Tables[table].Add(row);
        }

        void Update(UpdateSpecification update)
        {
            var table = Target(update.Target, update.FromClause);
            if (table == null)
                return;
            foreach (var row in Tables[table].Where(r => Test(update.WhereClause?.SearchCondition, r) != false).ToList())
            {
                var changes = update.SetClauses.OfType<AssignmentSetClause>().Where(s => s.Column != null)
                    .Select(s => (Column: s.Column.MultiPartIdentifier.Identifiers.Last().Value, Value: Evaluate(s.NewValue, row))).ToList();
                foreach (var (column, value) in changes)
                    row[column] = value;
            }
        }

        void Delete(DeleteSpecification delete)
        {
            var table = Target(delete.Target, delete.FromClause);
            if (table != null)
                Tables[table].RemoveAll(r => Test(delete.WhereClause?.SearchCondition, r) != false);
        }

        IEnumerable<Dictionary<string, object>> Rows(TableReference from, BooleanExpression where)
        {
            var table = Table(from);
            return table == null
                ? Enumerable.Empty<Dictionary<string, object>>()
                : Tables[table].Where(r => Test(where, r) == true);
        }

        /// <summary>True, false, or null where the condition cannot be worked out here.</summary>
        bool? Test(BooleanExpression condition, Dictionary<string, object> row)
        {
            switch (condition)
            {
                case null:
                    return true;
                case BooleanParenthesisExpression p:
                    return Test(p.Expression, row);
                case BooleanNotExpression not:
                    return !Test(not.Expression, row);
                case BooleanBinaryExpression binary:
                {
                    var left = Test(binary.FirstExpression, row);
                    var right = Test(binary.SecondExpression, row);
                    return binary.BinaryExpressionType == BooleanBinaryExpressionType.And
                        ? (left == false || right == false ? false : left == true && right == true ? true : null)
                        : (left == true || right == true ? true : left == false && right == false ? false : null);
                }
                case ExistsPredicate exists:
                    return Query(exists.Subquery.QueryExpression, row).Any();
                case BooleanComparisonExpression comparison:
                {
                    var left = Evaluate(comparison.FirstExpression, row);
                    var right = Evaluate(comparison.SecondExpression, row);
                    if (left is Unknown || right is Unknown)
                        return null;
                    if (left == null || right == null)
                        return false;
                    return comparison.ComparisonType switch
                    {
                        BooleanComparisonType.Equals => Same(left, right),
                        BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => !Same(left, right),
                        _ => null,
                    };
                }
                case InPredicate inPredicate when inPredicate.Subquery == null:
                {
                    var value = Evaluate(inPredicate.Expression, row);
                    if (value is Unknown)
                        return null;
                    var found = inPredicate.Values.Select(v => Evaluate(v, row)).Any(v => Same(v, value));
                    return inPredicate.NotDefined ? !found : found;
                }
                case LikePredicate like:
                {
                    var value = Evaluate(like.FirstExpression, row) as string;
                    var pattern = Evaluate(like.SecondExpression, row) as string;
                    if (value == null || pattern == null)
                        return null;
                    var regex = "^" + Regex.Replace(pattern, @"\[[^\]]*\]|%|_|[^%_\[]+", m =>
                        m.Value == "%" ? ".*" : m.Value == "_" ? "." : m.Value.StartsWith("[") ? m.Value : Regex.Escape(m.Value)) + "$";
                    var match = Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    return like.NotDefined ? !match : match;
                }
                case BooleanIsNullExpression isNull:
                {
                    var value = Evaluate(isNull.Expression, row);
                    if (value is Unknown)
                        return null;
                    return (value == null) != isNull.IsNot;
                }
                default:
                    return null;
            }
        }

        /// <summary>The rows a subquery over one of the two tables finds; none for another table (a new database's).</summary>
        IEnumerable<Dictionary<string, object>> Query(QueryExpression query, Dictionary<string, object> outer)
        {
            while (query is QueryParenthesisExpression p)
                query = p.QueryExpression;
            if (!(query is QuerySpecification spec) || spec.FromClause == null || spec.FromClause.TableReferences.Count != 1)
                return Enumerable.Empty<Dictionary<string, object>>();
            return Rows(spec.FromClause.TableReferences[0], spec.WhereClause?.SearchCondition);
        }

        object Evaluate(ScalarExpression expression, Dictionary<string, object> row)
        {
            switch (expression)
            {
                case StringLiteral s:
                    return s.Value;
                case IntegerLiteral i:
                    return long.Parse(i.Value, CultureInfo.InvariantCulture);
                case NullLiteral _:
                    return null;
                case VariableReference v:
                    return _variables.TryGetValue(v.Name, out var value) ? value : Unknown.Value;
                case ColumnReferenceExpression c when c.MultiPartIdentifier != null:
                    return row != null && row.TryGetValue(c.MultiPartIdentifier.Identifiers.Last().Value, out var cell) ? cell : Unknown.Value;
                case ParenthesisExpression p:
                    return Evaluate(p.Expression, row);
                case UnaryExpression u when u.UnaryExpressionType == UnaryExpressionType.Negative && Evaluate(u.Expression, row) is long n:
                    return -n;
                case BinaryExpression b when b.BinaryExpressionType == BinaryExpressionType.Add:
                    return Add(Evaluate(b.FirstExpression, row), Evaluate(b.SecondExpression, row));
                case CastCall cast:
                    return Evaluate(cast.Parameter, row);
                case ConvertCall convert:
                    return Evaluate(convert.Parameter, row);
                case FunctionCall f when f.FunctionName.Value.Equals("REPLACE", StringComparison.OrdinalIgnoreCase) && f.Parameters.Count == 3:
                {
                    var args = f.Parameters.Select(a => Evaluate(a, row)).ToList();
                    if (args.Any(a => a is Unknown))
                        return Unknown.Value;
                    if (args.Any(a => a == null))
                        return null;
                    return Regex.Replace(Convert.ToString(args[0], CultureInfo.InvariantCulture), Regex.Escape(Convert.ToString(args[1], CultureInfo.InvariantCulture)),
                        Convert.ToString(args[2], CultureInfo.InvariantCulture).Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
                case FunctionCall f when f.FunctionName.Value.Equals("CONCAT", StringComparison.OrdinalIgnoreCase):
                    return f.Parameters.Select(a => Evaluate(a, row)).Aggregate((object)"", (a, b) => b == null ? a : Add(a, Convert.ToString(b, CultureInfo.InvariantCulture)));
                default:
                    return Unknown.Value;
            }
        }

        static object Add(object a, object b)
        {
            if (a is Unknown || b is Unknown)
                return Unknown.Value;
            if (a == null || b == null)
                return null;
            if (a is long x && b is long y)
                return x + y;
            return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        /// <summary>Equal as the database's case-insensitive collation compares them.</summary>
        public static bool Same(object a, object b) =>
            a != null && b != null && !(a is Unknown) && !(b is Unknown)
            && string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);

        static string Text(TSqlFragment f) =>
            string.Concat(f.ScriptTokenStream.Skip(f.FirstTokenIndex).Take(f.LastTokenIndex - f.FirstTokenIndex + 1).Select(t => t.Text));
    }
}
