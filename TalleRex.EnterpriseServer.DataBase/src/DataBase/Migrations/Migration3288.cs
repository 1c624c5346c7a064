/*
 * Creates an AzureSecuritySettings row for each organization that has a GeneralSettings row but no
 * AzureSecuritySettings row yet. The new row is filled with elements taken from the decrypted
 * GeneralSettings XML. Up runs one SQL batch: it opens the key, decrypts each qualifying
 * GeneralSettings value into a table variable, and builds the new XML document as a string from
 * selected child elements. It then encrypts that string into ExchangeOrganizationSettings and
 * closes the key. Both the selection and the insert skip organizations that already have an
 * AzureSecuritySettings row, so running the batch again adds nothing for them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Copies the EMS, ConnectWise and diagnostic elements out of each organization's
    /// GeneralSettings into a new AzureSecuritySettings record, stored through NewBigFieldEncrypt
    /// as UpdateOrganizationSettings stores it. GeneralSettings is read but never changed, so the
    /// copied elements stay there as well.
    /// </summary>
    [Migration(3288, "#5905: Migrate EMS and ConnectWise settings to Azure Security")]
    public class Migration3288 : Migration
    {
        /// <summary>
        /// Up does all its work in SQL and reads nothing back into C#. Organizations are chosen by
        /// which rows exist, not by what the rows contain. A GeneralSettings document that holds
        /// none of the listed elements still gets an AzureSecuritySettings row: every CASE yields
        /// an empty string, so the value is the XML header and opening root tag followed directly
        /// by the closing tag.
        /// </summary>
        public override void Up()
        {
            // The decrypted text is stored twice: as nvarchar for the CHARINDEX tests and as XML
            // for nodes and query. The XML column is filled by implicit conversion, so a value
            // that is not well-formed XML stops the batch. ItemID is UNIQUE, so two
            // GeneralSettings rows for one organization make the INSERT fail. The COLLATE
            // Latin1_General_CI_AS makes the CHARINDEX tests case-insensitive. If the root is not
            // OrganizationGeneralSettings, nodes yields no row and the subquery is NULL. Under the
            // default CONCAT_NULL_YIELDS_NULL setting, AzureSettingsValue is then NULL as well.
            Execute.Sql(@"EXEC OpenCYNEDEXKey

DECLARE @TempTable TABLE
(
	Id int Identity(1,1) NOT NULL,
	ItemID int NOT NULL Unique,
	SettingsName nvarchar(100),
	SettingsValue nvarchar(max),
	SettingsValueXML XML,
	AzureSettingsValue nvarchar(max)
)
INSERT INTO @TempTable
SELECT 
	ItemID, 
	SettingsName, 
	dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,
	dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,
	NULL
FROM ExchangeOrganizationSettings t1 WHERE SettingsName = 'GeneralSettings'
AND NOT EXISTS (SELECT * FROM ExchangeOrganizationSettings t2 WHERE SettingsName = 'AzureSecuritySettings' AND t1.ItemID = t2.ItemID)


UPDATE @TempTable
SET AzureSettingsValue = '<?xml version=""1.0"" encoding=""utf-16""?><OrganizationAzureSecuritySettings xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">'
+ 
(
	SELECT
		(CASE WHEN CHARINDEX('<EmsSettingsAllLocations', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsAllLocations') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsSelectedLocations', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsSelectedLocations') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsLocationsNone', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsLocationsNone') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsSendReportToOfficerEnabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsSendReportToOfficerEnabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsSendReportToOfficer', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsSendReportToOfficer') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsSendReportToCustomerEnabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsSendReportToCustomerEnabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsSendReportToCustomer', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsSendReportToCustomer') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsSendReportToCustomerAtDayOfWeek', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsSendReportToCustomerAtDayOfWeek') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsEnforceStrongAuthTypeEnabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsEnforceStrongAuthTypeEnabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsEnforceStrongAuthType', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsEnforceStrongAuthType') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsIncludeMFAEnabledUsersInReport', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsIncludeMFAEnabledUsersInReport') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsDoNotSendMfaComplianceEmailToUsers', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsDoNotSendMfaComplianceEmailToUsers') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsEnforceMfaWithConditionalAccessRule', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsEnforceMfaWithConditionalAccessRule') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsEnforceMfaWithConditionalAccessRuleAllLocations') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsEnforceMfaWithConditionalAccessRuleSelectedLocations') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsEnforceMfaWithConditionalAccessRuleExcludeUsers', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsEnforceMfaWithConditionalAccessRuleExcludeUsers') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsBlockLegacyAuthentication', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsBlockLegacyAuthentication') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsBlockLegacyAuthenticationAllLocations', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsBlockLegacyAuthenticationAllLocations') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsBlockLegacyAuthenticationSelectedLocations', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsBlockLegacyAuthenticationSelectedLocations') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsBlockLegacyAuthenticationExcludeUsers', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsBlockLegacyAuthenticationExcludeUsers') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsHideIncidentsFromAdminReportDisabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsHideIncidentsFromAdminReportDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsHideHighSecurityRecommendationsFromAdminReportDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsHideMediumSecurityRecommendationsFromAdminReportDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled', SettingsValue) > 0 THEN cast(T.c.query('./EmsSettingsHideLowSecurityRecommendationsFromAdminReportDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<ConnectWiseAutoTicketCreationForIncidentsDisabled', SettingsValue) > 0 THEN cast(T.c.query('./ConnectWiseAutoTicketCreationForIncidentsDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<ConnectWiseTicketContactEmailAddress', SettingsValue) > 0 THEN cast(T.c.query('./ConnectWiseTicketContactEmailAddress') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled', SettingsValue) > 0 THEN cast(T.c.query('./ConnectWiseAutoTicketCreationForSecurityRecommendationsHighDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled', SettingsValue) > 0 THEN cast(T.c.query('./ConnectWiseAutoTicketCreationForSecurityRecommendationsMediumDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled', SettingsValue) > 0 THEN cast(T.c.query('./ConnectWiseAutoTicketCreationForSecurityRecommendationsLowDisabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<DiagnosticSettingsMonitoringEnabled', SettingsValue) > 0 THEN cast(T.c.query('./DiagnosticSettingsMonitoringEnabled') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<DiagnosticSettingsMonitorSettingWithName', SettingsValue) > 0 THEN cast(T.c.query('./DiagnosticSettingsMonitorSettingWithName') as nvarchar(max)) ELSE '' END)
		+ (CASE WHEN CHARINDEX('<DiagnosticSettingsRetentionDays', SettingsValue) > 0 THEN cast(T.c.query('./DiagnosticSettingsRetentionDays') as nvarchar(max)) ELSE '' END)
	FROM SettingsValueXML.nodes('/OrganizationGeneralSettings') T(c)

)
+ '</OrganizationAzureSecuritySettings>'

INSERT INTO [dbo].[ExchangeOrganizationSettings]
([ItemID]
,[SettingsName]
,[Xml])
SELECT ItemID, 'AzureSecuritySettings', dbo.NewBigFieldEncrypt(AzureSettingsValue) COLLATE Latin1_General_CI_AS FROM @TempTable t1
WHERE NOT EXISTS (SELECT * FROM [dbo].[ExchangeOrganizationSettings] t2 WHERE t1.ItemID = t2.ItemID AND t2.SettingsName = 'AzureSecuritySettings')

EXEC CloseCYNEDEXKey");
        }

        /// <summary>
        /// Down is empty, so rolling back past this version keeps the AzureSecuritySettings rows.
        /// Because Up skips organizations that already have such a row, applying it again does not
        /// rebuild those rows from GeneralSettings.
        /// </summary>
        public override void Down()
        {
        }
    }
}
