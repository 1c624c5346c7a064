/*
 * Converts strong-auth method names to numbers inside the encrypted GeneralSettings XML of
 * organizations that have strong-auth enforcement enabled. Up decrypts those rows into a table
 * variable and extracts the EnforceStrongAuthType text. It then replaces known names within that
 * text and encrypts the result back into the same rows.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3286, "#7502: Security Compliance - New Auth method types.")]

    public class Migration3286 : Migration
    {
        public override void Up()
        {

// The nested REPLACE maps PhoneAppNotification to 5, TwoWayVoiceOffice to 8 and TwoWayVoiceMobile
// to 7, so a value 'TwoWayVoiceMobile' becomes '7'. Text that is already numeric passes through
// unchanged. When the tag is missing, StrongAuthType stays NULL, and concatenating it would make
// REPLACE return NULL. For that reason, both updates skip NULL and empty values, and those rows
// are never rewritten.
Execute.Sql("EXEC OpenCYNEDEXKey" + @"

DECLARE @TempTable TABLE
(
	Id int Identity(1,1) NOT NULL,
	ItemID int NOT NULL Unique,
	SettingsName nvarchar(100),
	SettingsValue nvarchar(max),
	StrongAuthType nvarchar(max)
)
INSERT INTO @TempTable
SELECT 
	ItemID, 
	SettingsName, 
	dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,
	NULL
FROM ExchangeOrganizationSettings WHERE SettingsName = 'GeneralSettings'
AND dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS like '%<EmsSettingsEnforceStrongAuthTypeEnabled>true</EmsSettingsEnforceStrongAuthTypeEnabled>%'

DECLARE @StrongAuthType_Part1 nvarchar(100) = '<EmsSettingsEnforceStrongAuthType>'
DECLARE @StrongAuthType_Part2 nvarchar(100) = '</EmsSettingsEnforceStrongAuthType>'

UPDATE Table1
	SET Table1.StrongAuthType = (
	SELECT SUBSTRING(SettingsValue, CHARINDEX(@StrongAuthType_Part1, SettingsValue) + LEN(@StrongAuthType_Part1), 
       CHARINDEX(@StrongAuthType_Part2, SettingsValue) - CHARINDEX(@StrongAuthType_Part1, SettingsValue) - LEN(@StrongAuthType_Part1))
	FROM @TempTable  
	WHERE SettingsValue like '%'+ @StrongAuthType_Part1 +'%' AND SettingsValue like '%'+ @StrongAuthType_Part2 +'%'
	AND Id = Table1.id)
FROM @TempTable Table1

UPDATE Table1
SET SettingsValue =
(
	SELECT REPLACE
	(
		SettingsValue,
		'<EmsSettingsEnforceStrongAuthType>' + StrongAuthType + '</EmsSettingsEnforceStrongAuthType>',
		'<EmsSettingsEnforceStrongAuthType>' + Replace(Replace(Replace(StrongAuthType, 'PhoneAppNotification', '5'), 'TwoWayVoiceOffice', '8'),'TwoWayVoiceMobile','7') + '</EmsSettingsEnforceStrongAuthType>'
	)
	FROM @TempTable
	WHERE Id = Table1.id
)
FROM @TempTable Table1
WHERE StrongAuthType is not null AND StrongAuthType <> ''

UPDATE
    eos
SET
    eos.[Xml] = dbo.NewBigFieldEncrypt(t.SettingsValue) COLLATE Latin1_General_CI_AS
FROM 
    ExchangeOrganizationSettings eos
    INNER JOIN @TempTable t
        ON t.ItemID = eos.ItemID AND t.SettingsName = eos.SettingsName COLLATE Latin1_General_CI_AS
WHERE t.StrongAuthType is not null AND t.StrongAuthType <> ''  

EXEC CloseCYNEDEXKey");

        }
        /// <summary>
        /// Empty, so rolled-back rows keep their numeric values.
        /// </summary>
        public override void Down()
        {
        }
    }
}
