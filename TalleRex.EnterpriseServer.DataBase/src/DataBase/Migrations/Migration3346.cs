/*
 * Renames the compliance property BaselineMfaNotEnforcedByConditionalAccess to
 * BaselineMfaEnforcedByConditionalAccess. The rename is made both in UserSettings rows and inside
 * the encrypted XML of AzureSecuritySettings organization settings.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3346, "#10513: Security Compliance Baseline Policy - MFA conditional access works incorectly")]
public class Migration3346 : Migration
{
	public override void Up()
	{
		// Opening and closing tags are replaced in separate updates, and each update touches only
		// rows whose decrypted XML contains that tag. The collation Latin1_General_CI_AS makes
		// both the LIKE test and REPLACE case-insensitive. Every NewBigFieldDecrypt and
		// NewBigFieldEncrypt call runs between EXEC OpenCYNEDEXKey and EXEC CloseCYNEDEXKey.
		Execute.Sql(@"UPDATE UserSettings
SET PropertyName = 'BaselineMfaEnforcedByConditionalAccess'
WHERE SettingsName = 'EMSCompliancePolicy' and PropertyName = 'BaselineMfaNotEnforcedByConditionalAccess'

EXEC OpenCYNEDEXKey

UPDATE ExchangeOrganizationSettings 
SET [Xml] = dbo.NewBigFieldEncrypt(REPLACE(dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,'<BaselineMfaNotEnforcedByConditionalAccess>', '<BaselineMfaEnforcedByConditionalAccess>')) COLLATE Latin1_General_CI_AS
WHERE SettingsName = 'AzureSecuritySettings'
AND dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS like '%<BaselineMfaNotEnforcedByConditionalAccess>%'

UPDATE ExchangeOrganizationSettings 
SET [Xml] = dbo.NewBigFieldEncrypt(REPLACE(dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS,'</BaselineMfaNotEnforcedByConditionalAccess>', '</BaselineMfaEnforcedByConditionalAccess>')) COLLATE Latin1_General_CI_AS
WHERE SettingsName = 'AzureSecuritySettings'
AND dbo.NewBigFieldDecrypt(Xml) COLLATE Latin1_General_CI_AS like '%</BaselineMfaNotEnforcedByConditionalAccess>%'

EXEC CloseCYNEDEXKey");
	}

	/// <summary>
	/// The renamed properties and the rewritten XML are not restored; a down run stops with the
	/// exception below.
	/// </summary>
	public override void Down()
	{
		throw new System.NotSupportedException();
	}
}
