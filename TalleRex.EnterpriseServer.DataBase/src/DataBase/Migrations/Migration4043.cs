/*
 * Adds an IsTicketClosed flag to ConnectWiseIncident and drops three incident procedures, skipping
 * each step that is already done.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4043, "#11063. ConnectWise - Sync Microsoft Incident Optimization")]
    public class Migration4043 : Migration
    {
        public override void Up()
        {
            // The BIT column is NOT NULL with DEFAULT(0), so existing rows get 0 when it is added.
            // The dropped procedures are not recreated here.
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IsTicketClosed' AND Object_ID = Object_ID(N'dbo.ConnectWiseIncident'))
BEGIN
	ALTER TABLE [dbo].[ConnectWiseIncident]
	ADD IsTicketClosed BIT NOT NULL DEFAULT(0)
END

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddConnectWiseIncident')
DROP PROCEDURE [dbo].[AddConnectWiseIncident]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteConnectWiseIncident')
DROP PROCEDURE [dbo].[DeleteConnectWiseIncident]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetConnectWiseIncidents')
DROP PROCEDURE [dbo].[GetConnectWiseIncidents]
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
