/*
 * Creates EnableOrDisableSchedule, which sets a schedule's Enabled flag after checking the actor's
 * rights to the schedule's package.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3373, "#10573: ScheduledTask - Enable or disable schedule")]
public class Migration3373 : Migration
{
	public override void Up()
	{
		// The package is read from Schedule by ScheduleID before the check, because rights are
		// granted per package and not per schedule. A failed check raises an error and returns, so
		// the UPDATE does not run.
		Execute.Sql(@"
CREATE PROCEDURE [dbo].[EnableOrDisableSchedule]
(
    @ActorID int,
    @ScheduleID int,
    @Enable bit
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM Schedule
WHERE ScheduleID = @ScheduleID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

-- enable or disable schedule
UPDATE [dbo].[Schedule] SET Enabled = @Enable
WHERE ScheduleID = @ScheduleID
            ");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
