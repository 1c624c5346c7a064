/*
 * Builds parameterized SQL Server commands from an object's public scalar properties, runs them,
 * and maps result rows back onto objects. AddObject turns each property into a SqlParameter named
 * after it and keeps it in the builder's Parameters list. The Get...Command methods then read that
 * list to write INSERT, UPDATE, DELETE or SELECT text whose column names are the parameter names
 * without '@'. Each returns a Command holding the text, the timeout and the chosen parameters. Its
 * execute methods either open a new connection from a connection string or reuse a transaction's
 * connection. DBNull and DBNotNull values turn WHERE conditions into IS NULL and IS NOT NULL
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace TalleRex.EnterpriseServer
{
    public class SqlCommandBuilder
    {
        /// <summary>
        /// Each Get...Command call hands the same SqlParameter objects on to its Command, so later
        /// changes to a parameter show up in every Command that holds it.
        /// </summary>
        public List<SqlParameter> Parameters = new List<SqlParameter>();
        /// <summary>
        /// Timeout in seconds, copied into each Command when it is built, so SetTimeout affects
        /// only commands built afterwards.
        /// </summary>
        public int CommandTimeout = 300;

        /// <summary>
        /// Produces one parameter per given property, read from obj, or DBNull for all of them when
        /// obj is null.
        /// </summary>
        public static SqlParameter[] GetSqlParameters(object obj, PropertyInfo[] properties, string prefix)
        {
            var parameters = new List<SqlParameter>();
            foreach (var p in properties)
            {
                object val = obj == null ? null : p.GetValue(obj);
                // Blank strings count as missing, so "  " is stored as DBNull and later yields IS
                // NULL in a WHERE clause.
                if (val == null || p.PropertyType == typeof(string) && val.ToString().Trim() == "")
                {
                    val = DBNull.Value;
                }
                else if (p.PropertyType.IsEnum)
                {
                    // Enums are sent as their int value, so a Status property holding value 2
                    // becomes parameter value 2.
                    val = Convert.ChangeType(val, typeof(int));
                }
                else if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    // For a Nullable property with a value, the underlying value is read through
                    // Nullable's Value property, and an enum inside it is again converted to int.
                    val = typeof(Nullable<>).MakeGenericType(p.PropertyType.GetGenericArguments()).GetProperty("Value").GetValue(val);
                    if (val.GetType().IsEnum)
                    {
                        val = Convert.ChangeType(val, typeof(int));
                    }
                }
                // The prefix lets two objects of the same type coexist: prefix "Src" and property
                // Id give "@SrcId", while a null prefix gives "@Id".
                parameters.Add(new SqlParameter("@" + prefix + p.Name, val));
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// The predicate is evaluated once, immediately, not when a command is built.
        /// </summary>
        public SqlCommandBuilder AddObjectIf<T>(T obj, Func<bool> @if, params string[] exclude)
        {
            return @if() ? AddObject<T>(obj, exclude):this;
        }

        public SqlCommandBuilder AddObject<T>(T obj, params string[] exclude)
        {
            return AddObject(null, obj, exclude);
        }

        public SqlCommandBuilder AddObjectIf<T>(T obj, bool @if, params string[] exclude)
        {
            return !@if ? this : AddObject(null, obj, exclude);
        }

        public SqlCommandBuilder AddObject<T>(string prefix, T obj, params string[] exclude)
        {
            // Only value types, strings, Nullable types and the DBNull/DBNotNull marker types
            // become parameters, so nested objects and collections are skipped. Exclusion names
            // are matched ignoring case.
            var properties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(o => (o.PropertyType.IsClass == false || o.PropertyType == typeof(string) || o.PropertyType == typeof(DBNull) || o.PropertyType == typeof(DBNotNull) || o.PropertyType.IsGenericType && o.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)) && !exclude.Contains(o.Name, StringComparer.InvariantCultureIgnoreCase)).ToArray();
            var parameters = GetSqlParameters(obj, properties, prefix);

            // Parameters with a name that is being added again are removed first, so the latest
            // AddObject call wins for that name. This name comparison is case-sensitive.
            foreach (var p in Parameters.Where(o => parameters.Any(o1 => o1.ParameterName == o.ParameterName)).ToArray())
            {
                Parameters.Remove(p);
            }
            Parameters.AddRange(parameters);
            return this;
        }

        public Command GetInsertCommand(string table, params string[] keys)
        {
            // Key columns (for example an identity column) and DBNotNull markers are left out.
            // With @Id and @Name and key "Id", the text becomes INSERT INTO T ([Name]) VALUES
            // (@Name).
            var parameters = Parameters.Where(o => o.Value != DBNotNull.Value).Where(o => !keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray();
            var command = new Command(CommandTimeout)
            {
                CommandText = $"INSERT INTO {table} ({string.Join(", ", parameters.Select(o => "[" + o.ParameterName.Replace("@", "") + "]"))}) VALUES ({string.Join(", ", parameters.Select(o => o.ParameterName))})",
            };
            command.Parameters.AddRange(parameters);
            return command;
        }

        public Command GetUpdateCommand(string table, params string[] keys)
        {
            var command = new Command(CommandTimeout);
            // Every non-key parameter but a DBNotNull marker becomes a SET item and every key
            // parameter a WHERE condition; with no keys GetWhere still appends a bare WHERE.
            command.CommandText = $"UPDATE {table} SET {string.Join("\r\n,", Parameters.Where(o => o.Value != DBNotNull.Value).Where(o => !keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).Select(o => o.ParameterName).Select(o => "[" + o.Replace("@", "") + "]=" + o))}" + GetWhere(Parameters.Where(o => keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray());
            // Key parameters are included too, because the WHERE text produced by GetWhere refers
            // to them by name.
            command.Parameters.AddRange(Parameters.Where(o => o.Value != DBNotNull.Value));
            return command;
        }

        public Command GetDeleteCommand(string table, params string[] keys)
        {
            // With no keys, every parameter becomes a WHERE condition, so the delete matches rows
            // equal to the whole added object.
            var parameters = Parameters.Where(o => keys.Length == 0 || keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray();
            var command = new Command(CommandTimeout)
            {
                CommandText = $@"DELETE FROM {table}" + GetWhere(parameters)
            };
            command.Parameters.AddRange(parameters.Where(o => o.Value != DBNotNull.Value));
            return command;
        }

        public Command GetSelectCommand(string table, params string[] keys)
        {
            var parameters = Parameters.Where(o => keys.Length == 0 || keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray();
            var command = new Command(CommandTimeout);
            command.CommandText = $@"SELECT * FROM {table}";
            // Without parameters no WHERE is written and every row of the table is selected.
            if (parameters.Length > 0)
            {
                command.CommandText += GetWhere(parameters);
            }
            command.Parameters.AddRange(parameters.Where(o => o.Value != DBNotNull.Value));
            return command;
        }

        private static string GetWhere(SqlParameter[] parameters)
        {
            // Marker values are compared by reference against the two singletons: @Id=5 gives
            // "[Id] = @Id", DBNull gives "[Id] IS NULL " and DBNotNull gives "[Id] IS NOT NULL ".
            // Conditions are joined with AND on new lines.
            return $@"
WHERE " + string.Join($@"
AND ", parameters.Select(o => "[" + o.ParameterName.Replace("@", "") + "]" + (o.Value == DBNull.Value ? " IS NULL " : o.Value == DBNotNull.Value ? " IS NOT NULL " : " = " + o.ParameterName)));
        }

        public Command GetCommand(string query)
        {

            var command = new Command(CommandTimeout)
            {
                CommandText = query
            };
            // Free-form text gets every non-marker parameter, whether or not the query uses it.
            command.Parameters.AddRange(Parameters.Where(o => o.Value != DBNotNull.Value));
            return command;
        }

        public Command GetProcedureCommand(string name)
        {
            var command = new Command(CommandTimeout)
            {
                CommandText = name,
                CommandType = CommandType.StoredProcedure,
            };
            // All non-marker parameters are passed to the stored procedure under their
            // "@"-prefixed names.
            command.Parameters.AddRange(Parameters.Where(o => o.Value != DBNotNull.Value));
            return command;
        }

        public SqlCommandBuilder SetTimeout(int timeout)
        {
            CommandTimeout = timeout;
            return this;
        }

        /// <summary>
        /// Holds the finished text, type, timeout and parameters; each execute method builds a new
        /// SqlCommand from them through GetSqlCommand.
        /// </summary>
        public class Command
        {
            public List<SqlParameter> Parameters { get; set; } = new List<SqlParameter>();
            public CommandType CommandType { get; set; } = CommandType.Text;

            public Command(int timeout)
            {
                CommandTimeout = timeout;
            }

            public int CommandTimeout { get; set; }
            public string CommandText { get; set; }

            public SqlCommand GetSqlCommand(SqlConnection connection = null, SqlTransaction transaction = null)
            {
                var cmd = new SqlCommand
                {
                    CommandTimeout = CommandTimeout,
                    CommandType = CommandType,
                    CommandText = CommandText,
                };
                cmd.Parameters.AddRange(Parameters.ToArray());
                // When a transaction is given, its connection takes precedence over the connection
                // argument, so the two cannot disagree.
                cmd.Connection = transaction?.Connection ?? connection;
                cmd.Transaction = transaction;
                return cmd;
            }

            public void ExecuteNonQuery(string connectionString, SqlTransaction transaction = null)
            {
                Execute(connectionString, transaction, cmd =>
                 {
                     cmd.ExecuteNonQuery();
                 });
            }

            public void ExecuteNonQuery(SqlTransaction transaction)
            {
                ExecuteNonQuery(null, transaction);
            }

            public object ExecuteScalar(string connectionString, SqlTransaction transaction = null)
            {
                return Execute(connectionString, transaction, cmd =>
                {
                    return cmd.ExecuteScalar();
                });
            }

            public object ExecuteScalar(SqlTransaction transaction)
            {
                return ExecuteScalar(null, transaction);
            }

            /// <summary>
            /// A null or DBNull scalar yields default(T), so a missing row and a NULL column both
            /// give 0 for int or null for int?.
            /// </summary>
            public T ExecuteScalar<T>(string connectionString, SqlTransaction transaction = null)
            {
                var val = ExecuteScalar(connectionString, transaction);
                if (val == null || val == DBNull.Value)
                {
                    return default(T);
                }
                var type = typeof(T);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    var realType = type.GenericTypeArguments[0];
                    // For enum targets the raw value is unboxed as int, so the query must return
                    // an int column; a bigint or tinyint column would fail this cast.
                    return (T)Activator.CreateInstance(type, realType.IsEnum ? Enum.ToObject(realType, (int)val) : val);
                }
                return (T)(type.IsEnum ? Enum.ToObject(type, (int)val) : val);
            }

            public T ExecuteScalar<T>(SqlTransaction transaction)
            {
                return ExecuteScalar<T>(null, transaction);
            }

            public T First<T>(string connectionString, SqlTransaction transaction = null, Action<Command, SqlDataReader, T> act = null)
            {
                return Execute(connectionString, transaction, cmd =>
                {
                    // Only the first row is mapped and the rest are never read; with no rows the
                    // result is default(T).
                    using (var rdr = cmd.ExecuteReader())
                    {
                        PropertyInfo[] properties = null;
                        while (rdr.Read())
                        {
                            return GetInstanceFromReader<T>(rdr, ref properties, act);
                        }
                        return default(T);
                    }
                });
            }

            public T First<T>(SqlTransaction transaction, Action<Command, SqlDataReader, T> act = null)
            {
                return First(null, transaction,act);
            }

            public List<T> All<T>(string connectionString, SqlTransaction transaction = null, Action<Command, SqlDataReader, T> act = null)
            {
                return Execute(connectionString, transaction, cmd =>
                {
                    using (var rdr = cmd.ExecuteReader())
                    {
                        var list = new List<T>();
                        // Column-to-property matching is computed on the first row and reused for
                        // the rest through the ref argument.
                        PropertyInfo[] properties = null;
                        while (rdr.Read())
                        {
                            list.Add(GetInstanceFromReader<T>(rdr, ref properties, act));
                        }
                        return list;
                    }
                });
            }

            public List<T> All<T>(SqlTransaction transaction,Action<Command, SqlDataReader, T> act = null)
            {
                return All<T>(null,transaction, act);
            }

            public DataTable FillDataTable(string connectionString, SqlTransaction transaction = null)
            {
                using (var da = new SqlDataAdapter())
                {
                    // Execute disposes its connection after Fill returns, so the table is fully
                    // loaded before the connection closes. The adapter is disposed after that.
                    return Execute(connectionString, transaction, cmd =>
                    {
                        var dt = new DataTable("table1");
                        da.SelectCommand = cmd;
                        da.Fill(dt);
                        return dt;
                    });
                }
            }

            public DataTable FillDataTable(SqlTransaction transaction)
            {
                return FillDataTable(null, transaction);
            }

            public bool Any(string connectionString, SqlTransaction transaction = null)
            {
                return Execute(connectionString, transaction, cmd =>
                {
                    using (var rdr = cmd.ExecuteReader())
                    {
                        // Returns true as soon as one row is read; the remaining rows are not
                        // fetched.
                        while (rdr.Read())
                        {
                            return true;
                        }
                        return false;
                    }
                });
            }

            public bool Any(SqlTransaction transaction)
            {
                return Any(null, transaction);
            }

            private PropertyInfo[] GetPropertiesFromReader<T>(SqlDataReader rdr)
            {
                var rows = rdr.GetSchemaTable().Rows.Cast<DataRow>();
                // The first column of each schema row is the column name, and a property is kept
                // when its name matches one ignoring case; columns without a matching property are
                // ignored.
                return typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty).Where(o => rows.Any(o1 => o1[0].ToString().Equals(o.Name, StringComparison.InvariantCultureIgnoreCase))).ToArray();
            }

            public T GetInstanceFromReader<T>(SqlDataReader rdr, ref PropertyInfo[] properties, Action<Command, SqlDataReader, T> act)
            {
                // Value types, strings and Nullable types are read from the first column only, as
                // for SELECT COUNT(*) or SELECT Name queries.
                if (!typeof(T).IsClass || typeof(T) == typeof(string) || typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    // For a Nullable target a NULL column becomes null here, so the method returns
                    // default(T), which is null.
                    var v = ChangeValueType(typeof(T), rdr[0] == DBNull.Value && typeof(T).IsGenericType ? null : rdr[0]);
                    if (v == null)
                    {
                        return default(T);
                    }
                    if (v.GetType() == typeof(T) || v is T)
                    {
                        return (T)v;
                    }
                    return (T)Convert.ChangeType(v, typeof(T));
                }
                if (properties == null)
                {
                    properties = GetPropertiesFromReader<T>(rdr);
                }
                // T needs a public parameterless constructor, since the instance is created before
                // any column is copied in.
                var obj = Activator.CreateInstance<T>();
                foreach (var p in properties.Where(o => o.CanWrite))
                {
                    // NULL columns become null, so nullable properties receive null.
                    var value = rdr[p.Name] == DBNull.Value ? null : rdr[p.Name];
                    value = ChangeValueType(p.PropertyType, value);
                    if (value == null || p.PropertyType.IsInstanceOfType(value))
                    {
                        p.SetValue(obj, value);
                    }
                    else if (p.PropertyType == typeof(string))
                    {
                        // Any non-matching value is written to string properties through ToString,
                        // so an int column 42 becomes "42".
                        p.SetValue(obj, value.ToString());
                    }
                    else
                    {
                        // Values that Convert.ChangeType cannot convert are skipped, leaving that
                        // property at whatever the constructor set.
                        var keep = true;
                        try
                        {
                            value = Convert.ChangeType(value, p.PropertyType);
                        }
                        catch
                        {
                            keep = false;
                        }
                        if (keep)
                        {
                            p.SetValue(obj, value);
                        }
                    }
                }
                // The callback runs after all columns are copied, so it can fill or fix properties
                // from other reader columns.
                act?.Invoke(this, rdr, obj);
                return obj;
            }

            public static object ChangeValueType(Type type, object val)
            {
                // A non-null value for a Nullable type is wrapped with its underlying type. An
                // enum is rebuilt from an int first, so column value 2 becomes that enum's member
                // with value 2.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && val != null)
                {
                    var realType = type.GetGenericArguments()[0];
                    val = Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(realType), realType.IsEnum ? Enum.ToObject(realType, (int)val) : val);
                }
                else if (type.IsEnum)
                {
                    // Enum targets need a boxed int here as well; other numeric column types make
                    // the unboxing cast throw.
                    val = Enum.ToObject(type, (int)val);
                }
                return val;
            }

            public void Execute(string connectionString, SqlTransaction transaction, Action<SqlCommand> act)
            {
                Execute(connectionString, transaction, cmd =>
                {
                    act(cmd); return (object)null;
                });
            }

            public T Execute<T>(string connectionString, SqlTransaction transaction, Func<SqlCommand, T> act)
            {
                // Without a transaction a new connection is opened from connectionString and
                // disposed when act returns. Readers must therefore be consumed inside act, as
                // First, All and Any do.
                if (transaction == null)
                {
                    using (var con = new SqlConnection(connectionString))
                    {
                        con.Open();
                        return act(GetSqlCommand(con));
                    }
                }
                else
                {
                    // With a transaction the command runs on that transaction's connection, which
                    // is neither opened nor closed here.
                    return act(GetSqlCommand(transaction: transaction));
                }
            }

            public Command AppendText(string text)
            {
                // Changes this command in place and returns it, so calls can be chained after a
                // Get...Command method.
                CommandText += text;
                return this;
            }

            public Command SelectScopeIdentity(SqlDbType type)
            {
                // Appends a second statement so that ExecuteScalar returns the identity value
                // created by the preceding INSERT. The type name is the enum name in lower case,
                // so SqlDbType.Int gives "int" and SqlDbType.BigInt gives "bigint".
                return AppendText($@"
SELECT CAST(SCOPE_IDENTITY() as " + Enum.GetName(typeof(SqlDbType), type).ToLower() + ");");
            }
        }
    }
}
