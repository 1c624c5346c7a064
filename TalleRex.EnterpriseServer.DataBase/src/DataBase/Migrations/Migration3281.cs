/*
 * Adds an all-locations flag and a selected-locations element beside the
 * enforce-MFA-with-conditional-access setting in each organization's encrypted GeneralSettings
 * XML. Up decrypts the matching rows into a table variable and pulls the old EmsSettings location
 * values out of the text. It then rewrites the enforce element with the new elements appended,
 * encrypts the text and writes it back to the same rows. Down does nothing, so a rollback leaves
 * the converted XML in place.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies Up once per database, in ascending order of this version number, and
    /// records the version as applied.
    /// </summary>
    [Migration(3281, "#7339: Security Compliance - New MFA Rules (Part 2)")]

    public class Migration3281 : Migration
    {
        /// <summary>
        /// Each location value is cut out by SUBSTRING from the end of the opening tag to the start
        /// of the closing tag. For example, with the 25-character opening tag
        /// '&lt;EmsSettingsAllLocations&gt;' found at position 40 and 'true' inside it, the closing
        /// tag sits at 69, so the start is 65 and the length is 69 - 40 - 25 = 4. A tag pair
        /// missing from the text makes the subquery return no row, so that column stays NULL.
        /// AllLocations 'true' is checked before LocationsNone 'true'. The first case writes
        /// AllLocations true and no selected element. Every other case writes AllLocations false
        /// plus a SelectedLocations element, which is nil unless the extracted selected text is
        /// non-empty. The UNIQUE constraint on ItemID makes the insert fail if two GeneralSettings
        /// rows share an ItemID.
        /// </summary>
        public override void Up()
        {

// OpenCYNEDEXKey must run before NewBigFieldDecrypt/Encrypt and CloseCYNEDEXKey after. The NOT LIKE
// filter skips rows that already carry the AllLocations element, so running this again leaves
// converted rows untouched.
Execute.Sql("EXEC OpenCYNEDEXKey" + @"

DECLARE @TempTable TABLE
(
	Id int Identity(1,1) NOT NULL,
	ItemID int NOT NULL Unique,
	SettingsName nvarchar(100),
	SettingsValue nvarchar(max),
	AllLocationsValue nvarchar(100),
	SelectedLocationsValue nvarchar(max),
	NoneLocationsValue nvarchar(100)
)
INSERT INTO @TempTable
SELECT 
	ItemID, 
	SettingsName, 
	dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,
	NULL,
	NULL,
	NULL
FROM ExchangeOrganizationSettings WHERE SettingsName = 'GeneralSettings'
AND dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS like '%<EmsSettingsEnforceMfaWithConditionalAccessRule>true</EmsSettingsEnforceMfaWithConditionalAccessRule>%'
AND dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS NOT LIKE '%<EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations>%'

DECLARE @AllLocations_Part1 nvarchar(100) = '<EmsSettingsAllLocations>'
DECLARE @AllLocations_Part2 nvarchar(100) = '</EmsSettingsAllLocations>'
DECLARE @SelectedLocations_Part1 nvarchar(100) = '<EmsSettingsSelectedLocations>'
DECLARE @SelectedLocations_Part2 nvarchar(100) = '</EmsSettingsSelectedLocations>'
DECLARE @NoneLocations_Part1 nvarchar(100) = '<EmsSettingsLocationsNone>'
DECLARE @NoneLocations_Part2 nvarchar(100) = '</EmsSettingsLocationsNone>'

UPDATE Table1
	SET Table1.AllLocationsValue = (
	SELECT SUBSTRING(SettingsValue, CHARINDEX(@AllLocations_Part1, SettingsValue) + LEN(@AllLocations_Part1), 
       CHARINDEX(@AllLocations_Part2, SettingsValue) - CHARINDEX(@AllLocations_Part1, SettingsValue) - LEN(@AllLocations_Part1))
	FROM @TempTable  
	WHERE SettingsValue like '%'+ @AllLocations_Part1 +'%' AND SettingsValue like '%'+ @AllLocations_Part2 +'%'
	AND Id = Table1.id),

	Table1.SelectedLocationsValue = (
	SELECT SUBSTRING(SettingsValue, CHARINDEX(@SelectedLocations_Part1, SettingsValue) + LEN(@SelectedLocations_Part1), 
       CHARINDEX(@SelectedLocations_Part2, SettingsValue) - CHARINDEX(@SelectedLocations_Part1, SettingsValue) - LEN(@SelectedLocations_Part1))
	FROM @TempTable  
	WHERE SettingsValue like '%'+ @SelectedLocations_Part1 +'%' AND SettingsValue like '%'+ @SelectedLocations_Part2 +'%'
	AND Id = Table1.id),

	Table1.NoneLocationsValue = (
	SELECT SUBSTRING(SettingsValue, CHARINDEX(@NoneLocations_Part1, SettingsValue) + LEN(@NoneLocations_Part1), 
       CHARINDEX(@NoneLocations_Part2, SettingsValue) - CHARINDEX(@NoneLocations_Part1, SettingsValue) - LEN(@NoneLocations_Part1))
	FROM @TempTable  
	WHERE SettingsValue like '%'+ @NoneLocations_Part1 +'%' AND SettingsValue like '%'+ @NoneLocations_Part2 +'%'
	AND Id = Table1.id)
FROM @TempTable Table1

UPDATE Table1
SET SettingsValue =
(
	SELECT REPLACE(SettingsValue,'<EmsSettingsEnforceMfaWithConditionalAccessRule>true</EmsSettingsEnforceMfaWithConditionalAccessRule>',
	(
		CASE WHEN AllLocationsValue = 'true'
		THEN '<EmsSettingsEnforceMfaWithConditionalAccessRule>true</EmsSettingsEnforceMfaWithConditionalAccessRule><EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations>true</EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations>'
		
		WHEN NoneLocationsValue = 'true'
		THEN '<EmsSettingsEnforceMfaWithConditionalAccessRule>true</EmsSettingsEnforceMfaWithConditionalAccessRule><EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations>false</EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations><EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations xsi:nil=""true"" />'
	
		ELSE 
			'<EmsSettingsEnforceMfaWithConditionalAccessRule>true</EmsSettingsEnforceMfaWithConditionalAccessRule><EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations>false</EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations>' 
			+ (CASE WHEN SelectedLocationsValue IS NOT NULL AND SelectedLocationsValue <> ''
			  THEN '<EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations>' + SelectedLocationsValue + '</EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations>'
			  ELSE '<EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations xsi:nil=""true"" />' END)
		END
	))
	FROM @TempTable
	WHERE  Id = Table1.id
)
FROM @TempTable Table1

UPDATE
    eos
SET
    eos.[Xml] = dbo.NewBigFieldEncrypt(t.SettingsValue) COLLATE Latin1_General_CI_AS
FROM 
    ExchangeOrganizationSettings eos
    INNER JOIN @TempTable t
        ON t.ItemID = eos.ItemID AND t.SettingsName = eos.SettingsName COLLATE Latin1_General_CI_AS

EXEC CloseCYNEDEXKey");

        }
        /// <summary>
        /// Empty, so rolling back this version removes its record but leaves the rewritten settings
        /// XML as it is.
        /// </summary>
        public override void Down()
        {
        }
    }
}
