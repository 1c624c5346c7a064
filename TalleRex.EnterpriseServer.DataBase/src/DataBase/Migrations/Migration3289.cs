/*
 * Brings the three diagnostic elements of each organization's AzureSecuritySettings in line with
 * its GeneralSettings, which is only read. Up decrypts both values for every organization that has
 * both rows into a table variable. It then runs one UPDATE per element. Each UPDATE either swaps
 * the element text in the Azure document for the GeneralSettings version or inserts that version
 * before the closing root tag. A final UPDATE re-encrypts every table-variable row into its
 * AzureSecuritySettings record, including rows no step changed.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3289, "#5905: Migrate Diagnostic Settigns to Azure Security")]
    public class Migration3289 : Migration
    {
        public override void Up()
        {
            // SELECT DISTINCT collapses identical pairs, but two differing rows for one ItemID
            // break the UNIQUE constraint and stop the batch. The XML columns are never refreshed
            // between steps; this holds because each UPDATE reads and writes a different element.
            // Example: General holds RetentionDays 90 and Azure holds 30, so REPLACE substitutes
            // the 90 element; if Azure has no such element, the 90 element goes before
            // </OrganizationAzureSecuritySettings>. REPLACE changes the text only where the
            // serialized element matches the stored text exactly. Rows whose GeneralSettings lacks
            // the element are skipped by the WHERE clause.
            Execute.Sql(@"EXEC OpenCYNEDEXKey

DECLARE @TempTable TABLE
(
	Id int Identity(1,1) NOT NULL,
	ItemID int NOT NULL Unique,
	SettingsValue nvarchar(max),
	SettingsValueXML XML,
	AzureSettingsValue nvarchar(max),
	AzureSettingsValueXML XML
)
INSERT INTO @TempTable
SELECT DISTINCT
	t1.ItemID, 
	dbo.NewBigFieldDecrypt(t1.Xml) COLLATE Latin1_General_CI_AS,
	dbo.NewBigFieldDecrypt(t1.Xml) COLLATE Latin1_General_CI_AS,
	dbo.NewBigFieldDecrypt(t2.Xml) COLLATE Latin1_General_CI_AS,
	dbo.NewBigFieldDecrypt(t2.Xml) COLLATE Latin1_General_CI_AS
FROM ExchangeOrganizationSettings t1
INNER JOIN ExchangeOrganizationSettings t2 ON t2.ItemID = t1.ItemID AND t2.SettingsName = 'AzureSecuritySettings' COLLATE Latin1_General_CI_AS
WHERE t1.SettingsName = 'GeneralSettings'

UPDATE @TempTable
SET AzureSettingsValue = CASE WHEN CHARINDEX('<DiagnosticSettingsMonitoringEnabled', AzureSettingsValue) > 0
	THEN REPLACE
	(
		AzureSettingsValue, 
		(Select cast(T.c.query('./DiagnosticSettingsMonitoringEnabled') as nvarchar(max)) FROM AzureSettingsValueXML.nodes('/OrganizationAzureSecuritySettings') T(c)),
		(Select cast(T.c.query('./DiagnosticSettingsMonitoringEnabled') as nvarchar(max)) FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c))
	)
	ELSE REPLACE
	(
		AzureSettingsValue,
		'</OrganizationAzureSecuritySettings>',
		(Select cast(T.c.query('./DiagnosticSettingsMonitoringEnabled') as nvarchar(max)) FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c))
			+ '</OrganizationAzureSecuritySettings>'
	)
	END
WHERE CHARINDEX('<DiagnosticSettingsMonitoringEnabled', SettingsValue) > 0

UPDATE @TempTable
SET AzureSettingsValue = CASE WHEN CHARINDEX('<DiagnosticSettingsMonitorSettingWithName', AzureSettingsValue) > 0
	THEN REPLACE
	(
		AzureSettingsValue, 
		(Select cast(T.c.query('./DiagnosticSettingsMonitorSettingWithName') as nvarchar(max)) FROM AzureSettingsValueXML.nodes('/OrganizationAzureSecuritySettings') T(c)),
		(Select cast(T.c.query('./DiagnosticSettingsMonitorSettingWithName') as nvarchar(max)) FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c))
	)
	ELSE REPLACE
	(
		AzureSettingsValue,
		'</OrganizationAzureSecuritySettings>',
		(Select cast(T.c.query('./DiagnosticSettingsMonitorSettingWithName') as nvarchar(max)) FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c))
			+ '</OrganizationAzureSecuritySettings>'
	)
	END
WHERE CHARINDEX('<DiagnosticSettingsMonitorSettingWithName', SettingsValue) > 0

UPDATE @TempTable
SET AzureSettingsValue = CASE WHEN CHARINDEX('<DiagnosticSettingsRetentionDays', AzureSettingsValue) > 0
	THEN REPLACE
	(
		AzureSettingsValue, 
		(Select cast(T.c.query('./DiagnosticSettingsRetentionDays') as nvarchar(max)) FROM AzureSettingsValueXML.nodes('/OrganizationAzureSecuritySettings') T(c)),
		(Select cast(T.c.query('./DiagnosticSettingsRetentionDays') as nvarchar(max)) FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c))
	)
	ELSE REPLACE
	(
		AzureSettingsValue,
		'</OrganizationAzureSecuritySettings>',
		(Select cast(T.c.query('./DiagnosticSettingsRetentionDays') as nvarchar(max)) FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c))
			+ '</OrganizationAzureSecuritySettings>'
	)
	END
WHERE CHARINDEX('<DiagnosticSettingsRetentionDays', SettingsValue) > 0

UPDATE
    eos
SET
    eos.[Xml] = dbo.NewBigFieldEncrypt(t.AzureSettingsValue) COLLATE Latin1_General_CI_AS
FROM 
    [dbo].[ExchangeOrganizationSettings] eos
    INNER JOIN @TempTable t ON t.ItemID = eos.ItemID
WHERE eos.SettingsName = 'AzureSecuritySettings'

EXEC CloseCYNEDEXKey");
        }

        /// <summary>
        /// Down is empty, so the rewritten AzureSecuritySettings values remain after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
