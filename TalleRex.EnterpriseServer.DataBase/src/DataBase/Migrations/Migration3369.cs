/*
 * Adds nullable CurrentValue and ExpectedValue text columns to
 * SecurityComplianceBaselinePolicySettingState.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3369, "#10514: ConnectWise - Security Baseline Policy Ticket for Azure License. Add more info to description.")]
public class Migration3369 : Migration
{
	public override void Up()
	{
		// Each column is checked and added on its own. If only one exists from an earlier partial
		// run, the other is still added. Existing rows get NULL in both columns, and values are
		// limited to 255 characters.
		Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'CurrentValue' AND Object_ID = Object_ID(N'dbo.SecurityComplianceBaselinePolicySettingState'))
BEGIN
	ALTER TABLE [dbo].[SecurityComplianceBaselinePolicySettingState]
	ADD CurrentValue NVARCHAR(255) NULL
END

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExpectedValue' AND Object_ID = Object_ID(N'dbo.SecurityComplianceBaselinePolicySettingState'))
BEGIN
	ALTER TABLE [dbo].[SecurityComplianceBaselinePolicySettingState]
	ADD ExpectedValue NVARCHAR(255) NULL
END");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
