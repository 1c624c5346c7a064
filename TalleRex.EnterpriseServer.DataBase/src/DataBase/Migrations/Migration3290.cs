/*
 * Creates a Microsoft365SecuritySettings row for each organization that has GeneralSettings but no
 * such row yet. The row holds copies of the two unified audit log report elements from the
 * decrypted GeneralSettings XML, and GeneralSettings itself is left unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3290, "#5905: Migrate Unified Audit Logs Settings to Microsoft 365 Security")]
    public class Migration3290 : Migration
    {
        public override void Up()
        {
            // Both NOT EXISTS checks make a rerun skip organizations that already have the row. A
            // missing element contributes an empty string, so a document with neither element
            // yields an empty OrganizationMicrosoft365SecuritySettings root. If the
            // GeneralSettings root has another name, the subquery is NULL and so is the value
            // passed to NewBigFieldEncrypt.
            Execute.Sql(@"EXEC OpenCYNEDEXKey

DECLARE @TempTable TABLE
(
	Id int Identity(1,1) NOT NULL,
	ItemID int NOT NULL Unique,
	SettingsName nvarchar(100),
	SettingsValue nvarchar(max),
	SettingsValueXML XML,
	Microsoft365SecuritySettingsValue nvarchar(max)
)
INSERT INTO @TempTable
SELECT 
	ItemID, 
	SettingsName, 
	dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,
	dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,
	NULL
FROM ExchangeOrganizationSettings t1 WHERE SettingsName = 'GeneralSettings'
AND NOT EXISTS (SELECT * FROM ExchangeOrganizationSettings t2 WHERE SettingsName = 'Microsoft365SecuritySettings' AND t1.ItemID = t2.ItemID)


UPDATE @TempTable
SET Microsoft365SecuritySettingsValue = '<?xml version=""1.0"" encoding=""utf-16""?><OrganizationMicrosoft365SecuritySettings xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">'
+ 
(
	SELECT
		(CASE WHEN CHARINDEX('<SendUnifiedAuditLogReportEnabled', SettingsValue) > 0 THEN cast(T.c.query('./SendUnifiedAuditLogReportEnabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<SendUnifiedAuditLogReportEmailAddressToNotify', SettingsValue) > 0 THEN cast(T.c.query('./SendUnifiedAuditLogReportEmailAddressToNotify') as nvarchar(max)) ELSE '' END)
	FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c)

)
+ '</OrganizationMicrosoft365SecuritySettings>'

INSERT INTO [dbo].[ExchangeOrganizationSettings]
([ItemID]
,[SettingsName]
,[Xml])
SELECT ItemID, 'Microsoft365SecuritySettings', dbo.NewBigFieldEncrypt(Microsoft365SecuritySettingsValue) COLLATE Latin1_General_CI_AS FROM @TempTable t1
WHERE NOT EXISTS (SELECT * FROM [dbo].[ExchangeOrganizationSettings] t2 WHERE t1.ItemID = t2.ItemID AND t2.SettingsName = 'Microsoft365SecuritySettings')

EXEC CloseCYNEDEXKey");
        }

        /// <summary>
        /// Down is empty, so the inserted rows stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
