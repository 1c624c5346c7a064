/*
 * Recreates GetPackageSettingsRecord so that it returns a package's named settings row only when
 * the actor has rights to that package.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3372, "#10412: Telrivan - CYNEDEX-side settings + GetAllowedTenants endpoint.")]
public class Migration3372 : Migration
{
	public override void Up()
	{
		// When CheckActorPackageRights returns 0, the procedure raises a severity 16 error and
		// returns before the SELECT, so the caller gets an error instead of data. Otherwise it
		// returns at most one PackageSettings row matching both PackageID and SettingsName. SET
		// NOCOUNT ON suppresses row-count messages. QUOTED_IDENTIFIER OFF is stored with the
		// procedure when it is created.
		Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageSettingsRecord')
DROP PROCEDURE [dbo].[GetPackageSettingsRecord]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO

-- Creating the stored procedure
CREATE PROCEDURE [dbo].[GetPackageSettingsRecord]
    @PackageID int,
    @SettingsName nvarchar(50),
    @ActorID int
AS
BEGIN
    SET NOCOUNT ON;
    IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
    BEGIN
        RAISERROR('You are not allowed to access this package', 16, 1)
        RETURN
    END

    SELECT TOP 1 *
    FROM PackageSettings
    WHERE PackageID = @PackageID
    AND SettingsName = @SettingsName
END
GO
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
