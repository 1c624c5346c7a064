/*
 * Resolves the database connection string and supplies shared data-access helpers for providers
 * built on the generic base. The static lookup tries the application's "AzureConnection" entry,
 * then a registry value named by a server setting, then the "EnterpriseServer" entry. The
 * non-generic subclass can put an injected configuration ahead of that lookup. Rows are mapped
 * onto objects by matching column names to public property names. Two queries find a service ID
 * for a resource group, either across all services or for one package's server, through
 * SqlCommandBuilder with named parameters.
 */
using System;
using System.Configuration;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.Win32;
using SqlCommandBuilder = TalleRex.EnterpriseServer.Code.Data.SqlCommandBuilder;

namespace TalleRex.EnterpriseServer
{
    public abstract class DataProviderBase<T> : Singleton<T> where T : class
    {
        static string EnterpriseServerRegistryPath = "SOFTWARE\\TalleRex\\EnterpriseServer";

        public static string ConnectionString
        {
            get
            {
                // The null-conditional keeps a missing "AzureConnection" entry from throwing; an
                // absent or empty value falls through to the next source.
                var azureConnectionStr = ConfigurationManager.ConnectionStrings["AzureConnection"]?.ConnectionString;
                if (!string.IsNullOrEmpty(azureConnectionStr))
                {
                    return azureConnectionStr;
                }

                var altConnectionStringKey = TalleRex.Base.Configuration.Settings.Server.AltConnectionString;
                string altConnectionString = string.Empty;

                // The registry is read only when the setting names a value; the key sits under
                // HKEY_LOCAL_MACHINE at the path above, and a missing key leaves the alternate
                // string empty.
                if (!string.IsNullOrEmpty(altConnectionStringKey))
                {
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(EnterpriseServerRegistryPath);
                    if (rk != null)
                    {
                        altConnectionString = (string)rk.GetValue(altConnectionStringKey);
                        rk.Close();
                    }
                }

                if (!string.IsNullOrEmpty(altConnectionString))
                {
                    return altConnectionString;
                }

                // This last source has no null check, so a missing "EnterpriseServer" entry throws
                // here instead of returning null.
                return ConfigurationManager.ConnectionStrings["EnterpriseServer"].ConnectionString;
            }
        }

        public static string ObjectQualifier => "";

        /// <summary>
        /// Builds a T1 with its parameterless constructor and copies each column whose name equals
        /// a public instance property name; columns with no matching property are ignored. The
        /// optional func receives the new object and the property name, and returning false leaves
        /// that property at its default.
        /// </summary>
        public static T1 GetInstanceByRow<T1>(DataRow row, Func<T1, string, bool> func = null)
        {
            var obj = Activator.CreateInstance<T1>();
            var properties = typeof(T1).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);

            foreach (var prop in properties)
            {
                if (row.Table.Columns.Contains(prop.Name))
                {
                    if (func != null)
                    {
                        if (!func(obj, prop.Name))
                        {
                            continue;
                        }
                    }
                    // DBNull becomes null, so the Nullable branch below is skipped and the
                    // property receives null.
                    var value = row[prop.Name] == DBNull.Value ? null : row[prop.Name];

                    // handle Nullable types
                    var t = prop.PropertyType;
                    // For a Nullable property with a value, an enum underlying type is converted
                    // from the column's int: a column value of 2 for a Nullable<SomeEnum> yields
                    // the member whose value is 2. Other values are wrapped as they are.
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>) && value != null)
                    {
                        Type underlyingType = prop.PropertyType.GetGenericArguments()[0];
                        value = Activator.CreateInstance(typeof(Nullable<>).MakeGenericType(underlyingType), new[] { underlyingType.IsEnum ? Enum.ToObject(underlyingType, (int)value) : value });
                    }
                    // handle enums
                    else if (prop.PropertyType.IsEnum)
                    {
                        // The cast unboxes the column value as int, so enum columns are expected
                        // to hold 32-bit integers.
                        value = Enum.ToObject(prop.PropertyType, (int)value);
                    }
                    prop.SetValue(obj, value, null);
                }
            }
            return obj;
        }


        public static SqlParameter[] GetSqlParameters(object obj, params PropertyInfo[] properties)
        {
            // Passes null as the third argument; the parameters themselves are built in
            // SqlCommandBuilder.
            return SqlCommandBuilder.GetSqlParameters(obj, properties, null);
        }

        public static string VerifyColumnName(string str)
        {
            if (str == null)
            {
                str = "";
            }
            // Keeps only word characters (letters, digits, underscores), dots and spaces, so
            // "dbo.Users;--" becomes "dbo.Users". A null input yields an empty result.
            return Regex.Replace(str, @"[^\w\. ]", "");
        }

        public static string VerifyColumnValue(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Neil becomes O''Neil; null and empty input come back unchanged.
            return str.Replace("'", "''");
        }

        public int? GetFirstServiceId(string resourceGroupName, SqlTransaction trans = null)
        {
            // Picks the lowest ServiceID among services whose provider belongs to the named
            // resource group. ConnectionString here is the static lookup of the generic base, not
            // the configuration-aware instance property of the subclass.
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

        public int? GetPackageServiceId(int packageId, string resourceGroupName, SqlTransaction trans = null)
        {
            // The first branch covers packages on a regular server (VirtualServer=0), and the
            // second covers packages on a virtual server, reached through VirtualServices. Each
            // branch takes one row, UNION removes a duplicate, and the final ORDER BY sorts the
            // combined rows by ServiceID.
            return new SqlCommandBuilder()
                .AddObject(new { name = resourceGroupName, packageId })
                .GetCommand($@"SELECT TOP 1 Services.ServiceID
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
        }
    }

    public abstract partial class DataProviderBase : DataProviderBase<DataProviderBase>
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, and in that case ConnectionString
        /// falls back to the static lookup.
        /// </summary>
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;

        protected DataProviderBase()
        {
        }

        protected DataProviderBase(Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// With a configuration, its "AzureConnection" connection string wins, then "EnterpriseServer",
        /// the order the static lookup follows; without one, the static lookup.
        /// </summary>
        public new string ConnectionString => (_configuration == null ? null
                : Microsoft.Extensions.Configuration.ConfigurationExtensions.GetConnectionString(_configuration, "AzureConnection")
                  ?? Microsoft.Extensions.Configuration.ConfigurationExtensions.GetConnectionString(_configuration, "EnterpriseServer"))
            ?? DataProviderBase<DataProviderBase>.ConnectionString;

        // The qualifier the data providers put before a procedure name, read through the instance (this.ObjectQualifier).
        public new string ObjectQualifier => DataProviderBase<DataProviderBase>.ObjectQualifier;
    }
}
