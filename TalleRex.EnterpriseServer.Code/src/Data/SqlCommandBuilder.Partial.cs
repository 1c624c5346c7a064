/*
 * Turns plain objects into SQL Server parameters and builds INSERT, UPDATE, DELETE, SELECT,
 * raw-text and stored-procedure commands from them, then runs those commands and maps the results
 * back onto objects. A caller fills the builder's shared Parameters list through AddObject or
 * directly, then asks for a Command, and the Command's Execute helpers either open a short-lived
 * connection or use the transaction's connection. Key columns are picked by parameter name without
 * the "@", case-insensitively. DBNull parameter values turn into IS NULL tests and DBNotNull
 * values into IS NOT NULL tests in WHERE clauses, and DBNotNull parameters are never passed to the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using TalleRex.EnterpriseServer.Code.Data.Helpers;
using TalleRex.Providers.Base;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public class SqlCommandBuilder
	{
		public static SqlParameter[] GetSqlParameters(object obj, PropertyInfo[] properties, string prefix)
		{
			List<SqlParameter> result = new List<SqlParameter>();

			foreach (PropertyInfo p in properties)
			{
				object value = obj == null ? null : p.GetValue(obj, null);
				// Null values and blank or whitespace-only strings both become DBNull, so an empty
				// name is stored as NULL rather than "".
				if (value == null || (p.PropertyType == typeof(string) && value.ToString().Trim() == ""))
				{
					value = DBNull.Value;
				}
                else if (p.PropertyType.IsEnum)
                {
                    // Enums are sent as their int value.
                    value = Convert.ChangeType(value, typeof(int));
                }
                else if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    // For Nullable<> properties the Value property is read to get the underlying
                    // value, and an enum inside is again turned into int.
                    value = typeof(Nullable<>).MakeGenericType(p.PropertyType.GetGenericArguments()).GetProperty("Value").GetValue(value, null);
                    if (value.GetType().IsEnum)
                    {
                        value = Convert.ChangeType(value, typeof(int));
                    }
                }
                result.Add(new SqlParameter("@" + prefix + p.Name, value));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The condition delegate runs only once, at call time, and a false result leaves the
		/// builder unchanged.
		/// </summary>
		public SqlCommandBuilder AddObjectIf<T>(T obj, Func<bool> @if, params string[] exclude) => @if() ? AddObject(obj, exclude) : this;

		public SqlCommandBuilder AddObject<T>(T obj, params string[] ignoreProps) => AddObject(null, obj, ignoreProps);

		public SqlCommandBuilder AddObjectIf<T>(T obj, bool @if, params string[] exclude) => @if ? AddObject(null, obj, exclude) : this;

		public SqlCommandBuilder AddObject<T>(string prefix, T obj, params string[] exclude)
		{
			// Only value types, string, DBNull, DBNotNull and nullable enums are kept, so nested
			// objects and collections are skipped. Excluded names are matched ignoring case.
			PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(o =>
				(!o.PropertyType.IsClass || o.PropertyType == typeof(string) || o.PropertyType == typeof(DBNull) || o.PropertyType == typeof(DBNotNull) ||
                  (Nullable.GetUnderlyingType(o.PropertyType) is { IsEnum: true })
                ) &&
				!exclude.Contains(o.Name, StringComparer.InvariantCultureIgnoreCase)
			).ToArray();
			// Parameters already present under the same name (exact match, "@" included) are
			// removed first, so calling AddObject twice overwrites values instead of duplicating
			// them.
			SqlParameter[] pars = GetSqlParameters(obj, properties, prefix);
			foreach (SqlParameter p in Parameters.Where(o => pars.Any(o1 =>
				o1.ParameterName == o.ParameterName
			)).ToArray())
			{
				Parameters.Remove(p);
			}
			Parameters.AddRange(pars);
			return this;
		}

		public Command GetInsertCommand(string table, params string[] keys)
		{
			// Key parameters are left out of the column list, for example with @Id and @Name and
			// key "Id" the text is INSERT INTO t ([Name]) VALUES (@Name). DBNotNull parameters are
			// dropped entirely.
			SqlParameter[] par = Parameters.Where(o => o.Value != DBNotNull.Value).Where(o => !keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray();
			Command cmd = new Command(CommandTimeout)
			{
				CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})",
							DataHelper.VerifySqlName(table),
							string.Join(", ", par.Select(o => "[" + o.ParameterName.Replace("@", "") + "]")),
							string.Join(", ", par.Select(o => o.ParameterName))
							)
			};
			cmd.Parameters.AddRange(par);
			return cmd;
		}

		public Command GetUpdateCommand(string table, params string[] keys)
		{
			Command command = new Command(CommandTimeout);
			// SET takes every non-key parameter and the WHERE clause takes every key parameter.
			// With no keys, GetWhere gets an empty array and still appends "WHERE " with nothing
			// after it.
			command.CommandText = string.Format("UPDATE {0} SET {1}", DataHelper.VerifySqlName(table),
				string.Join("\r\n,", Parameters.Where(o => o.Value != DBNotNull.Value).Where(o => !keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).Select(o => o.ParameterName).Select(o => "[" + o.Replace("@", "") + "]=" + o)) +
				GetWhere(Parameters.Where(o => keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray())
			);
			// As for insert, the SET list leaves out DBNotNull parameters, and the parameter itself
			// is left off the command; key columns appear only
			// in the WHERE clause.
			command.Parameters.AddRange(Parameters.Where(o => o.Value != DBNotNull.Value).ToArray());
			return command;
		}

		public Command GetDeleteCommand(string table, params string[] keys)
		{
			// With no keys every parameter becomes a WHERE condition, so the whole object acts as
			// the filter.
			SqlParameter[] par = Parameters.Where(o => keys.Length == 0 || keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray();
			Command command = new Command(CommandTimeout)
			{
				CommandText = "DELETE FROM " + DataHelper.VerifySqlName(table) + GetWhere(par)
			};
			// DBNotNull parameters appear only as IS NOT NULL in the text, so they are not added.
			// DBNull ones are added even though the text uses IS NULL for them.
			command.Parameters.AddRange(par.Where(o => o.Value != DBNotNull.Value).ToArray());
			return command;
		}

		public Command GetSelectCommand(string table, params string[] keys)
		{
			// Same key rule as delete. The difference is that an empty parameter set here yields a
			// plain SELECT * with no WHERE.
			SqlParameter[] par = Parameters.Where(o => keys.Length == 0 || keys.Contains(o.ParameterName.Replace("@", ""), StringComparer.InvariantCultureIgnoreCase)).ToArray();
			Command command = new Command(CommandTimeout)
			{
				CommandText = "SELECT * FROM " + DataHelper.VerifySqlName(table)
			};
			if (par.Length != 0)
			{
				command.CommandText += GetWhere(par);
			}
			command.Parameters.AddRange(par.Where(o => o.Value != DBNotNull.Value).ToArray());
			return command;
		}

		private static string GetWhere(SqlParameter[] parameters)
 => "\r\nWHERE " + string.Join("\r\nAND ", parameters.Select(o =>
  "[" + o.ParameterName.Replace("@", "") + "]" +
  (o.Value == DBNull.Value ? " IS NULL " : o.Value == DBNotNull.Value ? " IS NOT NULL " : " = " + o.ParameterName)
));

		/// <summary>
		/// The query text is used as given, and every non-DBNotNull parameter is attached whether
		/// or not the text refers to it.
		/// </summary>
		public Command GetCommand(string query)
		{
			Command command = new Command(CommandTimeout)
			{
				CommandText = query
			};
			command.Parameters.AddRange(Parameters.Where(o => o.Value != DBNotNull.Value).ToArray());
			return command;
		}

		/// <summary>
		/// The procedure name goes through the same name check as table names before being run as a
		/// stored procedure.
		/// </summary>
		public Command GetProcedureCommand(string name)
		{
			Command command = new Command(CommandTimeout)
			{
				CommandText = DataHelper.VerifySqlName(name),
				CommandType = CommandType.StoredProcedure
			};
			command.Parameters.AddRange(Parameters.Where(o => o.Value != DBNotNull.Value).ToArray());
			return command;
		}

		/// <summary>
		/// Copied into every Command created afterwards, so SetTimeout must be called before the
		/// Get*Command methods to take effect. The value is in seconds, as SqlCommand uses it.
		/// </summary>
		public int CommandTimeout = 300;

		public SqlCommandBuilder SetTimeout(int timeout)
		{
			CommandTimeout = timeout;
			return this;
		}

		/// <summary>
		/// Shared by all the Get*Command methods. Each one filters it but none clears it, so one
		/// builder can produce several commands from the same values.
		/// </summary>
		public List<SqlParameter> Parameters = new List<SqlParameter>();

		/// <summary>
		/// Holds command text, type, timeout and parameters independently of any connection until
		/// GetSqlCommand creates the SqlCommand.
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
				SqlCommand command = new SqlCommand()
				{
					CommandTimeout = CommandTimeout,
					CommandType = CommandType,
					CommandText = CommandText
				};
				command.Parameters.AddRange(Parameters.ToArray());
				// When a transaction is given its connection wins over the connection argument,
				// keeping command and transaction on the same connection.
				command.Connection = transaction?.Connection ?? connection;
				command.Transaction = transaction;
				return command;
			}

			public void ExecuteNonQuery(string connectionString, SqlTransaction transaction = null) => Execute(connectionString, transaction, (cmd) => cmd.ExecuteNonQuery());

			public void ExecuteNonQuery(SqlTransaction transaction) => ExecuteNonQuery(null, transaction);

			public object ExecuteScalar(string connectionString, SqlTransaction transaction = null) => Execute(connectionString, transaction, (cmd) => cmd.ExecuteScalar());

			public object ExecuteScalar(SqlTransaction transaction) => ExecuteScalar(null, transaction);

			/// <summary>
			/// NULL or no row gives default(T). Enum targets, plain or nullable, are built from the
			/// value unboxed as int.
			/// </summary>
			public T ExecuteScalar<T>(string connectionString, SqlTransaction transaction = null)
			{
				var val = ExecuteScalar(connectionString, transaction);
				if (val == null || val == DBNull.Value)
					return default;
				if (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))
				{
					var type = typeof(T).GenericTypeArguments[0];
					return (T)Activator.CreateInstance(typeof(T), type.IsEnum ? Enum.ToObject(type, (int)val) : val);
				}
				return (T)(typeof(T).IsEnum ? Enum.ToObject(typeof(T), (int)val) : val);
			}

			public T ExecuteScalar<T>(SqlTransaction transaction) => ExecuteScalar<T>(null, transaction);

			/// <summary>
			/// Reads only the first row and stops. The reader is consumed inside the Execute
			/// callback because Execute closes its own connection on return.
			/// </summary>
			public T First<T>(string connectionString, SqlTransaction transaction = null, Action<Command, SqlDataReader, T> act = null) => Execute(connectionString, transaction, (cmd) =>
		   {
			   using (SqlDataReader rdr = cmd.ExecuteReader())
			   {
				   PropertyInfo[] properties = null;
				   while (rdr.Read())
				   {
					   return GetInstanceFromReader<T>(rdr, ref properties, act);
				   }
				   return default;
			   }
		   });

			public T First<T>(SqlTransaction transaction, Action<Command, SqlDataReader, T> act = null) => First<T>(null, transaction, act);

			/// <summary>
			/// The property list is worked out on the first row and reused through the ref argument
			/// for every later row.
			/// </summary>
			public List<T> All<T>(string connectionString, SqlTransaction transaction = null, Action<Command, SqlDataReader, T> act = null) => Execute(connectionString, transaction, (cmd) =>
		   {
			   using (SqlDataReader rdr = cmd.ExecuteReader())
			   {
				   List<T> result = new List<T>();
				   PropertyInfo[] properties = null;
				   while (rdr.Read())
				   {
					   result.Add(GetInstanceFromReader<T>(rdr, ref properties, act));
				   }
				   return result;
			   }
		   });

			public List<T> All<T>(SqlTransaction transaction, Action<Command, SqlDataReader, T> act = null) => All<T>(null, transaction, act);

			public DataTable FillDataTable(string connectionString, SqlTransaction transaction = null)
			{
				using (SqlDataAdapter da = new SqlDataAdapter())
				{
					return Execute(connectionString, transaction, (cmd) =>
					{
						// A new DataTable per call, filled through an adapter that uses the
						// already prepared command.
						DataTable result = new DataTable("table1");
						da.SelectCommand = cmd;
						da.Fill(result);
						return result;
					});
				}
			}

			public DataTable FillDataTable(SqlTransaction transaction) => FillDataTable(null, transaction);

			/// <summary>
			/// True as soon as one row is read. Column values are never looked at.
			/// </summary>
			public bool Any(string connectionString, SqlTransaction transaction = null) => Execute(connectionString, transaction, (cmd) =>
		   {
			   using (SqlDataReader rdr = cmd.ExecuteReader())
			   {
				   while (rdr.Read())
				   {
					   return true;
				   }
				   return false;
			   }
		   });

			public bool Any(SqlTransaction transaction) => Any(null, transaction);

			private PropertyInfo[] GetPropertiesFromReader<T>(SqlDataReader rdr)
			{
				var rows = rdr.GetSchemaTable().Rows.Cast<DataRow>();
				// Column 0 of the schema table holds the column name. Only properties whose name
				// matches a result column, ignoring case, are kept.
				return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty).Where(o => rows.Any(o1 => o1[0].ToString().Equals(o.Name, StringComparison.InvariantCultureIgnoreCase))).ToArray();
			}

			public T GetInstanceFromReader<T>(SqlDataReader rdr, ref PropertyInfo[] properties, Action<Command, SqlDataReader, T> act = null)
			{
				T obj;
				// Value types, strings and nullables are read from the first column instead of
				// mapped property by property, so All<int> returns a list of column-0 values.
				if (!typeof(T).IsClass || typeof(T) == typeof(string) || (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>)))
				{
					var val = ChangeValueType(typeof(T), rdr[0] == DBNull.Value ? null : rdr[0]);
					if (val == null)
						return default;
					if (val.GetType() == typeof(T) || val is T)
						return (T)val;
					return (T)Convert.ChangeType(val, typeof(T));
				}

				if (properties == null)
				{
					properties = GetPropertiesFromReader<T>(rdr);
				}

				obj = Activator.CreateInstance<T>();
				// Properties without a setter are skipped, and matching columns are read by name.
				foreach (PropertyInfo info in properties.Where(o => o.CanWrite))
				{
					object val = rdr[info.Name] == DBNull.Value ? null : rdr[info.Name];

					val = ChangeValueType(info.PropertyType, val);

					// Values that already fit the property type are assigned directly and any
					// other value is turned into a string for string properties.
					if (val == null || info.PropertyType.IsInstanceOfType(val))
					{
						info.SetValue(obj, val, null);
					}
					else if (info.PropertyType == typeof(string))
					{
						info.SetValue(obj, val.ToString(), null);
					}
					else
					{
						// When Convert.ChangeType fails the property keeps its default value and
						// no error reaches the caller.
						bool y = true;
						try
						{
							val = Convert.ChangeType(val, info.PropertyType);
						}
						catch
						{
							y = false;
						}
						if (y)
							info.SetValue(obj, val, null);
					}

				}
				// The callback runs after the mapping, so it sees the filled object and the
				// current reader row.
				if (act != null) act(this, rdr, obj);
				return obj;
			}

			public static object ChangeValueType(Type type, object val)
			{
				// A non-null value for a Nullable<> target is wrapped in the nullable type, and
				// enum members are built from the value unboxed as int. Null passes through
				// unchanged.
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && val != null)
				{
					var underlyingType = type.GetGenericArguments()[0];
					val = Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(underlyingType), underlyingType.IsEnum ? Enum.ToObject(underlyingType, (int)val) : val);
				}
				else if (type.IsEnum)
				{
					val = Enum.ToObject(type, (int)val);
				}

				return val;
			}

			public void Execute(string connectionString, SqlTransaction transaction, Action<SqlCommand> act) => Execute<object>(connectionString, transaction, (cmd) =>
		   {
			   act(cmd);
			   return null;
		   });

			/// <summary>
			/// Without a transaction a new connection is opened from the string and disposed when
			/// act returns. With one, the transaction's connection is used and left open.
			/// </summary>
			public T Execute<T>(string connectionString, SqlTransaction transaction, Func<SqlCommand, T> act)
			{
				if (transaction == null)
				{
					using (SqlConnection conn = new SqlConnection(connectionString))
					{
						conn.Open();
						return act(GetSqlCommand(connection: conn));
					}
				}
				else
					return act(GetSqlCommand(transaction: transaction));
			}

			public Command AppendText(string text)
			{
				CommandText += text;
				return this;
			}

			public Command SelectScopeIdentity(SqlDbType type)
			{
				// SqlDbType.Int gives "SELECT CAST(SCOPE_IDENTITY() as int);" after an INSERT, so
				// ExecuteScalar returns the new identity value.
				return AppendText("\r\nSELECT CAST(SCOPE_IDENTITY() as " + Enum.GetName(typeof(SqlDbType), type).ToLower() + ");");
			}
		}
	}

	/// <summary>
	/// The private constructor leaves Value as the only instance, so reference comparisons against
	/// it are reliable.
	/// </summary>
	public sealed class DBNotNull
	{
		private DBNotNull() { }
		public static readonly DBNotNull Value = new DBNotNull();
	}
}
