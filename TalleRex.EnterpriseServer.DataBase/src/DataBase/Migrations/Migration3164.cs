using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3164, "#4029. PAM - Peer User Settings. Ability to select groups for which user can request Access.")]
    public class Migration3164 : Migration
    {
        public override void Up()
        {
            // The update is a sync, not a full replace. Say a user holds groups 3 and 5, and
            // GetStringValues yields 5 and 7 for the list. The delete drops 3, and the insert adds
            // only 7, because 5 is already stored. The user ends with 5 and 7, and the row for 5
            // keeps its Id. The table has no unique constraint on user and group. The NOT IN check
            // on the insert is what stops a stored pair from being added a second time.
            Execute.Sql(@"--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'UsersPAMShadowGroup')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[UsersPAMShadowGroup](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[UserId] [int] NOT NULL,
		[ServicePAMShadowGroupId] [int] NOT NULL,
	 CONSTRAINT [PK_UsersPAMShadowGroup] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[UsersPAMShadowGroup]  WITH CHECK ADD  CONSTRAINT [FK_UsersPAMShadowGroup_ServicePAMShadowGroup] FOREIGN KEY([ServicePAMShadowGroupId])
	REFERENCES [dbo].[ServicePAMShadowGroup] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[UsersPAMShadowGroup] CHECK CONSTRAINT [FK_UsersPAMShadowGroup_ServicePAMShadowGroup]

	ALTER TABLE [dbo].[UsersPAMShadowGroup]  WITH CHECK ADD  CONSTRAINT [FK_UsersPAMShadowGroup_Users] FOREIGN KEY([UserId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[UsersPAMShadowGroup] CHECK CONSTRAINT [FK_UsersPAMShadowGroup_Users]
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsersPAMShadowGroup')
DROP PROCEDURE [dbo].[GetUsersPAMShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetUsersPAMShadowGroup]
(
	@UserId int
)
AS
BEGIN
	SELECT 
		[Id]
		,[UserId]
		,[ServicePAMShadowGroupId]
	FROM [dbo].[UsersPAMShadowGroup]
	WHERE [UserId] = @UserId
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUserPAMShadowGroups')
DROP PROCEDURE [dbo].[UpdateUserPAMShadowGroups]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateUserPAMShadowGroups]
(
	@UserId int,
	@PAMShadowGroupsIds nvarchar(max)
)
AS
BEGIN
	DECLARE @Table TABLE (UserId int, [Value] int)
	INSERT INTO @Table(UserId, [Value])
	SELECT 
		@UserId,
		[Value] 
	FROM GetStringValues(@PAMShadowGroupsIds,',')

	DELETE FROM [dbo].[UsersPAMShadowGroup] 
	WHERE UserId = @UserId AND ServicePAMShadowGroupId NOT IN (SELECT [VALUE] FROM @Table)

	INSERT INTO [dbo].[UsersPAMShadowGroup] (UserId, ServicePAMShadowGroupId)
	SELECT @UserId, [VALUE] FROM @Table
	WHERE [VALUE] NOT IN (SELECT ServicePAMShadowGroupId FROM [dbo].[UsersPAMShadowGroup] WHERE UserId = @UserId)
END
GO
");
        }
        public override void Down()
        {
        }
    }
}
