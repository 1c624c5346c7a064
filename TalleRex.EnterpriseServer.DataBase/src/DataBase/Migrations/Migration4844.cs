/*
 * Reshapes the Windows agent settings key/value store for cloud update. Up turns each per-setting
 * 'Wsus Server' boolean into a CloudUpdateMode value and a lock-only WsusSettings row. It then
 * renames the ring-settings key and removes the fallback-mode key and the legacy key, together
 * with their values. Down converts CloudUpdateMode back to 'Wsus Server' and undoes the rename.
 * Keys are resolved by name to their numeric Id, and values are matched on SettingId plus KeyId.
 * The insert steps therefore add a row only for settings that lack one for that key.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records this version once
    /// Up completes, so Up runs once per database unless Down removes the record.
    /// </summary>
    [Migration(4844, "#14968: Replace WsusServer bool with CloudUpdateMode enum; rename WindowsUpdateRingSettings->CloudUpdateSettings; drop CloudUpdateFallbackMode")]
    public class Migration4844 : Migration
    {
        public override void Up()
        {
            // OpenCYNEDEXKey has to run before the CYNEDEX encrypt and decrypt calls. The
            // ISNULL(decrypt, raw) fallback lets plaintext values compare too. For example, a
            // stored 'true' gives '1' and 'False' gives '0'.
            Execute.Sql(@"
EXEC dbo.OpenCYNEDEXKey;

DECLARE @wsus int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'Wsus Server');

-- Ensure the CloudUpdateMode key exists (normally auto-created on first settings save; created here so
-- the backfill below can reference its KeyId). WinAgentSettingsKeys is just (Id, Name).
IF NOT EXISTS (SELECT 1 FROM WinAgentSettingsKeys WHERE Name = 'CloudUpdateMode')
    INSERT INTO WinAgentSettingsKeys (Name) VALUES ('CloudUpdateMode');

DECLARE @cloudMode int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'CloudUpdateMode');

-- 1. Backfill CloudUpdateMode from WsusServer, per row (only when the legacy key exists in this DB).
--    Value: NULL stays NULL (inherited); decrypted 'True' -> '1' (Wsus); anything else -> '0' (WindowsUpdate).
--    AllowUserControl: copied verbatim so the lock/inheritance math is unchanged at every level.
IF @wsus IS NOT NULL
BEGIN
    -- 1a. Update existing CloudUpdateMode rows (idempotent; e.g. re-run or code already created a row).
    UPDATE cm
    SET Value = CASE WHEN w.Value IS NULL THEN NULL
                     WHEN UPPER(ISNULL(dbo.CYNEDEXDecryptBigString(w.Value), w.Value)) = 'TRUE'
                         THEN dbo.CYNEDEXEncryptBigString('1')
                     ELSE dbo.CYNEDEXEncryptBigString('0') END,
        AllowUserControl = w.AllowUserControl
    FROM WinAgentSettingsValues cm
    JOIN WinAgentSettingsValues w ON w.SettingId = cm.SettingId AND w.KeyId = @wsus
    WHERE cm.KeyId = @cloudMode;

    -- 1b. Insert CloudUpdateMode rows where none exists yet.
    INSERT INTO WinAgentSettingsValues (SettingId, KeyId, Value, AllowUserControl)
    SELECT w.SettingId, @cloudMode,
        CASE WHEN w.Value IS NULL THEN NULL
             WHEN UPPER(ISNULL(dbo.CYNEDEXDecryptBigString(w.Value), w.Value)) = 'TRUE'
                 THEN dbo.CYNEDEXEncryptBigString('1')
             ELSE dbo.CYNEDEXEncryptBigString('0') END,
        w.AllowUserControl
    FROM WinAgentSettingsValues w
    WHERE w.KeyId = @wsus
      AND NOT EXISTS (SELECT 1 FROM WinAgentSettingsValues x
                      WHERE x.SettingId = w.SettingId AND x.KeyId = @cloudMode);
END

-- 1c. Seed the new WSUS-section lock key WsusSettings from WsusServer. WsusSettings is a lock-only
--     inheritable key (Value stays NULL): it now owns the AllowUserControl that used to live on the
--     WsusServer bool and governs the global-only WsusServerUrl companion. Copy AllowUserControl 1:1 so
--     the WSUS section's lock/inheritance math is unchanged at every level.
IF @wsus IS NOT NULL
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WinAgentSettingsKeys WHERE Name = 'WsusSettings')
        INSERT INTO WinAgentSettingsKeys (Name) VALUES ('WsusSettings');

    DECLARE @wsusSettings int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'WsusSettings');

    -- 1c-i. Update existing WsusSettings rows (idempotent).
    UPDATE ws
    SET AllowUserControl = w.AllowUserControl
    FROM WinAgentSettingsValues ws
    JOIN WinAgentSettingsValues w ON w.SettingId = ws.SettingId AND w.KeyId = @wsus
    WHERE ws.KeyId = @wsusSettings;

    -- 1c-ii. Insert WsusSettings rows where none exists yet (Value NULL - lock-only).
    INSERT INTO WinAgentSettingsValues (SettingId, KeyId, Value, AllowUserControl)
    SELECT w.SettingId, @wsusSettings, NULL, w.AllowUserControl
    FROM WinAgentSettingsValues w
    WHERE w.KeyId = @wsus
      AND NOT EXISTS (SELECT 1 FROM WinAgentSettingsValues x
                      WHERE x.SettingId = w.SettingId AND x.KeyId = @wsusSettings);
END

-- 2. Rename the WUfB ring blob key WindowsUpdateRingSettings -> CloudUpdateSettings. Values are keyed by
--    the numeric KeyId, so only the key name changes - no data migration needed. No-op if never created.
UPDATE WinAgentSettingsKeys SET Name = 'CloudUpdateSettings' WHERE Name = 'WindowsUpdateRingSettings';

-- 3. Drop the now-folded CloudUpdateFallbackMode key (+ its values). No-op if never created.
DELETE v FROM WinAgentSettingsValues v
JOIN WinAgentSettingsKeys k ON k.Id = v.KeyId
WHERE k.Name = 'CloudUpdateFallbackMode';
DELETE FROM WinAgentSettingsKeys WHERE Name = 'CloudUpdateFallbackMode';

-- 4. Drop the legacy WsusServer key (+ its values) AFTER the backfill above.
DELETE v FROM WinAgentSettingsValues v
JOIN WinAgentSettingsKeys k ON k.Id = v.KeyId
WHERE k.Name = 'Wsus Server';
DELETE FROM WinAgentSettingsKeys WHERE Name = 'Wsus Server';

EXEC dbo.CloseCYNEDEXKey;
");
        }

        /// <summary>
        /// Rebuilds 'Wsus Server' only when the CloudUpdateMode key exists. Removing WsusSettings
        /// and renaming CloudUpdateSettings back to WindowsUpdateRingSettings run whether or not it
        /// exists.
        /// </summary>
        public override void Down()
        {
            // Any existing 'Wsus Server' values are deleted before the insert, so the rebuilt rows
            // come only from CloudUpdateMode. The test is an exact match on '1' after decryption,
            // with no UPPER. NULL stays NULL, '1' becomes encrypted 'True', any other value
            // becomes 'False', and AllowUserControl is copied. Example: a stored 'true' that Up
            // turned into '1' comes back as 'True'. CloudUpdateMode values are deleted before its
            // key row so none are left pointing at a removed Id.
            Execute.Sql(@"
EXEC dbo.OpenCYNEDEXKey;

DECLARE @cloudMode int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'CloudUpdateMode');

IF @cloudMode IS NOT NULL
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WinAgentSettingsKeys WHERE Name = 'Wsus Server')
        INSERT INTO WinAgentSettingsKeys (Name) VALUES ('Wsus Server');

    DECLARE @wsus int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'Wsus Server');

    DELETE FROM WinAgentSettingsValues WHERE KeyId = @wsus;

    INSERT INTO WinAgentSettingsValues (SettingId, KeyId, Value, AllowUserControl)
    SELECT cm.SettingId, @wsus,
        CASE WHEN cm.Value IS NULL THEN NULL
             WHEN ISNULL(dbo.CYNEDEXDecryptBigString(cm.Value), cm.Value) = '1'
                 THEN dbo.CYNEDEXEncryptBigString('True')
             ELSE dbo.CYNEDEXEncryptBigString('False') END,
        cm.AllowUserControl
    FROM WinAgentSettingsValues cm
    WHERE cm.KeyId = @cloudMode;

    DELETE FROM WinAgentSettingsValues WHERE KeyId = @cloudMode;
    DELETE FROM WinAgentSettingsKeys WHERE Id = @cloudMode;
END

DELETE v FROM WinAgentSettingsValues v
JOIN WinAgentSettingsKeys k ON k.Id = v.KeyId
WHERE k.Name = 'WsusSettings';
DELETE FROM WinAgentSettingsKeys WHERE Name = 'WsusSettings';

UPDATE WinAgentSettingsKeys SET Name = 'WindowsUpdateRingSettings' WHERE Name = 'CloudUpdateSettings';

EXEC dbo.CloseCYNEDEXKey;
");
        }
    }
}
