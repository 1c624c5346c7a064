/*
 * Provides the shared base for enterprise-server data access: a connection string resolved from
 * configured names, reflection helpers that turn a DataRow into an object and an object into SQL
 * parameters, string scrubbing for hand-built SQL, and two lookups that find a service ID by
 * resource group name. The query methods pass ConnectionString and an optional transaction on to
 * SqlCommandBuilder, so a caller's transaction covers these reads too.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Win32;
using TalleRex.EnterpriseServer.Code.Common;
using System.Data;

namespace TalleRex.EnterpriseServer
{
    public abstract class DataProviderBase<T>:Singleton<T> where T : class
    {
        private static string EnterpriseServerRegistryPath = "SOFTWARE\\TalleRex\\EnterpriseServer";

        /// <summary>
        /// Tried in order: the "AzureConnection" connection string, then the registry value, then
        /// the "EnterpriseServer" connection string; the first non-empty result wins.
        /// </summary>
        public static string ConnectionString
		{
			get {
                string connectionString= GetConnectionString("AzureConnection");
                if (!string.IsNullOrEmpty(connectionString))
                {
                    return connectionString;
                }

                string connectionStringName = string.Empty;
				string connectionStringValue = string.Empty;
				if (!string.IsNullOrEmpty(connectionStringName))
				{
					RegistryKey key = Registry.LocalMachine.OpenSubKey(EnterpriseServerRegistryPath);
					if (key != null)
					{
						connectionStringValue = (string)key.GetValue(connectionStringName, null);
						key.Close();
					}
				}

				if (!string.IsNullOrEmpty(connectionStringValue))
					return connectionStringValue;
				return GetConnectionString("EnterpriseServer");
			}
		}

        public static string ObjectQualifier
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a T1 with its parameterless constructor and copies each row column into the
        /// public instance property of the same name. Properties with no matching column keep their
        /// defaults. When func is given, a property is set only if func(obj, name) returns true.
        /// </summary>
        public static T1 GetInstanceByRow<T1>(DataRow row, Func<T1, string, bool> func = null)
        {
            var obj = Activator.CreateInstance<T1>();
            foreach (var p in typeof(T1).GetProperties(BindingFlags.Public|BindingFlags.Instance|BindingFlags.SetProperty))
            {
                if (row.Table.Columns.Contains(p.Name))
                {
                    if (func == null || func(obj, p.Name))
                    {
                        // DBNull becomes null, so a non-nullable value-type property fed a NULL
                        // column fails in SetValue.
                        var val = row[p.Name] == DBNull.Value ? null : row[p.Name];
                        // Enum and Nullable<enum> properties are filled by unboxing the column as
                        // int, so those columns must hold Int32 values. For example, a stored 2
                        // becomes Enum.ToObject(type, 2).
                        if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) && val != null)
                        {
                            var t2 = p.PropertyType.GetGenericArguments()[0];
                            val = Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(new Type[] { t2 }), t2.IsEnum ? Enum.ToObject(t2, (int)val) : val);
                        }
                        else if (p.PropertyType.IsEnum)
                        {
                            val = Enum.ToObject(p.PropertyType, (int)val);
                        }
                        p.SetValue(obj, val);
                    }
                }
            }
            return obj;
        }

        public static SqlParameter[] GetSqlParameters(object obj, params PropertyInfo[] properties)
        {
            return SqlCommandBuilder.GetSqlParameters(obj, properties);
        }
        
        /// <summary>
        /// Drops every character that is not a word character, a dot or a space. For example,
        /// "dbo.[Users];" becomes "dbo.Users", and null becomes "".
        /// </summary>
        public static string VerifyColumnName(string str)
        {
            if (str == null) str = "";
            return System.Text.RegularExpressions.Regex.Replace(str, @"[^\w\. ]", "");
        }

        /// <summary>
        /// Doubles single quotes for embedding in a quoted SQL literal. For example, "O'Brien"
        /// becomes "O''Brien". Null or empty input comes back unchanged.
        /// </summary>
        public static string VerifyColumnValue(string str)
        {
            if (!String.IsNullOrEmpty(str))
                str = str.Replace("'", "''");
            return str;
        }

        /// <summary>
        /// Returns the lowest ServiceID whose provider belongs to the named resource group, across
        /// all servers.
        /// </summary>
        public int? GetFirstServiceId(string resourceGroupName, SqlTransaction trans = null)
        {
            return new SqlCommandBuilder()
                .AddObject(new { name = resourceGroupName })
                .GetCommand(@"SELECT TOP 1 ServiceID
FROM Services
JOIN Providers ON Providers.ProviderID = Services.ProviderID
JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID
WHERE ResourceGroups.GroupName = @name
ORDER BY ServiceID")
                .ExecuteScalar<int?>(ConnectionString, trans);
        }

        /// <summary>
        /// The first branch handles a package on a physical server, whose own services are used.
        /// The second handles a virtual server, whose services come through VirtualServices. Both
        /// branches join on the package's server, and its VirtualServer flag matches only one of
        /// them.
        /// </summary>
        public int? GetPackageServiceId(int packageId, string resourceGroupName, SqlTransaction trans = null)
        {
            var result = new SqlCommandBuilder()
                .AddObject(new { name = resourceGroupName, packageId = packageId })
                .GetCommand(@"SELECT TOP 1 Services.ServiceID
FROM Services
JOIN Packages ON Packages.ServerID = Services.ServerID
JOIN Servers ON Servers.ServerID = Services.ServerID
JOIN Providers ON Providers.ProviderID = Services.ProviderID
JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID
WHERE ResourceGroups.GroupName=@name AND Packages.PackageID=@packageId AND Servers.VirtualServer=0
UNION SELECT TOP 1 Services.ServiceID 
FROM Packages 
JOIN Servers ON Servers.ServerID = Packages.ServerID
JOIN VirtualServices ON VirtualServices.ServerID=Servers.ServerID
JOIN Services ON Services.ServiceID = VirtualServices.ServiceID
JOIN Providers ON Providers.ProviderID = Services.ProviderID
JOIN ResourceGroups ON ResourceGroups.GroupID = Providers.GroupID
WHERE ResourceGroups.GroupName=@name AND Packages.PackageID=@packageId AND Servers.VirtualServer=1
ORDER BY ServiceID")
                .ExecuteScalar<int?>(ConnectionString, trans);
            return result;
        }
    }

    /// <summary>
    /// Closes the generic base on itself, so its static members can be used as
    /// DataProviderBase.ConnectionString without a type argument.
    /// </summary>
    public abstract class DataProviderBase : DataProviderBase<DataProviderBase>
    {

    }
}
