using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Code.Log
{
    /// <summary>
    /// Auto-detects the AuditLog database from the EF synonym and handles granting &amp; aligning
    /// SQL permissions.
    /// </summary>
    public static class AuditLogPermissionsHelper
    {
        /// <summary>
        /// Lists each non-system user of the main database with its login and any of the three
        /// roles it holds; a user holding several of these roles yields one row per role.
        /// principal_id &gt; 4 and the name list drop built-in principals, and the join on sid
        /// drops users without a server login, such as contained users.
        /// </summary>
        private const string GetUsersWithRolesSql =
            "\r\nSELECT dp.name  AS UserName,\r\n       sp.name  AS LoginName,\r\n       r.name   AS RoleName\r\nFROM   sys.database_principals    dp\r\nJOIN   sys.server_principals      sp  ON sp.sid = dp.sid\r\nJOIN   sys.database_role_members  drm ON drm.member_principal_id = dp.principal_id\r\nJOIN   sys.database_principals    r   ON r.principal_id = drm.role_principal_id\r\nWHERE  dp.type IN ('S', 'U', 'G')\r\nAND    dp.principal_id > 4\r\nAND    dp.name NOT IN ('dbo', 'guest', 'INFORMATION_SCHEMA', 'sys', 'public')\r\nAND    r.name  IN ('db_owner', 'db_datareader', 'db_datawriter')";

        // -----------------------------------------------------------------------
        // Auto-detection
        // -----------------------------------------------------------------------

        /// <summary>
        /// Resolves the AuditLog database name from the EF synonym in the main database.
        /// Returns a bare database name (e.g. "AuditLog") or null when the synonym is absent.
        /// </summary>
        public static string DetectAuditLogDbName(string mainConnStr)
        {
            // Any failure, whether connection, permissions or query, is reported as null, so
            // callers cannot tell "no synonym" from "could not check".
            try
            {
                using var conn = new SqlConnection(mainConnStr);
                conn.Open();
                using var cmd = new SqlCommand(
                    "SELECT base_object_name FROM sys.synonyms WHERE name = 'AuditLog' AND schema_id = SCHEMA_ID('dbo')",
                    conn);
                cmd.CommandTimeout = 10;

                // ExecuteScalar returns null when no synonym row exists, and the "as string" cast
                // also turns DBNull into null.
                var raw = cmd.ExecuteScalar() as string;
                if (string.IsNullOrEmpty(raw))
                {
                    return null;
                }

                // base_object_name is possibly fully qualified: [DbName].dbo.AuditLog or DbName.dbo.AuditLog
                if (raw.StartsWith("[", StringComparison.Ordinal))
                {
                    // Bracketed form: takes the text between the first '[' and the first ']'.
                    // "[AuditLog].dbo.AuditLog" gives "AuditLog"; "[]..." gives null because end
                    // is 1.
                    var end = raw.IndexOf(']');
                    return end > 1 ? raw.Substring(1, end - 1) : null;
                }

                // Unbracketed form: takes everything before the first dot. "AuditLog.dbo.AuditLog"
                // gives "AuditLog"; a name with no dot is returned whole.
                var dot = raw.IndexOf('.');
                return dot > 0 ? raw.Substring(0, dot) : raw;
            }
            catch
            {
                return null; // synonym not found, or connection issue — skip silently
            }
        }

        // -----------------------------------------------------------------------
        // Grant main-DB users access to the AuditLog database
        // -----------------------------------------------------------------------

        /// <summary>
        /// Creates SQL users in <paramref name="auditLogDbName"/> for every non-system user
        /// found in the main database and adds them to the role they hold there (idempotent).
        /// Users already mapped to the database owner login are skipped.
        /// </summary>
        public static void GrantMainDbUsers(string mainConnStr, string auditLogDbName, Action<string> log)
        {
            // One entry per user and role pair, so the grant loop below can run several times for
            // the same user.
            var mainUsers = new List<(string UserName, string LoginName, string RoleName)>();

            // --- 1. Collect main-DB users that already have reader/writer/owner access ---
            try
            {
                using var conn = new SqlConnection(mainConnStr);
                conn.Open();
                using var cmd = new SqlCommand(GetUsersWithRolesSql, conn);
                cmd.CommandTimeout = 30;

                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    mainUsers.Add((reader.GetString(0), reader.GetString(1), reader.GetString(2)));
                }
            }
            catch (Exception ex)
            {
                log($"  [GrantPermissions] Warning: could not query main database users — {ex.Message}");
                // Without the user list nothing can be granted, so ownership alignment is skipped
                // as well.
                return;
            }

            if (mainUsers.Count == 0)
            {
                log("  [GrantPermissions] No non-system database users found in main database; no grants needed.");
                return;
            }

            // --- 2. Align database ownership so INFORMATION_SCHEMA sees the owner ------
            AlignAuditLogDbOwnership(mainConnStr, auditLogDbName, log);

            // --- 3. For each user, connect to AuditLog DB and CREATE USER + ADD ROLE ---
            var targetConnStr = BuildTargetConnectionString(mainConnStr, auditLogDbName);

            foreach (var (userName, loginName, roleName) in mainUsers)
            {
                // Each user gets its own connection and try block, so one failing grant is logged
                // and the remaining users are still processed.
                try
                {
                    using var conn = new SqlConnection(targetConnStr);
                    conn.Open();

                    // Skip if the user's login is the database owner — owner already has implicit full access
                    using var ownerCheckCmd = new SqlCommand(
                        $"SELECT CASE WHEN SUSER_SID(N'{EscapeSqlString(loginName)}') = (SELECT owner_sid FROM sys.databases WHERE name = DB_NAME()) THEN 1 ELSE 0 END",
                        conn);
                    ownerCheckCmd.CommandTimeout = 10;
                    // Compares the login's SID with the owner of the connected database, which is
                    // the AuditLog database because of the target connection string. A login that
                    // does not exist makes SUSER_SID return NULL, the comparison is false, and the
                    // grant is attempted.
                    var isOwner = (int)(ownerCheckCmd.ExecuteScalar() ?? 0) == 1;
                    if (isOwner)
                    {
                        log($"  [GrantPermissions] Skipped [{userName}] — login is the database owner and already has full access.");
                        continue;
                    }

                    // CREATE USER runs only when no principal with that name exists, and ALTER
                    // ROLE ADD MEMBER does nothing for an existing member, so reruns leave the
                    // database unchanged. Names are bracket-escaped for identifiers and
                    // quote-escaped inside N'...' literals.
                    var sql =
                        $"IF NOT EXISTS (SELECT 1 FROM sys.database_principals WHERE name = N'{EscapeSqlString(userName)}')\r\n" +
                        $"    CREATE USER [{EscapeSqlName(userName)}] FOR LOGIN [{EscapeSqlName(loginName)}]\r\n" +
                        $"ALTER ROLE [{EscapeSqlName(roleName)}] ADD MEMBER [{EscapeSqlName(userName)}]";

                    using var cmd = new SqlCommand(sql, conn);
                    cmd.CommandTimeout = 30;
                    cmd.ExecuteNonQuery();

                    log($"  [GrantPermissions] Granted {roleName} to [{userName}] on [{auditLogDbName}].");
                }
                catch (Exception ex)
                {
                    log($"  [GrantPermissions] Warning: could not grant {roleName} to [{userName}] — {ex.Message}");
                }
            }
        }

        // -----------------------------------------------------------------------
        // Align database ownership so that INFORMATION_SCHEMA is consistent
        // -----------------------------------------------------------------------

        /// <summary>
        /// Reassigns <paramref name="auditLogDbName"/> to the same owner as the main database
        /// when they differ. EF Core migrations create the DB with sa, which means
        /// <c>INFORMATION_SCHEMA.TABLES</c> in that DB hides its tables from every user that
        /// does not also own the database — making explicit grants completely invisible.
        /// </summary>
        internal static void AlignAuditLogDbOwnership(string mainConnStr, string auditLogDbName, Action<string> log)
        {
            // Any failure here is logged as a warning and the grant step still runs.
            try
            {
                // 1. Find the main DB owner and the AuditLog DB owner
                string mainOwner;
                string auditOwner;
                bool ownersMatch;

                using (var mainConn = new SqlConnection(mainConnStr))
                {
                    mainConn.Open();
                    // The CROSS JOIN of two single-row filters returns exactly one row when the
                    // AuditLog database exists and none when it does not.
                    using var ownerCmd = new SqlCommand(@"
SELECT SUSER_SNAME(md.owner_sid)  AS MainOwner,
       SUSER_SNAME(ad.owner_sid)  AS AuditOwner,
       CASE WHEN md.owner_sid = ad.owner_sid THEN 1 ELSE 0 END AS OwnersMatch
FROM   sys.databases md
CROSS JOIN sys.databases ad
WHERE  md.name = DB_NAME()
AND    ad.name = @AuditLogDb", mainConn);
                    ownerCmd.CommandTimeout = 30;
                    ownerCmd.Parameters.AddWithValue("@AuditLogDb", auditLogDbName);

                    using var reader = ownerCmd.ExecuteReader();
                    // SUSER_SNAME returns NULL when the owner SID has no matching login on this
                    // server; in that case there is no name to reassign to.
                    if (!reader.Read() || reader.IsDBNull(0) || reader.IsDBNull(1))
                    {
                        return; // DB not found or owner missing — nothing to do
                    }

                    mainOwner = reader.GetString(0);
                    auditOwner = reader.GetString(1);
                    ownersMatch = reader.GetInt32(2) == 1;
                }

                if (ownersMatch)
                {
                    return; // already aligned, nothing to do
                }

                log($"  [GrantPermissions] AuditLog database owner [{auditOwner}] differs from " +
                    $"main database owner [{mainOwner}]. Reassigning ownership...");

                var targetConnStr = BuildTargetConnectionString(mainConnStr, auditLogDbName);
                var alterSql = $"ALTER AUTHORIZATION ON DATABASE::[{EscapeSqlName(auditLogDbName)}] " +
                               $"TO [{EscapeSqlName(mainOwner)}]";

                // ALTER AUTHORIZATION is issued from a connection to the AuditLog database itself.
                // It needs permission to take ownership there and fails if the new owner is
                // already a user in that database.
                using var alterConn = new SqlConnection(targetConnStr);
                alterConn.Open();
                using var alterCmd = new SqlCommand(alterSql, alterConn);
                alterCmd.CommandTimeout = 30;
                alterCmd.ExecuteNonQuery();

                log($"  [GrantPermissions] AuditLog database ownership set to [{mainOwner}].");
            }
            catch (Exception ex)
            {
                log($"  [GrantPermissions] Warning: could not align AuditLog database ownership — {ex.Message}");
            }
        }

        // -----------------------------------------------------------------------
        // Helpers
        // -----------------------------------------------------------------------

        private static string BuildTargetConnectionString(string mainConnStr, string dbName)
        {
            // Keeps server, credentials and options from the main connection string and changes
            // only the database.
            return new SqlConnectionStringBuilder(mainConnStr) { InitialCatalog = dbName }.ConnectionString;
        }

        private static string EscapeSqlString(string value)
        {
            // Doubles single quotes for use inside an N'...' literal, so "O'Neil" becomes
            // "O''Neil".
            return value.Replace("'", "''");
        }

        /// <summary>
        /// For use inside [...] identifiers only: "a]b" becomes "a]]b". Other characters are passed
        /// through unchanged.
        /// </summary>
        private static string EscapeSqlName(string name)
        {
            // Escape closing bracket inside the identifier
            return name.Replace("]", "]]");
        }
    }
}
