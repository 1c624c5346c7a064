/*
 * Collapses the per-setting enable flags of the Screen Saver and Power Management groups into one
 * group-level flag each, then removes the old keys and their stored values. One SQL script looks
 * up key ids by name and folds the Screen Saver children into the 'Screen Saver' value, updating
 * rows that exist and inserting where only children exist. It then inserts a new
 * 'PowerManagementEnabled' value for each setting record and deletes the six obsolete keys. The
 * fold must finish before the delete, because it reads the values being removed.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by the version number 4795 and runs Up once for each
    /// database that has not yet recorded that version; the text is only a description.
    /// </summary>
    [Migration(4795, "#14427, Collapse Screen Saver / Power Management per-setting enable flags into two group-level flags and drop the obsolete keys")]
    public class Migration4795 : Migration
    {
        public override void Up()
        {
            // Each aggregate reads a value through dbo.CYNEDEXDecryptBigString, falls back to the
            // raw text when that yields NULL, and compares it case-insensitively to 'TRUE'; every
            // non-NULL value written goes through dbo.CYNEDEXEncryptBigString. Example: 'Screen
            // Saver' NULL, ScreenSaverIsSecureEnabled 'False' and ScreenSaverTimeOutEnabled NULL
            // give AnyTrue 0 and AnyExplicit 1, so the group flag becomes 'False'; with both
            // children NULL it stays NULL. The parent value takes part in its own aggregate, so an
            // existing 'True' stays 'True'. A child key name that is not found gives a NULL id,
            // which matches no value rows.
            Execute.Sql(@"
EXEC dbo.OpenCYNEDEXKey;

DECLARE @ss        int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'Screen Saver');
DECLARE @ssSecure  int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'ScreenSaverIsSecureEnabled');
DECLARE @ssTimeout int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'ScreenSaverTimeOutEnabled');

DECLARE @pmSleep   int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'PowerManagementSleepTimeoutEnabled');
DECLARE @pmSleepDc int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'PowerManagementSleepTimeoutDCPowerEnabled');
DECLARE @pmDisp    int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'PowerManagementDisplayTimeoutEnabled');
DECLARE @pmDispDc  int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'PowerManagementDisplayTimeoutDCPowerEnabled');

-- New group-level enable key for Power Management (inheritable bool, like 'Screen Saver').
-- WinAgentSettingsKeys is just (Id, Name); inheritance/default behavior lives in code (WinAgentSettings.cs).
IF NOT EXISTS (SELECT 1 FROM WinAgentSettingsKeys WHERE Name = 'PowerManagementEnabled')
    INSERT INTO WinAgentSettingsKeys (Name)
    VALUES ('PowerManagementEnabled');

DECLARE @pmEnabled int = (SELECT Id FROM WinAgentSettingsKeys WHERE Name = 'PowerManagementEnabled');

-- Three-valued collapse semantics per setting record:
--   any child explicitly True            -> 'True'  (explicit override)
--   else any child explicitly non-NULL   -> 'False' (explicit override)
--   else all children NULL               -> NULL    (inherit from parent - do NOT write 'False')
-- AllowUserControl is only meaningful on top-level policies (ItemId IS NULL); for
-- org/device records it stays NULL (inherited), per the inheritance model.

-- 1. Screen Saver group: fold the two child flags into the existing 'Screen Saver' row.
;WITH ssAgg AS (
    SELECT v.SettingId,
        MAX(CASE WHEN UPPER(ISNULL(dbo.CYNEDEXDecryptBigString(v.Value), v.Value)) = 'TRUE' THEN 1 ELSE 0 END) AS AnyTrue,
        MAX(CASE WHEN v.Value IS NOT NULL THEN 1 ELSE 0 END)                                            AS AnyExplicit,
        MAX(CASE WHEN v.AllowUserControl = 1 THEN 1 ELSE 0 END)                                         AS AnyAuc
    FROM WinAgentSettingsValues v
    WHERE v.KeyId IN (@ss, @ssSecure, @ssTimeout)
    GROUP BY v.SettingId
)
UPDATE v
SET Value = CASE WHEN ssAgg.AnyTrue = 1     THEN dbo.CYNEDEXEncryptBigString('True')
                 WHEN ssAgg.AnyExplicit = 1 THEN dbo.CYNEDEXEncryptBigString('False')
                 ELSE NULL END,
    AllowUserControl = CASE WHEN s.ItemId IS NULL
                            THEN CASE WHEN ssAgg.AnyAuc = 1 THEN 1 ELSE 0 END
                            ELSE NULL END
FROM WinAgentSettingsValues v
JOIN WinAgentSettings s ON s.Id = v.SettingId
JOIN ssAgg            ON ssAgg.SettingId = v.SettingId
WHERE v.KeyId = @ss;

-- 1b. Records where a child flag was set but the 'Screen Saver' row itself was missing.
;WITH ssAgg AS (
    SELECT v.SettingId,
        MAX(CASE WHEN UPPER(ISNULL(dbo.CYNEDEXDecryptBigString(v.Value), v.Value)) = 'TRUE' THEN 1 ELSE 0 END) AS AnyTrue,
        MAX(CASE WHEN v.Value IS NOT NULL THEN 1 ELSE 0 END)                                            AS AnyExplicit,
        MAX(CASE WHEN v.AllowUserControl = 1 THEN 1 ELSE 0 END)                                         AS AnyAuc
    FROM WinAgentSettingsValues v
    WHERE v.KeyId IN (@ss, @ssSecure, @ssTimeout)
    GROUP BY v.SettingId
)
INSERT INTO WinAgentSettingsValues (SettingId, KeyId, Value, AllowUserControl)
SELECT ssAgg.SettingId, @ss,
    CASE WHEN ssAgg.AnyTrue = 1     THEN dbo.CYNEDEXEncryptBigString('True')
         WHEN ssAgg.AnyExplicit = 1 THEN dbo.CYNEDEXEncryptBigString('False')
         ELSE NULL END,
    CASE WHEN s.ItemId IS NULL
         THEN CASE WHEN ssAgg.AnyAuc = 1 THEN 1 ELSE 0 END
         ELSE NULL END
FROM ssAgg
JOIN WinAgentSettings s ON s.Id = ssAgg.SettingId
WHERE NOT EXISTS (SELECT 1 FROM WinAgentSettingsValues x WHERE x.SettingId = ssAgg.SettingId AND x.KeyId = @ss);

-- 2. Power Management group: create the new 'PowerManagementEnabled' row from the four child flags.
;WITH pmAgg AS (
    SELECT v.SettingId,
        MAX(CASE WHEN UPPER(ISNULL(dbo.CYNEDEXDecryptBigString(v.Value), v.Value)) = 'TRUE' THEN 1 ELSE 0 END) AS AnyTrue,
        MAX(CASE WHEN v.Value IS NOT NULL THEN 1 ELSE 0 END)                                            AS AnyExplicit,
        MAX(CASE WHEN v.AllowUserControl = 1 THEN 1 ELSE 0 END)                                         AS AnyAuc
    FROM WinAgentSettingsValues v
    WHERE v.KeyId IN (@pmSleep, @pmSleepDc, @pmDisp, @pmDispDc)
    GROUP BY v.SettingId
)
INSERT INTO WinAgentSettingsValues (SettingId, KeyId, Value, AllowUserControl)
SELECT pmAgg.SettingId, @pmEnabled,
    CASE WHEN pmAgg.AnyTrue = 1     THEN dbo.CYNEDEXEncryptBigString('True')
         WHEN pmAgg.AnyExplicit = 1 THEN dbo.CYNEDEXEncryptBigString('False')
         ELSE NULL END,
    CASE WHEN s.ItemId IS NULL
         THEN CASE WHEN pmAgg.AnyAuc = 1 THEN 1 ELSE 0 END
         ELSE NULL END
FROM pmAgg
JOIN WinAgentSettings s ON s.Id = pmAgg.SettingId
WHERE NOT EXISTS (SELECT 1 FROM WinAgentSettingsValues x WHERE x.SettingId = pmAgg.SettingId AND x.KeyId = @pmEnabled);

-- 3. Drop the now-obsolete per-setting enable keys (and their values). Must run AFTER the
-- fold above, which reads these keys to compute the two group-level flags.
DECLARE @obsolete TABLE (Name nvarchar(256) PRIMARY KEY);
INSERT INTO @obsolete (Name)
VALUES ('ScreenSaverIsSecureEnabled'),
       ('ScreenSaverTimeOutEnabled'),
       ('PowerManagementSleepTimeoutEnabled'),
       ('PowerManagementSleepTimeoutDCPowerEnabled'),
       ('PowerManagementDisplayTimeoutEnabled'),
       ('PowerManagementDisplayTimeoutDCPowerEnabled');

DELETE v
FROM WinAgentSettingsValues v
JOIN WinAgentSettingsKeys k ON k.Id = v.KeyId
JOIN @obsolete o           ON o.Name = k.Name;

DELETE k
FROM WinAgentSettingsKeys k
JOIN @obsolete o ON o.Name = k.Name;
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the merged flags in place and does not restore the
        /// deleted keys or values.
        /// </summary>
        public override void Down()
        {
        }
    }
}
