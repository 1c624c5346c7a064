/*
 * Creates SchedulingGroups, one row per group owned by a user, with a name, type, lunch limit and
 * ConnectWise board and member ids held as text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4294, "#12257: [Scheduling Groups] Policy - Groups and Lunch")]
    public class Migration4294 : Migration
    {
        public override void Up()
        {
            // Deleting the owning user cascades to that user's groups; creation is skipped when a
            // table of that name already exists.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM  sys.tables WHERE name = 'SchedulingGroups')
BEGIN
    CREATE TABLE [dbo].[SchedulingGroups](
        [SchedulingGroupId] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [Name] NVARCHAR(100) NOT NULL,
        [UseAllBoards] BIT NOT NULL,
        [ConnectWiseBoardIds] NTEXT NULL,
        [ConnectWiseMemberIds] NTEXT NULL,
        [Type] INT NOT NULL,
        [MaxNumberOfLunchesAtOneTime] INT NOT NULL,
        [UserID] INT NOT NULL,
     	FOREIGN KEY([UserID]) REFERENCES [dbo].[Users] ([UserID]) ON DELETE CASCADE,
    )
END
GO");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
