/*
 * Adds five Defender resource group names to O365ResourceGroups, each guarded by IF NOT EXISTS on
 * [Name], so a repeated run still leaves one row per name.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3348, "#10419: Adding Defender Offer Options in Office 365 Settings")]
    public class Migration3348 : Migration
    {
        public override void Up()
        {
            // Each INSERT lists no columns, so it relies on [Name] being the only column that
            // takes a supplied value; a second insertable column would make these statements fail.
            Execute.Sql(
                @"IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='DefenderForEndpointPlan1')
BEGIN
	INSERT INTO O365ResourceGroups
	VALUES('DefenderForEndpointPlan1')
END
GO

IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='DefenderForEndpointPlan2')
BEGIN
	INSERT INTO O365ResourceGroups
	VALUES('DefenderForEndpointPlan2')
END
GO

IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='DefenderForEndpointBusiness')
BEGIN
	INSERT INTO O365ResourceGroups
	VALUES('DefenderForEndpointBusiness')
END
GO

IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='DefenderFor365Plan1')
BEGIN
	INSERT INTO O365ResourceGroups
	VALUES('DefenderFor365Plan1')
END
GO

IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='DefenderFor365Plan2')
BEGIN
	INSERT INTO O365ResourceGroups
	VALUES('DefenderFor365Plan2')
END
GO");
        }

        /// <summary>
        /// Down throws, so the inserted names are not removed by migrating down.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
