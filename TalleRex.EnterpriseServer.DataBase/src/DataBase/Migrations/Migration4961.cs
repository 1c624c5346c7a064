/*
 * Adds a nullable OwnerUserId INT column to dbo.Files.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4961, "#17098 Add OwnerUserId to Files")]
public class Migration4961 : Migration
{
    public override void Up()
    {
        // Runs only when Files exists and lacks OwnerUserId, so rerunning it changes nothing, and
        // existing rows get NULL.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[Files]') AND type = N'U')
   AND NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'OwnerUserId' AND [object_id] = OBJECT_ID(N'[dbo].[Files]'))
    ALTER TABLE [dbo].[Files] ADD [OwnerUserId] INT NULL;
GO
");
    }

    public override void Down()
    {
        throw new NotSupportedException();
    }
}
