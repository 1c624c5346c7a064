/*
 * Moves every row of the main database's dbo.AuditLog into a table of the same name in a second
 * database on the same server, then swaps the original table for a synonym that points at the
 * copy. Each scheduled run of DoWorkAsync loads the saved migration state and branches on its
 * phase. InitialiseAsync creates the target database, permissions, table and a UNION view.
 * ProcessBatchesAsync copies, verifies and deletes one Id range at a time. PerformCutoverAsync
 * copies the remaining rows, installs the synonym and cleans up. The state row, saved after each
 * step, is the only progress carried between runs; failures inside the phase methods go through
 * FailAsync, which records Error and tries to e-mail the configured recipients.
 */
using Microsoft.Data.SqlClient;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base;
using System.Data;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduler task that migrates the AuditLog table from TalleRex to a
    /// separate SQL Server database (TalleRex_AuditLog).
    ///
    /// Designed to run unattended over days/weeks without manual intervention.
    /// All state is tracked in the AuditLogMigrationState table, so the task
    /// can be killed and restarted at any time; it will resume from where it
    /// left off.
    ///
    /// State machine: NotStarted → Initialising → InProgress → Cutover → Completed
    ///                                                                  ↘ Error (auto-retried)
    ///
    /// On Error: the task records the error in state, sends an e-mail to the
    /// notification recipients, and automatically retries on the next scheduled
    /// run.
    ///
    /// A repeated Error always retries from the last verified-safe position:
    ///   - Target batch is cleaned before the next attempt.
    ///   - Source is never touched for failed/unverified batches.
    /// </summary>
    public class MigrateAuditLogTask : SchedulerTask
    {
        /// <summary>
        /// Column list shared by both bulk copies for name-to-name mappings. It has to stay in step
        /// with the SELECT lists in BulkCopyBatchAsync and CopyStragglersFromPreCutoverAsync, and
        /// with the table built by BuildCreateAuditLogTableSql, because SqlBulkCopy fails when a
        /// mapped column is missing on either side.
        /// </summary>
        private readonly static string[] AuditLogColumns =
            {"Id","UserId","Username","ItemId","SeverityId",
             "StartDate","FinishDate","SourceName","TaskName",
             "ItemName","PackageId","ExecutionLog"};

        /// <summary>
        /// Gives access to the scheduled-task log and to the running task's parameters (TopTask),
        /// which ReadParameters reads.
        /// </summary>
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Supplies the main-database connection string, from which every target connection string
        /// is derived, and loads and saves the migration state row.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        /// <summary>
        /// Both deferred dependencies are resolved through .Value only while checking or sending a
        /// notification e-mail, so a run that never notifies never resolves them.
        /// </summary>
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<ISystemController> _systemController;

        // Task parameters (read from instance task parameters)
        private int    _batchSize;
        /// <summary>
        /// Milliseconds to wait after each committed batch; zero skips the wait entirely.
        /// </summary>
        private int    _batchPauseMs;
        /// <summary>
        /// Only consulted while the state has no AuditLogDbName yet; once a name is stored,
        /// changing this parameter has no effect on a migration already under way.
        /// </summary>
        private string _dbSuffix;         // suffix appended to source DB name

        // Set during DoWorkAsync when transitioning from Error to retry
        private bool _isRetryAttempt;

        /// <summary>
        /// Only stores the injected services and sets the parameter defaults; nothing touches the
        /// database until DoWorkAsync runs.
        /// </summary>
        public MigrateAuditLogTask(
            ITaskManager taskManager,
            IDataProvider dataProvider,
            Defer<IMailHelper> mailHelper,
            Defer<ISystemController> systemController)
        {
            _taskManager      = taskManager;
            _dataProvider     = dataProvider;
            _mailHelper       = mailHelper;
            _systemController = systemController;

            // Defaults (overridable via task parameters)
            _batchSize   = 5_000;
            _batchPauseMs = 2_000;
            _dbSuffix    = "_AuditLog";
        }

        // =====================================================================
        // Main entry point
        // =====================================================================

        public override async Task DoWorkAsync()
        {
            // Parameters are reread on every run, so a changed BATCH_SIZE or BATCH_PAUSE_MS takes
            // effect from the next scheduled run, even midway through a migration.
            ReadParameters();

            // The phase string in the state row alone decides which branch runs. A value matching
            // none of the five checks below falls off the end, and the run does nothing.
            AuditLogMigrationState state = _dataProvider.GetAuditLogMigrationState();
            string phase = state.State;

            // ----------------------------------------------------------------
            // Completed — verify that the database permissions are in place
            // ----------------------------------------------------------------
            if (phase == "Completed")
            {
                // A stored name wins, and the helper lookup runs only when the state carries no
                // name. An empty result from both skips the grant and just logs that fact.
                string auditLogDbName = state.AuditLogDbName
                    ?? AuditLogPermissionsHelper.DetectAuditLogDbName(_dataProvider.ConnectionString);

                _taskManager.Write(
                    "Audit Log migration is complete " +
                    $"(finished {state.CompletedUtc:yyyy-MM-dd HH:mm:ss} UTC). " +
                    (string.IsNullOrEmpty(auditLogDbName)
                        ? "No AuditLog synonym found; skipping permission check."
                        : "Verifying database permissions on [" + auditLogDbName + "]..."));

                if (!string.IsNullOrEmpty(auditLogDbName))
                {
                    AuditLogPermissionsHelper.GrantMainDbUsers(
                        _dataProvider.ConnectionString,
                        auditLogDbName,
                        msg => _taskManager.Write(msg));
                }
                return;
            }

            // ----------------------------------------------------------------
            // Error — record the retry attempt and fall through to auto-retry
            // ----------------------------------------------------------------
            if (phase == "Error")
            {
                // Logs the recorded failure before retrying, because FailAsync overwrites
                // LastErrorMessage if this attempt fails too.
                _taskManager.Write(
                    $"Previous error at {state.LastErrorUtc:yyyy-MM-dd HH:mm:ss} UTC: {state.LastErrorMessage}");
                _taskManager.Write(
                    $"Retrying from last verified position (Id > {state.LastCopiedAuditLogId:N0}). " +
                    "Any partially-copied rows in the target will be cleaned before the next batch.");

                // Set before any retry work so that, if this run fails again, FailAsync picks the
                // retry subject line and adds the retry note to the e-mail.
                _isRetryAttempt = true;

                // Once the AuditLog synonym is installed, only the post-synonym cutover steps remain.
                if (AuditLogSynonymExists(_dataProvider.ConnectionString))
                {
                    // A present synonym means the rename has already committed, since the rename
                    // and CREATE SYNONYM run in one transaction. The pre-rename phases are
                    // therefore skipped, and PerformCutoverAsync is entered directly; it detects
                    // the synonym again and runs only the post-rename steps.
                    state.State = "Cutover";
                    _dataProvider.UpdateAuditLogMigrationState(state);
                    await PerformCutoverAsync(state);
                    return;
                }

                // Reset state to allow re-initialisation / resume from InProgress
                state.State = string.IsNullOrEmpty(state.AuditLogDbName)
                    ? "NotStarted"
                    : "Initialising";
                // With no stored database name nothing has been created yet, so the state goes
                // back to NotStarted; otherwise it goes to Initialising. Both lead into
                // InitialiseAsync, whose database, table and view steps check for existing
                // objects. The target is therefore rechecked before batches resume from
                // LastCopiedAuditLogId, which this reset leaves untouched.
                _dataProvider.UpdateAuditLogMigrationState(state);

                // Re-enter Initialising to ensure the target DB and objects
                // exist before resuming batches.
                await InitialiseAsync(state);
                // InitialiseAsync saves through the provider and may end in Error via FailAsync,
                // so the state is reloaded and batches run only when it actually reached
                // InProgress.
                state = _dataProvider.GetAuditLogMigrationState();

                if (state.State == "InProgress")
                {
                    await ProcessBatchesAsync(state);
                }
                return;
            }

            // ----------------------------------------------------------------
            // NotStarted / Initialising — build the target database (once)
            // ----------------------------------------------------------------
            if (phase == "NotStarted" || phase == "Initialising")
            {
                // Both phases go through InitialiseAsync, which reuses a stored database name and
                // skips objects that already exist.
                await InitialiseAsync(state);
                state = _dataProvider.GetAuditLogMigrationState();   // reload after update
                // A failed initialisation leaves the phase at Error, so this run stops here and
                // the next scheduled run takes the Error branch.
                if (state.State == "InProgress")
                    await ProcessBatchesAsync(state);
                return;
            }

            // ----------------------------------------------------------------
            // InProgress — process the remaining batches
            // ----------------------------------------------------------------
            if (phase == "InProgress")
            {
                // Resumes strictly after LastCopiedAuditLogId. A batch that was copied but not yet
                // deleted when the previous run stopped is cleaned from the target and copied
                // again.
                await ProcessBatchesAsync(state);
                return;
            }

            // ----------------------------------------------------------------
            // Cutover — drain remainder, rename, install synonym
            // ----------------------------------------------------------------
            if (phase == "Cutover")
            {
                // Reached when a previous run stopped during cutover; PerformCutoverAsync checks
                // for the synonym itself to decide which steps are still needed.
                await PerformCutoverAsync(state);
                return;
            }
        }

        // =====================================================================
        // Initialisation
        // =====================================================================

        private async Task InitialiseAsync(AuditLogMigrationState state)
        {
            _taskManager.Write("Audit Log migration: starting Initialising phase.");

            // StartedUtc is overwritten on every entry, including retries, so the completion
            // e-mail's Started and Duration values measure from the latest initialisation.
            state.State       = "Initialising";
            state.StartedUtc  = DateTime.UtcNow;
            _dataProvider.UpdateAuditLogMigrationState(state);

            try
            {
                // ---- Step 1: decide target DB name ----
                string auditLogDbName = string.IsNullOrEmpty(state.AuditLogDbName)
                    ? DetermineTargetDbName()
                    : state.AuditLogDbName;

                // The chosen name is saved before anything is created. A failure in a later step
                // therefore leaves the name in state, and the Error branch resumes at Initialising
                // with the same database rather than deriving a new one from a possibly changed
                // DB_SUFFIX.
                state.AuditLogDbName = auditLogDbName;
                _dataProvider.UpdateAuditLogMigrationState(state);

                _taskManager.Write($"  Target database: [{auditLogDbName}]");

                // ---- Step 2: create the target database (idempotent) ----
                _taskManager.Write("  Creating target database...");
                // The name is escaped in two ways: as a string literal for the sys.databases
                // lookup and as a bracketed identifier for CREATE DATABASE. This runs on the
                // main-database connection because the target may not exist yet.
                ExecuteSql(
                    $"IF NOT EXISTS (SELECT name FROM sys.databases WHERE name = N'{EscapeSqlString(auditLogDbName)}')\n" +
                    $"    CREATE DATABASE [{EscapeSqlName(auditLogDbName)}]");

                // ---- Step 2b: align the new database's owner to match the main database ----
                _taskManager.Write("  Aligning database ownership with main database...");
                // Ownership alignment and grants run before the table exists, and both are
                // repeated on every Initialising pass, including retries.
                AuditLogPermissionsHelper.AlignAuditLogDbOwnership(
                    _dataProvider.ConnectionString,
                    auditLogDbName,
                    msg => _taskManager.Write(msg));

                // ---- Step 2c: grant database permissions to all main-DB users ----
                _taskManager.Write("  Granting database permissions to main-database users...");
                AuditLogPermissionsHelper.GrantMainDbUsers(
                    _dataProvider.ConnectionString,
                    auditLogDbName,
                    msg => _taskManager.Write(msg));

                // ---- Step 3: create AuditLog table in target ----
                _taskManager.Write("  Creating AuditLog table in target database...");
                // Runs on a connection whose catalog is the target database, so the unqualified
                // [dbo].[AuditLog] in the DDL resolves there. The table and its four nonclustered
                // indexes are created only when no user table named AuditLog exists, so reruns
                // leave copied rows alone. Its Id is IDENTITY, which is why both bulk copies pass
                // KeepIdentity.
                ExecuteSqlOnDb(auditLogDbName, BuildCreateAuditLogTableSql());

                // ---- Step 4: rebuild AuditLogDecrypted view (UNION) ----
                _taskManager.Write("  Rebuilding AuditLogDecrypted view (UNION)...");
                // The UNION form lets readers of the view see every row while batches move between
                // databases: one arm reads what is still in the main table, the other what already
                // sits in the target. The script contains GO, so ExecuteSqlBatches sends DROP VIEW
                // and CREATE VIEW as separate batches, as CREATE VIEW requires.
                ExecuteSqlBatches(BuildUnionViewSql(auditLogDbName));

                // ---- Step 5: estimate remaining rows ----
                long total = ExecuteScalar<long>(
                    "SELECT COUNT_BIG(*) FROM [dbo].[AuditLog]",
                    _dataProvider.ConnectionString);

                // The count covers rows still in the source, so on a retry it reflects only rows
                // not yet deleted. It is informational; the batch loop recounts after every batch.
                state.State                = "InProgress";
                state.AuditLogRowsRemaining = total;
                _dataProvider.UpdateAuditLogMigrationState(state);

                _taskManager.Write(
                    $"  Initialisation complete. ~{total:N0} rows to migrate. " +
                    $"Resuming from Id > {state.LastCopiedAuditLogId:N0}.");
            }
            catch (Exception ex)
            {
                await FailAsync(state, "Initialisation failed: " + ex.Message, ex);
            }
        }

        // =====================================================================
        // Batch processing
        // =====================================================================

        private async Task ProcessBatchesAsync(AuditLogMigrationState state)
        {
            string auditLogDbName    = state.AuditLogDbName;
            string sourceConnStr     = _dataProvider.ConnectionString;
            string targetConnStr     = BuildTargetConnectionString(auditLogDbName);
            // lastId is the exclusive lower bound for the next read and the only cursor. Rows are
            // picked by Id, so rows inserted during the migration with higher Ids are taken by
            // later batches or by the cutover sweep.
            long   lastId            = state.LastCopiedAuditLogId;

            _taskManager.Write(
                $"InProgress: batches of {_batchSize:N0} rows, pause {_batchPauseMs} ms between batches. " +
                $"Resuming from Id > {lastId:N0}. Target: [{auditLogDbName}].");

            try
            {
                // Loops until the source has no Id above lastId. Each iteration either commits one
                // batch and saves the new checkpoint, or ends the run through FailAsync or an
                // exception.
                while (true)
                {
                    // ---- Read next batch ----
                    List<long> batchIds = await ReadBatchIdsAsync(
                        sourceConnStr, lastId, _batchSize);

                    // An empty read is the only way from here into Cutover. The phase is saved
                    // before PerformCutoverAsync runs in the same call, so a crash in between
                    // resumes at the Cutover branch.
                    if (batchIds.Count == 0)
                    {
                        // All rows processed
                        _taskManager.Write("All rows processed. Transitioning to Cutover.");
                        state.State = "Cutover";
                        state.AuditLogRowsRemaining = 0;
                        _dataProvider.UpdateAuditLogMigrationState(state);
                        await PerformCutoverAsync(state);
                        return;
                    }

                    // ReadBatchIdsAsync returns Ids in ascending order, so the first and last
                    // elements bound the batch. Example: with lastId 10,000 and BATCH_SIZE 5,000,
                    // Ids 10,003 to 15,210 give that range. Cleaning, copying, verifying and
                    // deleting all work on this inclusive range, not on the Id list.
                    long minId = batchIds[0];
                    long maxId = batchIds[batchIds.Count - 1];

                    // The order below is what makes a retry safe. The target range is emptied
                    // first, so rows left by an interrupted earlier copy can neither collide on
                    // the primary key nor be counted twice. The copy follows, and the source range
                    // is deleted only after verification has compared both sides.
                    _taskManager.Write(
                        $"  Batch: Ids {minId:N0}–{maxId:N0} ({batchIds.Count:N0} rows).");

                    // ---- Clean any partial-copy artefacts from a previous failed attempt ----
                    CleanTargetBatch(targetConnStr, minId, maxId);

                    // ---- Copy batch ----
                    await BulkCopyBatchAsync(sourceConnStr, targetConnStr, minId, maxId);

                    // ---- Verify batch ----
                    bool verified = VerifyBatch(sourceConnStr, targetConnStr, minId, maxId);
                    // On a mismatch the target range is emptied again and the run ends. The source
                    // range and LastCopiedAuditLogId are untouched, so the next run reads the same
                    // Ids and repeats the batch.
                    if (!verified)
                    {
                        // Clean the partially-copied batch so the next attempt starts fresh
                        CleanTargetBatch(targetConnStr, minId, maxId);

                        await FailAsync(state,
                            $"Batch verification FAILED for Id range {minId:N0}–{maxId:N0}. " +
                            $"The failed batch has been removed from the target so the next run will retry it automatically. " +
                            $"Source rows have NOT been deleted and are safe.",
                            null);
                        return;
                    }

                    // ---- Delete source batch ----
                    ExecuteSqlNonQuery(sourceConnStr,
                        "DELETE FROM [dbo].[AuditLog] WHERE Id >= @MinId AND Id <= @MaxId",
                        ("@MinId", minId), ("@MaxId", maxId));

                    // ---- Shrink data and log files (non-fatal) ----
                    TryShrinkFiles(sourceConnStr);

                    // ---- Checkpoint ----
                    lastId = maxId;
                    // The source delete happens before this checkpoint is saved. If the run stops
                    // between the two, the next run reads from the old lastId, finds those Ids
                    // already gone from the source and moves on to higher ones. The copied rows
                    // stay in the target, because CleanTargetBatch touches only the new range.
                    state.LastCopiedAuditLogId  = lastId;

                    // Refresh remaining count
                    long remaining = ExecuteScalar<long>(
                        "SELECT COUNT_BIG(*) FROM [dbo].[AuditLog]", sourceConnStr);
                    // Recounted after each batch rather than decremented, so rows inserted in the
                    // meantime are included. The saved value is what the failure e-mail reports as
                    // remaining.
                    state.AuditLogRowsRemaining = remaining;
                    _dataProvider.UpdateAuditLogMigrationState(state);

                    _taskManager.Write(
                        $"  Batch complete. LastCopiedId={lastId:N0}, ~{remaining:N0} rows remaining.");

                    // ---- Pause between batches to yield IO bandwidth ----
                    if (_batchPauseMs > 0)
                        await Task.Delay(_batchPauseMs);
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading, copying, deleting or saving ends the loop here. The
                // last saved checkpoint still holds, because it is updated only after a batch has
                // been verified and deleted.
                await FailAsync(state, "Batch processing failed: " + ex.Message, ex);
            }
        }

        // =====================================================================
        // Cutover
        // =====================================================================

        private async Task PerformCutoverAsync(AuditLogMigrationState state)
        {
            // Runs in three cases: right after the last batch, from a saved Cutover phase, and
            // from the Error branch when the synonym already exists. Everything before the rename
            // is guarded by the synonym check, so a rerun after a committed rename goes straight
            // to the post-rename steps.
            string auditLogDbName = state.AuditLogDbName;
            _taskManager.Write($"Cutover: swapping AuditLog → synonym → [{auditLogDbName}].[dbo].[AuditLog].");

            try
            {
                string sourceConnStr = _dataProvider.ConnectionString;
                string targetConnStr = BuildTargetConnectionString(auditLogDbName);

                // ---- Final straggler sweep before rename ----
                // Only while the AuditLog synonym has not been installed yet.
                if (!AuditLogSynonymExists(sourceConnStr))
                {
                    // Passing int.MaxValue, which ReadBatchIdsAsync treats as no TOP limit, copies
                    // every row that arrived after the last checkpoint in one pass.
                    List<long> stragglerIds = await ReadBatchIdsAsync(
                        sourceConnStr, state.LastCopiedAuditLogId, int.MaxValue);   // no cap — copy all stragglers

                    if (stragglerIds.Count > 0)
                    {
                        long minId = stragglerIds[0];
                        long maxId = stragglerIds[stragglerIds.Count - 1];

                        _taskManager.Write(
                            $"  Final pass: {stragglerIds.Count:N0} stragglers " +
                            $"(Ids {minId:N0}–{maxId:N0}).");

                        await BulkCopyBatchAsync(sourceConnStr, targetConnStr, minId, maxId);

                        // Uses the same count-and-sum check as the batch loop. On failure the
                        // source rows stay and the phase becomes Error. With no synonym yet, the
                        // next run goes back through Initialising and the batch loop, which cleans
                        // and recopies this range.
                        if (!VerifyBatch(sourceConnStr, targetConnStr, minId, maxId))
                        {
                            await FailAsync(state,
                                $"Final-pass verification failed for Id range {minId:N0}–{maxId:N0}.",
                                null);
                            return;
                        }

                        ExecuteSqlNonQuery(sourceConnStr,
                            "DELETE FROM [dbo].[AuditLog] WHERE Id >= @MinId AND Id <= @MaxId",
                            ("@MinId", minId), ("@MaxId", maxId));

                        // Held only in memory until either the Completed save or FailAsync writes
                        // it; the post-rename sweep uses it as its lower bound.
                        state.LastCopiedAuditLogId = maxId;
                    }

                    // ---- Reseed IDENTITY to match copied data ----
                    _taskManager.Write("  Reseeding IDENTITY in target database...");
                    // Sets the target's IDENTITY to the highest copied Id, so inserts made through
                    // the synonym after the rename continue above it. Example: with a maximum Id
                    // of 1,250,000 the reseed value is 1,250,000, and the next insert receives
                    // 1,250,001.
                    ExecuteSqlOnDb(auditLogDbName,
                        "\nDECLARE @maxId BIGINT = ISNULL((SELECT MAX(Id) FROM [dbo].[AuditLog]), 0)\n" +
                        "DECLARE @sql NVARCHAR(200) = N'DBCC CHECKIDENT (''[dbo].[AuditLog]'', RESEED, ' + CAST(@maxId AS NVARCHAR(20)) + N') WITH NO_INFOMSGS'\n" +
                        "EXEC sp_executesql @sql");

                    // ---- Atomic rename + synonym in a single transaction ----
                    // If CREATE SYNONYM fails, the rename is rolled back as well.
                    _taskManager.Write("  Renaming table and installing synonym (atomic)...");
                    // Both steps share one transaction inside TRY/CATCH. If CREATE SYNONYM fails,
                    // the rename is rolled back and THROW surfaces the error, so the main table is
                    // never left renamed with no synonym in its place. The old table is kept as
                    // AuditLog_PreCutover rather than dropped, which the sweep below relies on.
                    ExecuteSql(
                        $"""
                        BEGIN TRY
                            BEGIN TRANSACTION
                                EXEC sp_rename 'dbo.AuditLog', 'AuditLog_PreCutover', 'OBJECT'
                                CREATE SYNONYM [dbo].[AuditLog]
                                    FOR [{EscapeSqlName(auditLogDbName)}].[dbo].[AuditLog]
                            COMMIT TRANSACTION
                        END TRY
                        BEGIN CATCH
                            IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION
                            THROW
                        END CATCH
                        """);
                }
                else
                {
                    _taskManager.Write("  Synonym already installed — resuming post-synonym steps.");
                }

                // ---- Post-rename safety net: copy rows left in AuditLog_PreCutover ----
                _taskManager.Write("  Post-rename: sweeping AuditLog_PreCutover for stragglers...");
                // Runs on every cutover pass, with or without the pre-rename block. Rows written
                // to the old table after the final sweep but before the rename committed end up in
                // AuditLog_PreCutover, and any with an Id above the checkpoint are copied to the
                // target here.
                await CopyStragglersFromPreCutoverAsync(sourceConnStr, targetConnStr,
                    state.LastCopiedAuditLogId);

                // ---- Restore AuditLogDecrypted as a pure selector ----
                _taskManager.Write("  Restoring AuditLogDecrypted view...");
                // With the synonym in place, the restored single-arm view reads an unqualified
                // AuditLog that now resolves to the target table, so it no longer names the audit
                // database at all.
                ExecuteSqlBatches(BuildRestoreViewSql());

                // ---- Shrink main DB, leaving 10% free space ----
                _taskManager.Write("  Running DBCC SHRINKDATABASE (10% free)...");
                // Database id 0 means the current database, and 10 is the percentage of free space
                // to keep. This runs once per completed cutover, on top of the per-batch
                // TRUNCATEONLY file shrinks.
                ExecuteSql("DBCC SHRINKDATABASE(0, 10)");

                // ---- Mark complete ----
                state.State       = "Completed";
                // Completed is saved before any cleanup, so a failure in any cleanup step below
                // cannot send the next run back into cutover.
                state.CompletedUtc = DateTime.UtcNow;
                state.AuditLogRowsRemaining = 0;
                _dataProvider.UpdateAuditLogMigrationState(state);

                _taskManager.Write(
                    $"✓ Audit Log migration COMPLETED at {state.CompletedUtc:yyyy-MM-dd HH:mm:ss} UTC. " +
                    $"AuditLog is now a synonym → [{auditLogDbName}].[dbo].[AuditLog].");
            }
            catch (Exception ex)
            {
                // FailAsync records Error. Because the rename transaction is atomic, the next run
                // either finds the synonym and resumes the post-rename steps, or finds none and
                // starts over from Initialising.
                await FailAsync(state, "Cutover failed: " + ex.Message, ex);
                return; // Do not attempt cleanup when cutover itself failed
            }

            // ---- Post-completion cleanup (non-fatal if it fails) ----
            await SendCompletionEmailAsync(state);
            // The completion e-mail goes out before cleanup, so it is sent even if the cleanup
            // fails. Each cleanup step has its own try block, so one failure only logs a warning
            // and the remaining steps still run.
            try
            {
                _taskManager.Write("  Dropping AuditLog_PreCutover...");
                ExecuteSql("DROP TABLE IF EXISTS [dbo].[AuditLog_PreCutover]");
                _taskManager.Write("  AuditLog_PreCutover dropped.");
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    "Could not drop AuditLog_PreCutover — drop manually when convenient: " + ex.Message);
            }

            try
            {
                _taskManager.Write("  Marking task as completed in ScheduleTaskParameters...");
                // Sets the stored default of the _COMPLETED parameter for this task id to N'true';
                // nothing in this class reads it back.
                ExecuteSql(
                    """
                    UPDATE [dbo].[ScheduleTaskParameters]
                       SET [DefaultValue] = N'true'
                     WHERE [TaskID]      = N'SCHEDULE_TASK_MIGRATE_AUDIT_LOG_SEPARATE_DB'
                       AND [ParameterID] = N'_COMPLETED'
                    """);
                _taskManager.Write("  Task marked as completed.");
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    "Could not set _COMPLETED flag — set manually if needed: " + ex.Message);
            }

            try
            {
                _taskManager.Write("  Dropping AuditLogMigrationState table...");
                // Dropped last, after the e-mail and the other cleanup steps, which all run on the
                // in-memory state saved as Completed above.
                ExecuteSql("DROP TABLE IF EXISTS [dbo].[AuditLogMigrationState]");
                _taskManager.Write("  AuditLogMigrationState table dropped.");
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    "Could not drop AuditLogMigrationState — drop manually if needed: " + ex.Message);
            }
        }

        // =====================================================================
        // DB helpers
        // =====================================================================

        private void ExecuteSql(string sql)
        {
            // Sends the whole text as one batch to the main database with a ten-minute timeout, so
            // it must not contain GO; only ExecuteSqlBatches splits on it.
            using var conn = new SqlConnection(_dataProvider.ConnectionString);
            conn.Open();
            using var cmd = new SqlCommand(sql, conn) { CommandTimeout = 600 };
            cmd.ExecuteNonQuery();
        }

        private void ExecuteSqlBatches(string sql)
        {
            // SplitBatches cuts the script at lines holding only GO (any case, surrounding spaces
            // allowed), because GO is a client-side separator the server does not accept. Blank
            // pieces, such as the text after a trailing GO, are skipped, and each piece runs on
            // its own connection.
            foreach (string batch in SplitBatches(sql))
            {
                if (string.IsNullOrWhiteSpace(batch)) continue;

                using var conn = new SqlConnection(_dataProvider.ConnectionString);
                conn.Open();
                using var cmd = new SqlCommand(batch, conn) { CommandTimeout = 600 };
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Execute SQL against a specific database on the same server via its own connection string.
        /// </summary>
        private void ExecuteSqlOnDb(string dbName, string sql)
        {
            // Splits batches the same way as ExecuteSqlBatches, but each batch runs with the
            // catalog switched to dbName, so unqualified names in the script resolve in that
            // database.
            string connStr = BuildTargetConnectionString(dbName);
            foreach (string batch in SplitBatches(sql))
            {
                if (string.IsNullOrWhiteSpace(batch)) continue;

                using var conn = new SqlConnection(connStr);
                conn.Open();
                using var cmd = new SqlCommand(batch, conn) { CommandTimeout = 600 };
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Parameter values go through AddWithValue, so their SQL types are inferred from the .NET
        /// values; the long Id bounds are sent as bigint.
        /// </summary>
        private static void ExecuteSqlNonQuery(string connStr, string sql, params (string, object)[] parameters)
        {
            using var conn = new SqlConnection(connStr);
            conn.Open();
            using var cmd = new SqlCommand(sql, conn) { CommandTimeout = 600 };
            foreach (var (name, val) in parameters)
                cmd.Parameters.AddWithValue(name, val);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Converts the first column of the first row to T. A null or DBNull result returns
        /// default(T), which reads as 0 for the counts used here. Callers pair int with COUNT(*)
        /// and long with COUNT_BIG(*), matching what the server returns.
        /// </summary>
        private static T ExecuteScalar<T>(string sql, string connStr)
        {
            using var conn = new SqlConnection(connStr);
            conn.Open();
            using var cmd = new SqlCommand(sql, conn) { CommandTimeout = 120 };
            object? result = cmd.ExecuteScalar();
            if (result == null || result == DBNull.Value)
                return default(T);
            return (T)Convert.ChangeType(result, typeof(T));
        }

        /// <summary>
        /// Only checks whether the connected database has any synonym named AuditLog, not what it
        /// points to. Its presence is what the Error branch and PerformCutoverAsync treat as proof
        /// that the rename has committed.
        /// </summary>
        private static bool AuditLogSynonymExists(string connStr)
        {
            return ExecuteScalar<int>(
                "SELECT COUNT(*) FROM sys.synonyms WHERE name = 'AuditLog'", connStr) > 0;
        }

        // =====================================================================
        // Bulk-copy helpers
        // =====================================================================

        private static async Task<List<long>> ReadBatchIdsAsync(
            string connStr, long lastId, int batchSize)
        {
            // Capacity is capped at 5,000 because the cutover passes int.MaxValue as a no-limit
            // marker, which would otherwise request a huge initial list.
            var ids = new List<long>(Math.Min(batchSize, 5_000));

            await using var conn = new SqlConnection(connStr);
            await conn.OpenAsync();

            // Use int.MaxValue as a sentinel for "no TOP cap" — used by the cutover
            // final-pass to copy ALL remaining rows in one SELECT.
            string sql = batchSize == int.MaxValue
                ? "SELECT Id FROM [dbo].[AuditLog] WHERE Id > @LastId ORDER BY Id"
                : "SELECT TOP (@BatchSize) Id FROM [dbo].[AuditLog] WHERE Id > @LastId ORDER BY Id";

            await using var cmd = new SqlCommand(sql, conn)
            {
                CommandTimeout = 120
            };
            cmd.Parameters.AddWithValue("@LastId", lastId);
            // @BatchSize is added only for the TOP query; the uncapped query has no such
            // placeholder.
            if (batchSize != int.MaxValue)
                cmd.Parameters.AddWithValue("@BatchSize", batchSize);

            await using var reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync())
                ids.Add(reader.GetInt64(0));

            return ids;
        }

        /// <summary>
        /// Streams the inclusive Id range from a source reader straight into SqlBulkCopy, without
        /// gathering the rows in memory first. Both connections stay open until WriteToServerAsync
        /// finishes. It neither verifies nor deletes anything. Rows already in the target with the
        /// same Id make the copy fail on the primary key; the batch loop empties the range before
        /// calling this.
        /// </summary>
        private static async Task BulkCopyBatchAsync(
            string sourceConnStr, string targetConnStr, long minId, long maxId)
        {
            // Open source connection
            await using var sourceConn = new SqlConnection(sourceConnStr);
            await sourceConn.OpenAsync();

            await using var selectCmd = new SqlCommand(
                """
                SELECT Id, UserId, Username, ItemId, SeverityId,
                         StartDate, FinishDate, SourceName, TaskName,
                         ItemName, PackageId, ExecutionLog
                  FROM [dbo].[AuditLog]
                  WHERE Id >= @MinId AND Id <= @MaxId
                  ORDER BY Id
                """, sourceConn)
            {
                CommandTimeout = 600
            };
            selectCmd.Parameters.AddWithValue("@MinId", minId);
            selectCmd.Parameters.AddWithValue("@MaxId", maxId);

            // SequentialAccess streams each row's columns in order instead of buffering the whole
            // row, which suits large ExecutionLog values together with EnableStreaming below.
            await using var reader = await selectCmd.ExecuteReaderAsync(CommandBehavior.SequentialAccess);

            // Open destination connection for bulk copy
            await using var destConn = new SqlConnection(targetConnStr);
            await destConn.OpenAsync();

            // KeepIdentity preserves the original Ids.
            // KeepNulls keeps NULL values instead of applying column defaults.
            using var bulkCopy = new SqlBulkCopy(destConn,
                SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.KeepNulls, null)
            {
                DestinationTableName = "[dbo].[AuditLog]",
                BulkCopyTimeout      = 600,
                EnableStreaming      = true
            };

            // Explicit column mappings by name, independent of column order on either side.
            foreach (string col in AuditLogColumns)
            {
                bulkCopy.ColumnMappings.Add(col, col);
            }

            await bulkCopy.WriteToServerAsync(reader);
        }

        /// <summary>
        /// Post-rename safety-net sweep.
        ///
        /// If AuditLog_PreCutover still exists and holds rows with Id &gt; lastCopiedId,
        /// those rows are bulk-copied into the target (preserving their Ids).
        /// </summary>
        private static async Task CopyStragglersFromPreCutoverAsync(
            string sourceConnStr, string targetConnStr, long lastCopiedId)
        {
            // Uses the main-database connection string because AuditLog_PreCutover lives there;
            // the copy itself is written through targetConnStr, as in BulkCopyBatchAsync.
            await using var conn = new SqlConnection(sourceConnStr);
            await conn.OpenAsync();

            // Quick terminal check — no point building SqlBulkCopy if nothing remains
            await using var existsCmd = new SqlCommand(
                "SELECT COUNT(*) FROM sys.objects WHERE type = 'U' AND name = 'AuditLog_PreCutover'", conn);
            // Two cheap checks end the sweep early: the renamed table no longer exists, because it
            // is dropped after completion, or none of its rows are above lastCopiedId. Example: a
            // checkpoint of 2,000,000 and old-table Ids up to 2,000,017 leave 17 rows to copy.
            if ((int)(await existsCmd.ExecuteScalarAsync())! == 0)
                return;   // AuditLog_PreCutover already gone (or dropped)

            await using var countCmd = new SqlCommand(
                "SELECT COUNT_BIG(*) FROM [dbo].[AuditLog_PreCutover] WHERE Id > @LastId", conn);
            countCmd.Parameters.AddWithValue("@LastId", lastCopiedId);
            if ((long)(await countCmd.ExecuteScalarAsync())! == 0)
                return;   // No stragglers — nothing more to do

            // The same connection serves the existence and count queries and then this reader. The
            // earlier commands have finished, so only one result set is open on it at a time.
            await using var selectCmd = new SqlCommand(
                """
                SELECT Id, UserId, Username, ItemId, SeverityId,
                         StartDate, FinishDate, SourceName, TaskName,
                         ItemName, PackageId, ExecutionLog
                  FROM [dbo].[AuditLog_PreCutover]
                  WHERE Id > @LastId
                  ORDER BY Id
                """, conn)
            {
                CommandTimeout = 600
            };
            selectCmd.Parameters.AddWithValue("@LastId", lastCopiedId);

            await using var reader = await selectCmd.ExecuteReaderAsync(CommandBehavior.SequentialAccess);

            await using var destConn = new SqlConnection(targetConnStr);
            await destConn.OpenAsync();

            using var bulkCopy = new SqlBulkCopy(destConn,
                SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.KeepNulls, null)
            {
                DestinationTableName = "[dbo].[AuditLog]",
                BulkCopyTimeout      = 600,
                EnableStreaming      = true
            };
            foreach (string col in AuditLogColumns)
                bulkCopy.ColumnMappings.Add(col, col);

            // Rows keep their original Ids but are not verified here, nor removed from the old
            // table; the old table is dropped in the post-completion cleanup.
            await bulkCopy.WriteToServerAsync(reader);
        }

        /// <summary>
        /// Compares the row count and the sum of Ids over the inclusive range on both sides, and
        /// passes only when both match. Example: source Ids 101 to 105 give count 5 and sum 515; a
        /// target holding 101 to 104 gives count 4 and sum 410, so the batch fails. Only Ids are
        /// compared, not column contents.
        /// </summary>
        private static bool VerifyBatch(
            string sourceConnStr, string targetConnStr, long minId, long maxId)
        {
            // ISNULL turns the NULL sum of an empty range into 0, and the CAST keeps the sum in
            // bigint. The same text runs against both databases because the table name is the same
            // in each.
            const string countSql = """
                SELECT COUNT_BIG(*) AS Cnt, ISNULL(SUM(CAST(Id AS BIGINT)), 0) AS IdSum
                FROM [dbo].[AuditLog]
                WHERE Id >= @MinId AND Id <= @MaxId
                """;

            (long srcCnt, long srcSum) = GetBatchStats(sourceConnStr, countSql, minId, maxId);
            (long dstCnt, long dstSum) = GetBatchStats(targetConnStr, countSql, minId, maxId);

            return srcCnt == dstCnt && srcSum == dstSum;
        }

        /// <summary>
        /// Delete rows in the target database for the given Id range.
        /// Called before each batch attempt so that a verification failure can
        /// be safely retried without duplicating rows.
        /// </summary>
        private static void CleanTargetBatch(string targetConnStr, long minId, long maxId)
        {
            // Deleting an empty or already-cleaned range affects no rows, so calling this twice
            // for one range, as the failure path does, is harmless.
            ExecuteSqlNonQuery(targetConnStr,
                "DELETE FROM [dbo].[AuditLog] WHERE Id >= @MinId AND Id <= @MaxId",
                ("@MinId", minId), ("@MaxId", maxId));
        }

        private static (long count, long sum) GetBatchStats(
            string connStr, string countSql, long minId, long maxId)
        {
            using var conn = new SqlConnection(connStr);
            conn.Open();
            using var cmd = new SqlCommand(countSql, conn) { CommandTimeout = 120 };
            cmd.Parameters.AddWithValue("@MinId", minId);
            cmd.Parameters.AddWithValue("@MaxId", maxId);
            using var reader = cmd.ExecuteReader();
            // An aggregate query without GROUP BY returns one row, so the (0, 0) fallback only
            // guards the read. Both columns are read as Int64 because COUNT_BIG and the cast sum
            // are bigint.
            if (!reader.Read()) return (0, 0);
            return (reader.GetInt64(0), reader.GetInt64(1));
        }

        // =====================================================================
        // File shrinking
        // =====================================================================

        /// <summary>
        /// Shrink the TalleRex database data and log files after each batch.
        /// Failures are logged as warnings and do not abort the migration.
        /// </summary>
        private void TryShrinkFiles(string connStr)
        {
            // The data and log shrinks sit in separate try blocks with their own connections, so a
            // failure in the first still lets the log be shrunk.
            try
            {
                using var conn = new SqlConnection(connStr);
                conn.Open();

                // Data file — reclaim space freed by batch DELETEs
                using var dataCmd = new SqlCommand(
                    """
                    DECLARE @dataFile SYSNAME = (
                        SELECT TOP 1 name
                        FROM   sys.database_files
                        WHERE  type_desc = 'ROWS'
                        ORDER BY size DESC)
                    IF @dataFile IS NOT NULL
                        DBCC SHRINKFILE(@dataFile, TRUNCATEONLY) WITH NO_INFOMSGS
                    """, conn) { CommandTimeout = 120 };
                // TRUNCATEONLY releases only unused space at the end of the file without moving
                // pages, which keeps the per-batch cost low. The largest data file is the one
                // chosen; if no ROWS file is found, the statement is skipped.
                dataCmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("SHRINKFILE (data) skipped (non-fatal): " + ex.Message);
            }

            try
            {
                using var conn = new SqlConnection(connStr);
                conn.Open();

                // Checkpoint before truncating the log file
                using var checkpointCmd = new SqlCommand("CHECKPOINT", conn)
                    { CommandTimeout = 60 };
                // CHECKPOINT writes out dirty pages so that, under the simple recovery model, log
                // space used by the batch DELETE can be reused before the log file is truncated.
                checkpointCmd.ExecuteNonQuery();

                // Log file — reclaim space used by the batch DELETEs
                using var logCmd = new SqlCommand(
                    """
                    DECLARE @logFile SYSNAME = (
                        SELECT TOP 1 name
                        FROM   sys.database_files
                        WHERE  type_desc = 'LOG'
                        ORDER BY size DESC)
                    IF @logFile IS NOT NULL
                        DBCC SHRINKFILE(@logFile, TRUNCATEONLY) WITH NO_INFOMSGS
                    """, conn) { CommandTimeout = 120 };
                logCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("SHRINKFILE (log) skipped (non-fatal): " + ex.Message);
            }
        }

        // =====================================================================
        // Notification helpers
        // =====================================================================

        /// <summary>
        /// Builds the set of e-mail addresses that should receive notifications for this task:
        /// the server administrator e-mail address plus every address configured in the
        /// Update Dashboard notification list.
        /// </summary>
        private HashSet<string> BuildNotificationRecipients()
        {
            // The set compares case-insensitively, so an address that appears in both the admin
            // setting and the dashboard list, differing only in case, is mailed once.
            var recipients = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // Each source is read in its own try block, so a failure reading one still keeps
                // the other's addresses.
                string? adminEmail = _dataProvider.GetServerAdminEmail();
                if (!string.IsNullOrWhiteSpace(adminEmail))
                    recipients.Add(adminEmail.Trim());
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Could not read server admin email: " + ex.Message);
            }

            try
            {
                string? dashboardEmails = _dataProvider.GetUpdateDashboardNotificationEmails();
                if (!string.IsNullOrWhiteSpace(dashboardEmails))
                {
                    // The dashboard value is a comma-separated list; entries are trimmed and empty
                    // ones dropped. Two entries differing only in case collapse into the first one
                    // added. Format checks happen later, in TrySendNotificationEmail.
                    foreach (string raw in dashboardEmails.Split(','))
                    {
                        string addr = raw.Trim();
                        if (!string.IsNullOrEmpty(addr))
                            recipients.Add(addr);
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning("Could not read Update Dashboard notification emails: " + ex.Message);
            }

            return recipients;
        }

        /// <summary>
        /// The body uses only the in-memory state passed in by PerformCutoverAsync, so it does not
        /// depend on the state table dropped afterwards. The method completes synchronously;
        /// awaiting CompletedTask adds no waiting.
        /// </summary>
        private async Task SendCompletionEmailAsync(AuditLogMigrationState state)
        {
            const string subject = "TalleRex: Audit Log Migration Completed Successfully";
            string dbName    = global::System.Net.WebUtility.HtmlEncode(state.AuditLogDbName ?? "unknown");
            string startedAt = state.StartedUtc  is { } s  ? s.ToString("yyyy-MM-dd HH:mm:ss")  + " UTC" : "unknown";
            string doneAt    = state.CompletedUtc is { } c  ? c.ToString("yyyy-MM-dd HH:mm:ss")  + " UTC" : "unknown";
            // Duration is CompletedUtc minus StartedUtc, shown as days and clock time: 2 days, 3
            // hours, 4 minutes and 5 seconds prints as 2d 03:04:05. If either timestamp is
            // missing, it shows unknown.
            string duration  = (state.StartedUtc is { } s2 && state.CompletedUtc is { } c2)
                ? (c2 - s2).ToString(@"d\d\ hh\:mm\:ss")
                : "unknown";

            // The database name is HTML-encoded before it goes in; the other values are formatted
            // numbers and dates. The Rows migrated line shows LastCopiedAuditLogId, which is the
            // highest copied Id, not a row count.
            string body =
                "<p>The <strong>Audit Log database migration</strong> has completed successfully.</p>" +
                "<table style='border-collapse:collapse;font-family:monospace'>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Target database</strong></td><td>{dbName}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Rows migrated (last Id)</strong></td><td>{state.LastCopiedAuditLogId:N0}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Started</strong></td><td>{startedAt}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Completed</strong></td><td>{doneAt}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Duration</strong></td><td>{duration}</td></tr>" +
                "</table>" +
                "<p><code>dbo.AuditLog</code> in TalleRex is now a SQL Server synonym " +
                "— all application code continues to work without any changes.</p>" +
                "<p>The migration state tracking table has been automatically dropped. No further action is required.</p>";

            TrySendNotificationEmail(subject, body);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Every failure path ends here. The message is logged, with exception detail when one is
        /// given, the state is saved as Error with its time and text, and a notification is
        /// attempted. Mail problems are logged by TrySendNotificationEmail and are not thrown.
        /// </summary>
        private async Task FailAsync(AuditLogMigrationState state, string errorMessage, Exception? ex)
        {
            if (ex != null)
                _taskManager.WriteError(ex, errorMessage);
            else
                _taskManager.WriteError(errorMessage);

            state.State             = "Error";
            state.LastErrorUtc      = DateTime.UtcNow;
            // Only the first 2,000 characters are stored: a 2,500-character message keeps
            // characters 0 to 1,999, while the log and the e-mail get the full text.
            state.LastErrorMessage  = errorMessage.Length > 2000
                ? errorMessage.Substring(0, 2_000)
                : errorMessage;
            _dataProvider.UpdateAuditLogMigrationState(state);

            string subject = _isRetryAttempt
                ? "TalleRex: Audit Log Migration Retry Failed — Action Required"
                : "TalleRex: Audit Log Migration Error — Action Required";

            // Error text can contain characters from SQL messages, so it is HTML-encoded before it
            // goes into the HTML body.
            string escapedError = global::System.Net.WebUtility.HtmlEncode(errorMessage);
            string dbName       = string.IsNullOrEmpty(state.AuditLogDbName)
                ? "<em>not yet determined</em>"
                : global::System.Net.WebUtility.HtmlEncode(state.AuditLogDbName);
            string startedAt    = state.StartedUtc  is { } s ? s.ToString("yyyy-MM-dd HH:mm:ss") + " UTC" : "not yet started";
            string errorAt      = state.LastErrorUtc is { } e ? e.ToString("yyyy-MM-dd HH:mm:ss") + " UTC" : "unknown";
            string retryNote    = _isRetryAttempt
                ? "<p><strong>Note:</strong> This run was an automatic retry of a previously failed migration attempt. The retry has also failed.</p>"
                : string.Empty;

            string body =
                "<p>The <strong>Audit Log database migration</strong> has encountered an error and has been paused to protect your data.</p>" +
                retryNote +
                $"<p><strong>Error:</strong> {escapedError}</p>" +
                "<table style='border-collapse:collapse;font-family:monospace'>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Target database</strong></td><td>{dbName}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Last copied Id (rows safe)</strong></td><td>{state.LastCopiedAuditLogId:N0}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Rows remaining at failure</strong></td><td>{(state.AuditLogRowsRemaining.HasValue ? state.AuditLogRowsRemaining.Value.ToString("N0") : "unknown")}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Migration started</strong></td><td>{startedAt}</td></tr>" +
                $"<tr><td style='padding:2px 12px 2px 0'><strong>Error recorded at</strong></td><td>{errorAt}</td></tr>" +
                "</table>" +
                $"<p>Source rows up to Id <strong>{state.LastCopiedAuditLogId:N0}</strong> have been " +
                "moved to the target database and deleted from TalleRex. Rows after that Id have <strong>NOT</strong> been deleted and are safe.</p>" +
                "<p>The task will automatically retry from the last safe position on its next scheduled run. " +
                "Review the scheduled task execution log for full details.</p>";

            TrySendNotificationEmail(subject, body);
            await Task.CompletedTask;
        }

        // =====================================================================
        // Parameter helpers
        // =====================================================================

        private void ReadParameters()
        {
            // One try block covers every read. An exception from any GetParamValue call keeps the
            // values already applied and the defaults for the rest, and the warning lists the
            // values in effect.
            try
            {
                object? batchSizeObj = _taskManager.TopTask.GetParamValue("BATCH_SIZE");

                // A value is applied only if its text parses as int and is in range: BATCH_SIZE
                // above zero, BATCH_PAUSE_MS zero or more. Example: 0 or abc for BATCH_SIZE keeps
                // the current 5,000.
                if (batchSizeObj != null && int.TryParse(batchSizeObj.ToString(), out int batchSize) && batchSize > 0)
                    _batchSize = batchSize;

                object? batchPauseObj = _taskManager.TopTask.GetParamValue("BATCH_PAUSE_MS");
                if (batchPauseObj != null && int.TryParse(batchPauseObj.ToString(), out int pause) && pause >= 0)
                    _batchPauseMs = pause;

                // DB_SUFFIX is used only when the parameter is a string; a non-string value, null
                // or whitespace keeps _AuditLog.
                string? suffixObj = _taskManager.TopTask.GetParamValue("DB_SUFFIX") as string;
                if (!string.IsNullOrWhiteSpace(suffixObj))
                    _dbSuffix = suffixObj;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    $"Could not read all task parameters — using defaults " +
                    $"(batchSize={_batchSize}, batchPauseMs={_batchPauseMs}, dbSuffix='{_dbSuffix}'). " +
                    $"Detail: {ex.Message}");
            }
        }

        private string DetermineTargetDbName()
        {
            // Derive from the main DB name — no manual configuration needed.
            string mainDb = new SqlConnectionStringBuilder(_dataProvider.ConnectionString).InitialCatalog;
            // Example: a main catalog named Main with the default suffix gives Main_AuditLog.
            // Called only while the state has no stored name.
            return mainDb + _dbSuffix;
        }

        /// <summary>
        /// Build a connection string targeting a different database on the same server.
        /// </summary>
        private string BuildTargetConnectionString(string auditLogDbName)
        {
            // Keeps the server, credentials and every other option from the main connection string
            // and replaces only the catalog, so the target is on the same server under the same
            // login.
            var builder = new SqlConnectionStringBuilder(_dataProvider.ConnectionString);
            builder.InitialCatalog = auditLogDbName;
            return builder.ConnectionString;
        }

        // =====================================================================
        // Notification helpers
        // =====================================================================

        /// <summary>
        /// Checks whether e-mail sending is configured by reading the SMTP system settings.
        /// Returns true and a short description when sending is possible.
        /// </summary>
        private bool IsEmailSendingConfigured(out string? description)
        {
            // Returns true only when a known sending method is set up. Any exception while reading
            // the settings is logged and reported as not configured.
            try
            {
                SystemSettings settings = _systemController.Value
                    .GetSystemSettingsInternal("SmtpSettings", false);

                // An explicit email-type setting wins. When it is absent, the older OAuth on/off
                // flag chooses between OAuth and plain SMTP. Flag text that bool.Parse rejects
                // throws and lands in the catch below.
                bool oauthLegacy = bool.Parse(settings[SystemSettings.SmtpOAuthEnabled] ?? bool.FalseString);
                var emailType = settings.GetValueOrDefault(
                    SystemSettings.SmtpEmailSettingsType,
                    oauthLegacy ? SystemSettingsEmailType.OAuth : SystemSettingsEmailType.Smtp);

                switch (emailType)
                {
                    case SystemSettingsEmailType.Smtp:
                        // Plain SMTP counts as configured only with a non-blank server name; a
                        // blank one breaks out to the false return.
                        string server = settings["SmtpServer"];
                        if (!string.IsNullOrWhiteSpace(server))
                        {
                            description = "SMTP server: " + server;
                            return true;
                        }
                        break;

                    // The remaining listed types return true without checking their own settings;
                    // any other type value reaches the false return.
                    case SystemSettingsEmailType.OAuth:
                        description = "Microsoft OAuth (Office 365)";
                        return true;

                    case SystemSettingsEmailType.SendGrid:
                        description = "SendGrid";
                        return true;

                    case SystemSettingsEmailType.EntraAppRegistration:
                        description = "Microsoft Entra App Registration";
                        return true;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    "Could not read SMTP settings to check e-mail configuration: " + ex.Message);
            }

            description = null;
            return false;
        }

        /// <summary>
        /// Sends a notification e-mail when e-mail sending is properly configured
        /// and at least one valid recipient address exists. Skips (with a log entry
        /// in the scheduled-task log) when either precondition is not met so the
        /// task never fails over a missing or misconfigured e-mail.
        /// </summary>
        private void TrySendNotificationEmail(string subject, string body)
        {
            // ----------------------------------------------------------------
            // 1. Verify that e-mail sending is configured
            // ----------------------------------------------------------------
            if (!IsEmailSendingConfigured(out string? emailMethod))
            {
                _taskManager.Write(
                    "E-mail notifications are not configured — no notification will be sent. " +
                    "To enable notifications, configure SMTP settings in the Update Dashboard.");
                return;
            }

            // ----------------------------------------------------------------
            // 2. Build the set of valid recipients
            // ----------------------------------------------------------------
            HashSet<string> rawRecipients = BuildNotificationRecipients();

            // Addresses that MailAddress rejects are dropped here, so one malformed entry does not
            // stop mail to the others.
            var validRecipients = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string addr in rawRecipients)
            {
                if (IsValidEmailAddress(addr))
                    validRecipients.Add(addr);
            }

            if (validRecipients.Count == 0)
            {
                _taskManager.Write(
                    $"E-mail is configured ({emailMethod}) but no valid recipient address has been set up. " +
                    "Set the administrator e-mail address or an Update Dashboard notification address to receive notifications.");
                return;
            }

            // ----------------------------------------------------------------
            // 3. Send — log rather than throw so the task result is unaffected
            // ----------------------------------------------------------------
            try
            {
                // The sender is the first valid recipient in set enumeration order, which HashSet
                // does not define. Each recipient then gets a separate message. A non-zero return
                // from SendMessage marks the whole send as failed, but the loop still tries the
                // remaining recipients.
                string from       = validRecipients.First();
                bool   hadFailure = false;

                foreach (string to in validRecipients)
                {
                    int result = _mailHelper.Value.SendMessage(from, to, subject, body, string.Empty, true, null, null);
                    if (result != 0)
                        hadFailure = true;
                }

                if (hadFailure)
                {
                    _taskManager.WriteError(
                        $"Notification e-mail could not be delivered ({emailMethod}). " +
                        "Verify the SMTP settings in the Update Dashboard and ensure the mail server is reachable from this server.");
                }
                else
                {
                    _taskManager.Write(
                        "  Notification e-mail sent to: " + string.Join(", ", validRecipients));
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(
                    $"Unexpected error sending notification e-mail ({emailMethod}): " + ex.Message);
            }
        }

        /// <summary>
        /// An address is valid if the MailAddress constructor accepts it. Blank input is rejected
        /// first, and any exception from the constructor counts as invalid.
        /// </summary>
        private static bool IsValidEmailAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return false;
            try { _ = new MailAddress(address); return true; }
            catch { return false; }
        }

        // =====================================================================
        // SQL string helpers
        // =====================================================================

        private static string EscapeSqlName(string name) =>
            name.Replace("]", "]]");

        /// <summary>
        /// Both helpers double the one character that would end the enclosing construct: ] inside a
        /// bracketed identifier, ' inside a string literal. Example: the name a]b becomes [a]]b],
        /// and it's becomes 'it''s'. EscapeSqlName is also used for the UNION view and the synonym
        /// target.
        /// </summary>
        private static string EscapeSqlString(string value) =>
            value.Replace("'", "''");

        /// <summary>
        /// SQL DDL for AuditLog table in the target database.
        /// Id is an IDENTITY column; original Id values are preserved during the copy.
        /// </summary>
        private static string BuildCreateAuditLogTableSql() =>
            """
            IF NOT EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'AuditLog')
            BEGIN
                CREATE TABLE [dbo].[AuditLog]
                (
                    [Id]           BIGINT            IDENTITY(1,1) NOT NULL,
                    [UserId]       INT               NOT NULL,
                    [Username]     NVARCHAR(50)      COLLATE Latin1_General_CI_AS NULL,
                    [ItemId]       INT               NOT NULL,
                    [SeverityId]   INT               NOT NULL,
                    [StartDate]    DATETIMEOFFSET(7) NOT NULL,
                    [FinishDate]   DATETIMEOFFSET(7) NOT NULL,
                    [SourceName]   VARCHAR(50)       COLLATE Latin1_General_CI_AS NULL,
                    [TaskName]     VARCHAR(50)       COLLATE Latin1_General_CI_AS NULL,
                    [ItemName]     NVARCHAR(100)     COLLATE Latin1_General_CI_AS NULL,
                    [PackageId]    INT               NOT NULL,
                    [ExecutionLog] VARBINARY(MAX)    NULL,
                    CONSTRAINT [PK_AuditLog] PRIMARY KEY CLUSTERED ([Id] ASC)
                )

                -- Mirrors the indexes in Migration4581
                CREATE NONCLUSTERED INDEX [IX_AuditLog_StartFinishDate_Covering]
                    ON [dbo].[AuditLog] ([StartDate] ASC, [FinishDate] ASC)
                    INCLUDE ([ItemId],[SourceName],[SeverityId],[UserId],[PackageId],[TaskName],[ItemName],[Username],[Id])

                CREATE NONCLUSTERED INDEX [IX_AuditLog_ItemId_SourceName_StartFinishDate]
                    ON [dbo].[AuditLog] ([ItemId] ASC, [SourceName] ASC, [StartDate] ASC, [FinishDate] ASC)
                    INCLUDE ([SeverityId],[UserId],[PackageId],[TaskName],[ItemName],[Username],[Id])

                CREATE NONCLUSTERED INDEX [IX_AuditLog_UserId_StartFinishDate]
                    ON [dbo].[AuditLog] ([UserId] ASC, [StartDate] ASC, [FinishDate] ASC)
                    INCLUDE ([ItemId],[SourceName],[SeverityId],[PackageId],[TaskName],[ItemName],[Username],[Id])

                CREATE NONCLUSTERED INDEX [IX_AuditLog_PackageId_StartFinishDate]
                    ON [dbo].[AuditLog] ([PackageId] ASC, [StartDate] ASC, [FinishDate] ASC)
                    INCLUDE ([ItemId],[SourceName],[SeverityId],[UserId],[TaskName],[ItemName],[Username],[Id])
            END
            """;

        /// <summary>
        /// SQL DDL for AuditLogDecrypted UNION view.
        /// Targets explicit column lists because the two tables may be in
        /// different SQL Server databases (TalleRex vs TalleRex_AuditLog).
        /// </summary>
        /// <param name="auditLogDbName">The exact SQL Server database name (e.g. TalleRex_AuditLog).</param>
        private string BuildUnionViewSql(string auditLogDbName)
        {
            // The transitional view has two UNION ALL arms with the same joins and computed
            // columns: the first over the main table, the second over the target by three-part
            // name. Both arms join lookup tables in the main database, so only the AuditLog source
            // differs between them. BuildRestoreViewSql produces the same columns from a single
            // arm.
            string escapedDb = EscapeSqlName(auditLogDbName);

            return $"""
                IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'AuditLogDecrypted')
                    DROP VIEW [dbo].[AuditLogDecrypted]
                GO
                CREATE VIEW [dbo].[AuditLogDecrypted] AS
                -- Arm 1: rows still in TalleRex (not yet migrated)
                SELECT
                    L.Id, L.UserId, L.SeverityId, L.StartDate, L.FinishDate, L.ItemId,
                    L.SourceName, L.TaskName, L.ItemName, L.Username,
                    CASE ISNULL(SI.ItemName, '')
                        WHEN '' THEN
                            CASE ISNULL(U.FullName, '')
                                WHEN '' THEN ISNULL(U.UserName, '')
                                ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName
                            END
                        ELSE
                            CASE ISNULL(U.FullName, '')
                                WHEN '' THEN ISNULL(U.UserName, '') + ' / / ' + SI.ItemName
                                ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName + ' / ' + SI.ItemName
                            END
                    END AS UsernameCustomerOrganization,
                    CASE WHEN L.ExecutionLog IS NOT NULL
                         THEN CONVERT(NVARCHAR(MAX), dbo.CYNEDEXDecryptBigData(L.ExecutionLog))
                         ELSE NULL
                    END AS ExecutionLog,
                    L.PackageId,
                    P.UserID  AS LogPackageUserId,
                    SIP.UserID AS ServiceItemPackageUserId
                FROM [dbo].[AuditLog] AS L
                LEFT OUTER JOIN UsersDecrypted AS U
                    ON L.UserId = U.UserID
                LEFT OUTER JOIN ServiceItems AS SI
                    ON L.ItemId = SI.ItemID
                    AND SI.ItemTypeID = (SELECT TOP 1 ItemTypeID FROM ServiceItemTypes WHERE DisplayName = 'Organization')
                LEFT OUTER JOIN Packages P
                    ON P.PackageID = L.PackageId
                LEFT OUTER JOIN Packages SIP
                    ON SIP.PackageID = SI.PackageID

                UNION ALL

                -- Arm 2: rows already migrated to the target database
                SELECT
                    L.Id, L.UserId, L.SeverityId, L.StartDate, L.FinishDate, L.ItemId,
                    L.SourceName, L.TaskName, L.ItemName, L.Username,
                    CASE ISNULL(SI.ItemName, '')
                        WHEN '' THEN
                            CASE ISNULL(U.FullName, '')
                                WHEN '' THEN ISNULL(U.UserName, '')
                                ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName
                            END
                        ELSE
                            CASE ISNULL(U.FullName, '')
                                WHEN '' THEN ISNULL(U.UserName, '') + ' / / ' + SI.ItemName
                                ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName + ' / ' + SI.ItemName
                            END
                    END AS UsernameCustomerOrganization,
                    CASE WHEN L.ExecutionLog IS NOT NULL
                         THEN CONVERT(NVARCHAR(MAX), dbo.CYNEDEXDecryptBigData(L.ExecutionLog))
                         ELSE NULL
                    END AS ExecutionLog,
                    L.PackageId,
                    P.UserID  AS LogPackageUserId,
                    SIP.UserID AS ServiceItemPackageUserId
                FROM [{escapedDb}].[dbo].[AuditLog] AS L
                LEFT OUTER JOIN UsersDecrypted AS U
                    ON L.UserId = U.UserID
                LEFT OUTER JOIN ServiceItems AS SI
                    ON L.ItemId = SI.ItemID
                    AND SI.ItemTypeID = (SELECT TOP 1 ItemTypeID FROM ServiceItemTypes WHERE DisplayName = 'Organization')
                LEFT OUTER JOIN Packages P
                    ON P.PackageID = L.PackageId
                LEFT OUTER JOIN Packages SIP
                    ON SIP.PackageID = SI.PackageID
                """;
        }

        /// <summary>SQL DDL to restore AuditLogDecrypted to its standard pure-selector form.</summary>
        private static string BuildRestoreViewSql() => $"""
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'AuditLogDecrypted')
                DROP VIEW [dbo].[AuditLogDecrypted]
            GO
            CREATE VIEW [dbo].[AuditLogDecrypted] AS
            SELECT
                L.Id,
                L.UserId,
                L.SeverityId,
                L.StartDate,
                L.FinishDate,
                L.ItemId,
                L.SourceName,
                L.TaskName,
                L.ItemName,
                L.Username,
                CASE ISNULL(SI.ItemName, '')
                    WHEN '' THEN
                        CASE ISNULL(U.FullName, '')
                            WHEN '' THEN ISNULL(U.UserName, '')
                            ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName
                        END
                    ELSE
                        CASE ISNULL(U.FullName, '')
                            WHEN '' THEN ISNULL(U.UserName, '') + ' / / ' + SI.ItemName
                            ELSE ISNULL(U.UserName, '') + ' / ' + U.FullName + ' / ' + SI.ItemName
                        END
                END AS UsernameCustomerOrganization,
                CASE WHEN L.ExecutionLog IS NOT NULL
                     THEN CONVERT(NVARCHAR(MAX), dbo.CYNEDEXDecryptBigData(L.ExecutionLog))
                     ELSE NULL
                END AS ExecutionLog,
                L.PackageId,
                P.UserID  AS LogPackageUserId,
                SIP.UserID AS ServiceItemPackageUserId
            FROM AuditLog AS L
            LEFT OUTER JOIN UsersDecrypted AS U
                ON L.UserId = U.UserID
            LEFT OUTER JOIN ServiceItems AS SI
                ON L.ItemId = SI.ItemID
                AND SI.ItemTypeID = (
                    SELECT TOP 1 ItemTypeID
                    FROM ServiceItemTypes
                    WHERE DisplayName = 'Organization')
            LEFT OUTER JOIN Packages P
                ON P.PackageID = L.PackageId
            LEFT OUTER JOIN Packages SIP
                ON SIP.PackageID = SI.PackageID
            """;

        /// <summary>Split a SQL script on GO batch separators.</summary>
        private static IEnumerable<string> SplitBatches(string sql) =>
            Regex.Split(sql, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
    }
}
