/*
 * Configures an Entity Framework Core options builder for a database chosen by type, provider name
 * or connection string. Each string-based UseDb overload narrows its input to a DbType and ends in
 * UseDb(builder, connstring, DbType), which calls the matching provider helper, records the choice
 * as a TalleRexExtension and, when a LolitaDbOptionExtension is already present, applies the
 * Lolita helper for that type. Type reads the recorded choice back, so UseDbLolita works only
 * after UseDb. Each helper in the provider region throws NotSupportedException.
 */
using Microsoft.EntityFrameworkCore;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Configuration;
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace TalleRex.EnterpriseServer.Data {
    public static class OptionsBuilderExtensions {
        /// <summary>
        /// SqlServerProvider and SqlCeProvider share one string, so the provider-name overload
        /// tells them apart by looking for an .sdf data source in the connection string.
        /// </summary>
        public const string SqlServerProvider = "System.Data.SqlClient";
        public const string SqlCeProvider = "System.Data.SqlClient";
        public const string MySqlProvider = "System.Data.MySql";
        public const string SQLiteProvider = "System.Data.SQLite";
        public const string PostgreProvider = "System.Data.Postgre";
        public const string OracleProvider = "System.Data.Orcale";

        /// <summary>
        /// A DbType outside the listed cases selects no provider helper but is still recorded.
        /// </summary>
        public static void UseDb(this DbContextOptionsBuilder builder, string connstring, DbType type) {
            switch (type) {
                case DbType.SqlServer:
                    UseSqlServer(builder, connstring);
                    break;
                case DbType.SqlCompact:
                    UseSqlCe(builder, connstring);
                    break;
                case DbType.SQLite:
                    UseSqlite(builder, connstring);
                    break;
                case DbType.MySQL:
                    UseMySql(builder, connstring);
                    break;
                case DbType.PostgreSQL:
                    UsePostgreSQL(builder, connstring);
                    break;
                case DbType.Oracle:
                    UseOrace(builder, connstring);
                    break;
                default:
                    break;
            }

            ((IDbContextOptionsBuilderInfrastructure)builder).AddOrUpdateExtension(new TalleRexExtension(type));

            // Runs after the extension is recorded because UseDbLolita reads the type back through
            // Type, which throws without it.
            if (builder.Options.Extensions.Any(ex => ex is Microsoft.EntityFrameworkCore.LolitaDbOptionExtension)) {
                UseDbLolita(builder);
            }
        }

        /// <summary>
        /// Throws NotSupportedException when UseDb has not yet recorded a TalleRexExtension on this
        /// builder.
        /// </summary>
        public static DbType Type(this DbContextOptionsBuilder builder) {
            // AddOrUpdateExtension keeps one extension per type, so after repeated UseDb calls
            // only the latest DbType is found here.
            var type = builder.Options.Extensions.OfType<TalleRexExtension>().FirstOrDefault()?.DbType;

            if (!type.HasValue)
                throw new NotSupportedException("Please set the database type with UseDb first.");

            return type.Value;
        }


        public static void UseDbLolita(this DbContextOptionsBuilder builder) {
            // SqlCompact shares the SQL Server Lolita path; a type without a case adds nothing.
            switch (builder.Type()) {
                case DbType.SqlServer:
                case DbType.SqlCompact:
                    UseSqlServerLolita(builder);
                    break;
                case DbType.SQLite:
                    UseSqliteLolita(builder);
                    break;
                case DbType.MySQL:
                    UseMySqlLolita(builder);
                    break;
                case DbType.PostgreSQL:
                    UsePostgreSQLLolita(builder);
                    break;
                case DbType.Oracle:
                    UseOracleLolita(builder);
                    break;
            }

        }

        public static void UseDb(this DbContextOptionsBuilder builder, string connstring, string conntype) {
            switch (conntype) {
                case SqlServerProvider:
                    // For example "Data Source=app.sdf" selects SqlCompact, while
                    // "Server=db;Trusted_Connection=True" has no .sdf data source and selects
                    // SqlServer.
                    if (Regex.IsMatch(connstring, @"(?!.*User Id)(?!.*Trusted_Connection)(?=.*Data Source\s*=\s*[^;$]+.sdf)", RegexOptions.IgnoreCase))
                        builder.UseDb(connstring, DbType.SqlCompact);
                    else builder.UseDb(connstring, DbType.SqlServer);
                    return;
                case MySqlProvider:
                    builder.UseDb(connstring, DbType.MySQL);
                    return;
                case SQLiteProvider:
                    builder.UseDb(connstring, DbType.SQLite);
                    return;
                case PostgreProvider:
                    builder.UseDb(connstring, DbType.PostgreSQL);
                    return;
                case OracleProvider:
                    builder.UseDb(connstring, DbType.Oracle);
                    return;
                default:
                    break;
            }

            // Reached for any provider name other than the five handled constants, null included.
            throw new NotSupportedException("Database type not supported.");
        }

        public static void UseDb(this DbContextOptionsBuilder builder, ConnectionStringSettings connstring) {
            // The entry's ProviderName is used as the provider string, so it must equal one of the
            // provider constants.
            builder.UseDb(connstring.ConnectionString, connstring.ProviderName);
        }


        public static void UseDb(this DbContextOptionsBuilder builder, string connstring) {
            // An empty string falls back to the first configured connection string when there is
            // one.
            if (string.IsNullOrEmpty(connstring) && ConfigurationManager.ConnectionStrings.OfType<ConnectionStringSettings>().Any()) {
                builder.UseDb(ConfigurationManager.ConnectionStrings.OfType<ConnectionStringSettings>().First());
                return;
            }
            var conntype = (string)null;
            // An inline DbType setting is taken first, and the name must be followed by
            // whitespace: "DbType=SQLite Data Source=app.db" captures SQLite, removes
            // "DbType=SQLite" and passes DbType.SQLite with " Data Source=app.db".
            var dbtypeMath = Regex.Match(connstring, @"\s*DbType\s*=\s*([a-zA-Z0-9_]+)(?=\s)", RegexOptions.IgnoreCase);
            if (dbtypeMath.Success) {
                conntype = dbtypeMath.Groups[1].Value;
                connstring = connstring.Replace(dbtypeMath.Value, "");
                // Parsing ignores case. If it fails, the captured name, which cannot contain a
                // dot, reaches the provider-name overload, matches no provider constant and throws
                // NotSupportedException.
                if (Enum.TryParse(conntype, true, out DbType dbtype)) {
                    builder.UseDb(connstring, dbtype);
                    return;
                }
            }
            else {
                // Without an inline type, the whole string may instead be the name of a configured
                // connection string.
                if (ConfigurationManager.ConnectionStrings[connstring] != null) {
                    builder.UseDb(ConfigurationManager.ConnectionStrings[connstring]);
                    return;
                }

                // Checks run in order and the first hit wins: User Id or Trusted_Connection gives
                // SQL Server, Uid or Pwd gives MySQL, an .sdf data source goes to the provider
                // overload which picks SQL Server Compact, other Data Source strings are tried as
                // SQLite, and anything else throws.
                if (Regex.IsMatch(connstring, @"Trusted_Connection|User Id", RegexOptions.IgnoreCase))
                    conntype = SqlServerProvider;
                else if (Regex.IsMatch(connstring, @"Uid|Pwd", RegexOptions.IgnoreCase))
                    conntype = MySqlProvider;
                else if (Regex.IsMatch(connstring, @"(?!.*User Id)(?!.*Trusted_Connection)(?=.*Data Source\s*=\s*[^;$]+.sdf)", RegexOptions.IgnoreCase))
                    conntype = SqlServerProvider;
                else if (Regex.IsMatch(connstring, @"(?=.*Data Source)(?!.*(?:User Id|Integrated Security))", RegexOptions.IgnoreCase))
                    conntype = SQLiteProvider;
                else throw new NotSupportedException("You must specify a DbType in the connection string.");
            }



            builder.UseDb(connstring, conntype);
        }

        /// <summary>
        /// Reads the connection string from the server settings and runs it through the same
        /// detection.
        /// </summary>
        public static void UseDb(this DbContextOptionsBuilder builder) {
            builder.UseDb(Core.Settings.Server.ConnectionString);
        }

        #region Database Provider Extension
        static DbContextOptionsBuilder UseSqlServer(DbContextOptionsBuilder builder, string connstring) {
            throw new NotSupportedException("SqlServer not supported.");
        }
        static DbContextOptionsBuilder UseSqlServerLolita(DbContextOptionsBuilder builder) {
            throw new NotSupportedException("SqlServer not supported.");
        }
        static DbContextOptionsBuilder UseSqlCe(DbContextOptionsBuilder builder, string connstring) {
            throw new NotSupportedException("SqlCe not supported.");
        }
        static DbContextOptionsBuilder UseSqlCeLolita(DbContextOptionsBuilder builder) {
            throw new NotSupportedException("SqlCe not supported.");
        }
        static DbContextOptionsBuilder UseSqlite(DbContextOptionsBuilder builder, string connstring) {
            throw new NotSupportedException("SQLite not supported.");
        }
        static DbContextOptionsBuilder UseSqliteLolita(DbContextOptionsBuilder builder) {
            throw new NotSupportedException("SQLite not supported.");
        }
        static DbContextOptionsBuilder UseMySql(DbContextOptionsBuilder builder, string connstring) {
            throw new NotSupportedException("MySql not supported.");
        }
        static DbContextOptionsBuilder UseMySqlLolita(DbContextOptionsBuilder builder) {
            throw new NotSupportedException("MySql not supported.");
        }
        static DbContextOptionsBuilder UsePostgreSQL(DbContextOptionsBuilder builder, string connstring) {
            throw new NotSupportedException("PortgreSQL not supported.");
        }
        static DbContextOptionsBuilder UsePostgreSQLLolita(DbContextOptionsBuilder builder) {
            throw new NotSupportedException("PortgreSQL not supported.");
        }
        static DbContextOptionsBuilder UseOrace(DbContextOptionsBuilder builder, string connstring) {
            throw new NotSupportedException("Oracle not supported.");
        }
        static DbContextOptionsBuilder UseOracleLolita(DbContextOptionsBuilder builder) {
            throw new NotSupportedException("Oracle not supported.");
        }
        #endregion
    }
    /// <summary>
    /// Carries the chosen DbType inside the options so Type can read it back.
    /// </summary>
    public class TalleRexExtension : IDbContextOptionsExtension {
        public DbType DbType { get; set; }
        public string LogFragment => string.Empty;
        public TalleRexExtension(DbType type) {
            this.DbType = type;
        }
        public bool ApplyServices(Microsoft.Extensions.DependencyInjection.IServiceCollection services) => true;
        /// <summary>
        /// Returns the DbType's numeric value, so options that differ only in database type hash
        /// differently.
        /// </summary>
        public long GetServiceProviderHashCode() {
            return (int)this.DbType;
        }
        public void Validate(IDbContextOptions options) {

        }
    }
}
