/*
 * Runs the FluentMigrator upgrade of the SQL Server database and reports the outcome to an audit
 * task, a user setting, the event log and, on failure, e-mail. DoMigration takes an exclusive
 * application lock on a dedicated connection and makes sure the Versions table has the columns
 * that MigrationVersionTable maps. The runner then applies every migration class in this assembly
 * whose version is not yet recorded. Lines gathered in the static MigrationSummary during the run
 * are folded into one process log string, and every reporting helper receives that string. When
 * the run throws, the highest version in Versions is compared with the highest migration
 * attribute, which tells a race with another host apart from a real failure.
 */
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using FluentMigrator.Runner;
using FluentMigrator;
using FluentMigrator.Runner.VersionTableInfo;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Users;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Net;
using System.Text;
using FluentMigrator.Runner.Processors;
using Microsoft.Extensions.Logging;
using System.Net.Mail;
using System.Threading;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.DataBase
{
    /// <summary>
    /// The user controller and mail helper are Defer wrappers read through Value only when a report
    /// is written, and the SecurityContext is used only to run the migration body on behalf of user
    /// 1.
    /// </summary>
    public class MigrationManager : IMigrationManager
    {
        readonly SecurityContext _securityContext;
        readonly ITaskManager _taskManager;
        readonly Defer<IUserController> _userController;
        readonly Defer<IMailHelper> _mailHelper;

        public MigrationManager(
            SecurityContext securityContext,
            ITaskManager taskManager,
            Defer<IUserController> userController,
            Defer<IMailHelper> mailHelper)
        {
            _securityContext = securityContext;
            _taskManager = taskManager;
            _userController = userController;
            _mailHelper = mailHelper;
        }

        public static IServiceProvider ServiceProvider { get; set; }
        /// <summary>
        /// Per-instance flag set before the body runs and cleared in the finally around the locked
        /// section; a second call on the same instance while it is true returns false at once
        /// without touching the database.
        /// </summary>
        bool isExecuting;

        public bool DoMigration(string connectionString)
        {
            if (isExecuting)
                return false;

            isExecuting = true;

            // The whole run goes through ExecuteBehalf with user id 1. That is the same id whose
            // settings receive the migration alert and hold the e-mail configuration, and the
            // lambda's bool is DoMigration's result.
            return _securityContext.ExecuteBehalf(1, () =>
            {
                //очистка временных файлов генерации скриптов
                var tempFiles = Directory.GetFiles(AppContext.BaseDirectory, "fluentmigrator.*.sql");
                foreach (var tempFile in tempFiles) File.Delete(tempFile);

                var processLog = new StringBuilder();

                processLog.AppendLine("Prepare migration.");

                //create service provider
                var assembly = Assembly.GetExecutingAssembly();

                // A private container is built on every call: the SQL Server runner, a 20-minute
                // command timeout, the Versions mapping defined below, and migrations discovered
                // by reflection over this assembly.
                var serviceProvider = new ServiceCollection()
                    .AddLogging(lb => lb.AddFluentMigratorConsole())
                    .AddFluentMigratorCore().ConfigureRunner(builder => builder
                    .AddSqlServer()
                    .WithGlobalCommandTimeout(TimeSpan.FromMinutes(20))
                    .WithVersionTable(new MigrationVersionTable())
                    .WithGlobalConnectionString(connectionString)
                    .WithMigrationsIn(assembly))
                .BuildServiceProvider();

                ProcessorOptions options = new ProcessorOptions
                {
                    PreviewOnly = false,
                    Timeout = new TimeSpan(0, 0, 600)
                };

                // Only a shortened form of the connection string, via AutoEllipses(20), goes into
                // the process log, which is later copied to the task log, the event log and
                // possibly e-mail.
                processLog.AppendLine($"Connecting to Db: {connectionString.AutoEllipses(20)}.");

                try
                {
                    //interlock: only one host executes migrations at a time; others stand down without advancing the version
                    using (var migrationLock = MigrationLock.TryAcquire(connectionString, processLog))
                    {
                        // Null covers both a lock timeout and any error while opening the lock
                        // connection. Either way the run is logged through AddLogSafe and returns
                        // false, and no alert or e-mail is raised.
                        if (migrationLock == null)
                        {
                            processLog.AppendLine("=== Migration skipped: another host holds the migration lock ===");
                            AddLogSafe(processLog.ToString());
                            return false;
                        }

                        // Runs under the lock and before the runner is resolved, so FluentMigrator
                        // finds the Versions table already in the shape MigrationVersionTable
                        // describes; an exception here reaches the catch like any migration
                        // failure.
                        PrepareDatabase(connectionString);

                        //Perform migration
                        using (var scope = serviceProvider.CreateScope())
                        {
                            var runner = scope.ServiceProvider.GetRequiredService<IMigrationRunner>();

                            processLog.AppendLine("=== Start migration ===");   
                            // The first Drain discards lines left in the static buffer by an
                            // earlier run, so the Drain after MigrateUp returns only what this run
                            // added.
                            MigrationSummary.Drain();
                            runner.MigrateUp();
                            foreach (var line in MigrationSummary.Drain())
                                processLog.AppendLine(line);
                            processLog.AppendLine("=== End migration ===");
                            // A null message with no exception stores null in the MIGRATION_ERRORS
                            // setting, which clears an earlier alert, and writes the log to the
                            // DB_MIGRATION task without touching the event log.
                            AddNotificationAndLog(null, null, processLog.ToString());
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Drained here too, so steps completed before the exception appear in the
                    // failure log and do not carry over into the next run.
                    foreach (var line in MigrationSummary.Drain())
                        processLog.AppendLine(line);
                    processLog.AppendLine($"Unexpected Error '{ex.Message}'...");

                    //concurrency guard: if the database already reached the latest migration version, another host finished the migration first
                    var appliedVersion = GetAppliedDatabaseVersion(connectionString);
                    var latestVersion = GetLatestMigrationNumber();
                    // Example: if the latest migration is 4 and Versions holds 4, the run counts
                    // as success. If Versions holds 3, or the query failed and gave -1, the
                    // failure path runs. A latestVersion of -1, from failed reflection, always
                    // leads to the failure path.
                    if (latestVersion > 0 && appliedVersion >= latestVersion)
                    {
                        processLog.AppendLine(
                         $"Database is already at version {appliedVersion} (latest migration is {latestVersion}), " +
                         "so this was a concurrent migration run rather than a failure. Clearing the alert.");
                        // The exception is still passed, so the event log and task log keep the
                        // error text even though the alert setting is cleared.
                        AddNotificationAndLog(null, ex, processLog.ToString());
                        return true;
                    }

                    // Failure path: the alert setting points the user at the audit log, the event
                    // and task entries are written, and then the configured recipients are mailed.
                    AddNotificationAndLog("See Audit Log for details (DB_MIGRATION task).", ex, processLog.ToString());
                    SendFailureNotificationEmail(ex, processLog.ToString());
                    return false;
                }
                finally
                {
                    // Runs on every exit from the try, including the lock-skipped return, so the
                    // next call can start; the lock itself has already been released by its using
                    // block.
                    isExecuting = false;
                }
            });
        }




        /// <summary>
        /// Returns the highest MigrationAttribute version on classes whose direct base type is
        /// Migration. With no such classes Max throws, and the exception is logged to the
        /// DB_MIGRATION task before -1 is returned.
        /// </summary>
        public long GetLastVersionNumber()
        {
            try
            {
                return Assembly.GetExecutingAssembly().GetTypes()
                 .Where(x => x.BaseType == typeof(Migration))
                 .SelectMany(c => c.GetCustomAttributes(typeof(MigrationAttribute)))
                 .Max(x => ((MigrationAttribute)x).Version);
            }
            catch (Exception ex)
            {
                AddLog(ex, string.Empty);
                return -1;
            }
        }

        /// <summary>
        /// Same lookup as GetLastVersionNumber but static and silent: any failure, including an
        /// empty set, yields -1, which DoMigration's concurrency check treats as unknown.
        /// </summary>
        public static long GetLatestMigrationNumber()
        {
            try
            {
                return Assembly.GetExecutingAssembly().GetTypes()
                    .Where(x => x.BaseType == typeof(Migration))
                    .SelectMany(c => c.GetCustomAttributes(typeof(MigrationAttribute)))
                    .Max(x => ((MigrationAttribute)x).Version);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads the highest Version in dbo.Versions. An empty table gives -1 through ISNULL, and
        /// any error such as a missing table or an unreachable server also gives -1.
        /// </summary>
        static long GetAppliedDatabaseVersion(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                using (var cmd = new SqlCommand("SELECT ISNULL(MAX([Version]), -1) FROM [dbo].[Versions]", connection))
                {
                    connection.Open();
                    var result = cmd.ExecuteScalar();
                    if (result == null || result == DBNull.Value)
                        return -1;
                    return Convert.ToInt64(result);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// A fresh database gets the full Versions table with its primary key, while an existing
        /// table only gains the columns it lacks, so repeated calls change nothing. Example: a
        /// table without Version gets it as a nullable column, every row set to 0, and the column
        /// then made NOT NULL. The UPDATE and ALTER COLUMN run through EXEC because they refer to a
        /// column added in the same batch, which would otherwise fail to compile.
        /// </summary>
        void PrepareDatabase(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                var cmd = new SqlCommand(@"
                                IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Versions')
                                BEGIN
                                    -- Create Versions table with all required columns for FluentMigrator
                                    CREATE TABLE [dbo].[Versions](
                                        [Version] [bigint] NOT NULL,
                                        [BuildDate] [datetime] NULL,
                                        [DatabaseVersion] [nvarchar](1024) NULL,
                                        CONSTRAINT [PK_Versions] PRIMARY KEY CLUSTERED
                                    (
                                        [Version] ASC
                                    )
                                    WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
                                    ) ON [PRIMARY];
                                END
                                ELSE
                                BEGIN
                                    -- Add missing columns to existing table
                                    IF COL_LENGTH('Versions', 'Version') IS NULL
                                    BEGIN
                                        ALTER TABLE [Versions] ADD [Version] BIGINT NULL;
                                        -- Set initial version to 0 for existing records
                                        EXEC('UPDATE [Versions] SET [Version] = 0 WHERE [Version] IS NULL;');
                                        EXEC('ALTER TABLE [Versions] ALTER COLUMN [Version] BIGINT NOT NULL;');
                                    END
                                    
                                    IF COL_LENGTH('Versions', 'BuildDate') IS NULL
                                    BEGIN
                                        ALTER TABLE [Versions] ADD [BuildDate] DATETIME NULL;
                                    END
                                    
                                    IF COL_LENGTH('Versions', 'DatabaseVersion') IS NULL
                                    BEGIN
                                        ALTER TABLE [Versions] ADD [DatabaseVersion] NVARCHAR(1024) NULL;
                                    END
                                END
                                ", connection);
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Reporting runs in this order: event log entries only when there is an exception, then
        /// the alert setting, then the audit task. If the setting or task write throws, only that
        /// secondary exception goes to the Application event log, with the original exception's
        /// message as its text.
        /// </summary>
        void AddNotificationAndLog(string message, Exception ex, string processLog)
        {
            try
            {
                if (ex != null)
                {
                    // Writes the entry to both the TalleRex log and the Application log, so it
                    // still lands somewhere if one of them cannot be written.
                    AddEventLog(ex, processLog, "TalleRex");
                    AddEventLog(ex, processLog, "Application");
                }
                AddNotification(message);
                AddLog(ex, processLog);
            }
            catch (Exception addException)
            {
                AddEventLog(addException, ex != null ? ex.Message : null, "Application");
            }
        }

        /// <summary>
        /// Every error, including an event source that cannot be used, is swallowed, so this method
        /// never throws. The process log is cut with AutoEllipses(10000) before it is written, and
        /// the console gets the full exception text when one is given, otherwise the process log.
        /// </summary>
        void AddEventLog(Exception ex, string processLog, string logSource)
        {
            try
            {
                using (EventLog eventLog = new EventLog(logSource))
                {
                    eventLog.Source = logSource;
                    eventLog.WriteEntry("TalleRex error. Can't Migrate Up or add log to Audit Log. " + ex?.Message + ". Log: " + processLog?.AutoEllipses(10000), EventLogEntryType.Error);
                    Console.WriteLine(ex == null ? processLog : ex.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overwrites the MIGRATION_ERRORS setting of user 1 with the message, so null clears the
        /// previous alert; exceptions propagate to AddNotificationAndLog.
        /// </summary>
        void AddNotification(string message)
        {

            UserSettings settings = new UserSettings()
            {
                UserId = 1,
                SettingsName = UserSettings.MIGRATION_ERRORS,
                [UserSettings.MIGRATION_ERRORS] = message
            };
            _userController.Value.UpdateUserSettings(settings);
        }

        /// <summary>
        /// Writes the whole process log into a new SYSTEM/DB_MIGRATION task, plus the exception as
        /// an error entry when one is given; the task is disposed when the using ends, and
        /// exceptions propagate to the caller.
        /// </summary>
        void AddLog(Exception ex, string processLog)
        {
            using (var t = _taskManager.StartTask("SYSTEM", "DB_MIGRATION"))
            {
                _taskManager.Write(processLog);
                if (ex != null) 
                {
                    _taskManager.WriteError(ex, "Can't Migrate Up. ");

                }
            }
        }

        /// <summary>
        /// Used on the lock-skipped path, where no alert is raised; if the task write fails, the
        /// process log still reaches the Application event log.
        /// </summary>
        void AddLogSafe(string processLog)
        {
            try
            {
                AddLog(null, processLog);
            }
            catch (Exception addException)
            {
                AddEventLog(addException, processLog, "Application");
            }
        }

        /// <summary>
        /// Sends the failure letter and never throws: any error, from reading settings to sending,
        /// goes to the Application event log instead.
        /// </summary>
        void SendFailureNotificationEmail(Exception ex, string processLog)
        {
            try
            {
                // Recipients come from the EmailsNotification value of user 1's UPDATE_DASHBOARD
                // settings; a missing or blank value ends the method without sending mail.
                var emails = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.UPDATE_DASHBOARD)["EmailsNotification"];

                if (string.IsNullOrWhiteSpace(emails))
                {
                    return;
                }

                // Example: 'a, ,b' splits into 'a', ' ', 'b', trims to 'a', '', 'b', and keeps two
                // recipients.
                var recipients = emails.Split(',')
                    .Select(e => e.Trim())
                    .Where(e => !string.IsNullOrEmpty(e))
                    .ToList();

                if (!recipients.Any())
                {
                    return;
                }

                // The template comes from the DbMigrationFailedNotificationLetter settings. A
                // missing subject falls back to the fixed text and a missing body gives an empty
                // message. {ErrorMessage} and {ProcessLog} are filled with HTML-encoded text, so
                // angle brackets in the log appear as text.
                var letter = _userController.Value.GetUserSettings(1, "DbMigrationFailedNotificationLetter");
                var from = letter["From"] ?? string.Empty;
                var subject = letter["Subject"] ?? "TalleRex: Database Migration Failed";
                var body = (letter["HtmlBody"] ?? string.Empty)
                    .Replace("{ErrorMessage}", WebUtility.HtmlEncode(ex?.Message ?? "Unknown error"))
                    .Replace("{ProcessLog}", WebUtility.HtmlEncode(processLog));

                // Each recipient gets a separate high-priority message with user 1's global mail
                // CSS settings; a throw on one recipient ends the loop and skips the rest.
                foreach (var to in recipients)
                {
                    _mailHelper.Value.SendMessage(
                        from,
                        to,
                        string.Empty,
                        subject,
                        body,
                        _userController.Value.GetUserGlobalMailCSSSettings(1),
                        MailPriority.High,
                        true);
                }
            }
            catch (Exception mailException)
            {
                AddEventLog(mailException, "Failed to send migration failure notification email", "Application");
            }
        }

        /// <summary>
        /// Server-wide exclusive lock around the whole migration (sp_getapplock 'Exclusive'/'Session').
        /// The lock lives on its own connection that is held open for the entire run, so only one host
        /// migrates at a time; a host that cannot acquire the lock stands down without touching the version table.
        /// </summary>
        sealed class MigrationLock : IDisposable
        {
            /// <summary>
            /// Lock name that every host running this code must share; two hosts using different
            /// names would not exclude each other.
            /// </summary>
            const string LockResource = "TalleRex_DbMigration";
            /// <summary>
            /// Waits up to 90 seconds for the lock; the command timeout is 60 seconds longer so the
            /// client does not abort sp_getapplock before its own wait ends.
            /// </summary>
            const int LockTimeoutSeconds = 90;

            readonly SqlConnection _connection;

            MigrationLock(SqlConnection connection)
            {
                _connection = connection;
            }

            public static MigrationLock TryAcquire(string connectionString, StringBuilder processLog)
            {
                SqlConnection connection = null;
                try
                {
                    // Pooling is off, so disposing the connection ends the session itself, and the
                    // session-owned lock ends with it even if sp_releaseapplock fails.
                    var builder = new SqlConnectionStringBuilder(connectionString) { Pooling = false };
                    connection = new SqlConnection(builder.ConnectionString);
                    connection.Open();

                    using (var cmd = new SqlCommand("sp_getapplock", connection)
                    {
                        CommandType = System.Data.CommandType.StoredProcedure,
                        CommandTimeout = LockTimeoutSeconds + 60
                    })
                    {
                        cmd.Parameters.AddWithValue("@Resource", LockResource);
                        cmd.Parameters.AddWithValue("@LockMode", "Exclusive");
                        cmd.Parameters.AddWithValue("@LockOwner", "Session");
                        cmd.Parameters.AddWithValue("@LockTimeout", LockTimeoutSeconds * 1000);
                        var returnValue = cmd.Parameters.Add("@ReturnValue", System.Data.SqlDbType.Int);
                        returnValue.Direction = System.Data.ParameterDirection.ReturnValue;

                        cmd.ExecuteNonQuery();

                        // A return value of 0 or above means the lock was granted. Any negative
                        // value, or a value that did not come back as an int and is mapped to
                        // int.MinValue, means the lock was not obtained, and the connection is
                        // closed.
                        var result = returnValue.Value is int i ? i : int.MinValue;
                        if (result >= 0)
                        {
                            processLog.AppendLine($"Acquired the exclusive migration lock (sp_getapplock returned {result}).");
                            // Ownership of the open connection passes to the MigrationLock; it
                            // must stay open for the whole run because the lock lasts only as long
                            // as this session.
                            return new MigrationLock(connection);
                        }

                        processLog.AppendLine($"Could not acquire the migration lock (sp_getapplock returned {result}).");
                        connection.Dispose();
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Any error, such as failing to open the connection, is logged and reported as
                    // null, the same way as a timeout.
                    processLog.AppendLine($"Could not acquire the migration lock: {ex.Message}");
                    connection?.Dispose();
                    return null;
                }
            }

            /// <summary>
            /// Releases the lock explicitly and then closes the connection in finally, so the
            /// session ends whether or not the release call succeeds.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    using (var cmd = new SqlCommand("sp_releaseapplock", _connection)
                    {
                        CommandType = System.Data.CommandType.StoredProcedure
                    })
                    {
                        cmd.Parameters.AddWithValue("@Resource", LockResource);
                        cmd.Parameters.AddWithValue("@LockOwner", "Session");
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception)
                {
                    // Ignore - the lock is released when the connection closes.
                }
                finally
                {
                    _connection.Dispose();
                }
            }
        }
    }



    /// <summary>
    /// Records executed/skipped migration steps so they can be included in the process log.
    /// </summary>
    public static class MigrationSummary
    {
        /// <summary>
        /// The buffer is static and shared by all callers. Both operations lock Sync, and Drain
        /// copies and clears the list in one step, so no line is returned twice or lost between the
        /// copy and the clear.
        /// </summary>
        static readonly object Sync = new object();
        static readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();

        public static void Add(string line)
        {
            lock (Sync)
            {
                Lines.Add(line);
            }
        }

        public static System.Collections.Generic.IReadOnlyList<string> Drain()
        {
            lock (Sync)
            {
                var snapshot = Lines.ToArray();
                Lines.Clear();
                return snapshot;
            }
        }
    }

    /// <summary>
    /// Maps FluentMigrator's version tracking onto dbo.Versions: the applied-on time goes to
    /// BuildDate and the description to DatabaseVersion. These are the columns PrepareDatabase
    /// ensures before the runner starts.
    /// </summary>
    [VersionTableMetaData]
    public class MigrationVersionTable: IVersionTableMetaData
    {
        public string AppliedOnColumnName => "BuildDate";

        public string DescriptionColumnName => "DatabaseVersion";

        public string TableName => "Versions";

        public string ColumnName => "Version";

        public string UniqueIndexName => "UC_Version";

        public bool CreateWithPrimaryKey => true;

        public object ApplicationContext { get; set; }
        public bool OwnsSchema { get; set; }
        public string SchemaName { get; set; }
    }
}
