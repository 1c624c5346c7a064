/*
 * Creates the storage and procedures for recording PAM shadow-group actions taken against access
 * users, and rewrites the lookup of a single shadow group. The script replaces
 * GetServicePAMShadowGroupById, creates PrivilegedAccessManagementRequestHistory only when it is
 * missing, then replaces AddPrivilegedAccessManagementRequestHistory, which writes one history row
 * per call with the shadow group stored encrypted. Each procedure is dropped before it is created,
 * so running the script again replaces the procedures rather than failing on a name that already
 * exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3163 orders this script after every lower-numbered migration, and FluentMigrator
    /// records the number once Up succeeds, so the script runs once per database.
    /// </summary>
    [Migration(3163, "#4008. PAM Active Access - Ability to cancel")]
    public class Migration3163 : Migration
    {
        /// <summary>
        /// The GO lines end each batch, since each CREATE PROCEDURE must begin its own batch.
        /// GetServicePAMShadowGroupById returns zero or one row, because the ServicePAMShadowGroup
        /// Id it filters on is referenced as a key by a foreign key. The insert procedure passes
        /// GETDATE() itself, so the CreatedDate default only fills the column for inserts made
        /// elsewhere that leave it out.
        /// </summary>
        public override void Up()
        {
            // The key is opened before CYNEDEXDecryptString or NewFieldEncrypt is called and closed
            // afterwards. The history rows cascade away when their Users row is deleted, but
            // GroupId has no foreign key, so rows outlive a deleted group.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetServicePAMShadowGroupById')
DROP PROCEDURE [dbo].[GetServicePAMShadowGroupById]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetServicePAMShadowGroupById]
(
	@GroupId int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT [Id]
      ,[ServiceId]
      ,[DisplayName]
      ,dbo.CYNEDEXDecryptString([ShadowGroup]) AS ShadowGroup
      ,[RequiredAuthentication]
	FROM [dbo].[ServicePAMShadowGroup]
	WHERE [Id] = @GroupId

	EXEC CloseCYNEDEXKey
END
GO


--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'PrivilegedAccessManagementRequestHistory')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[PrivilegedAccessManagementRequestHistory](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[AccessUserId] [int] NOT NULL,
		[GroupId] [int] NOT NULL,
		[ShadowGroup] [nvarchar](max) NOT NULL,
		[ShadowGroupDisplayName] [nvarchar](256) NOT NULL,
		[Comments] [nvarchar](max) NULL,
		[ActionId] [int] NOT NULL,
		[CreatedBy] [int] NOT NULL,
		[CreatedByFullName] [nvarchar](512) NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
	 CONSTRAINT [PK_PrivilegedAccessManagementRequestHistory] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[PrivilegedAccessManagementRequestHistory] ADD  CONSTRAINT [DF_PrivilegedAccessManagementRequestHistory_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]

	ALTER TABLE [dbo].[PrivilegedAccessManagementRequestHistory]  WITH CHECK ADD  CONSTRAINT [FK_PrivilegedAccessManagementRequestHistory_Users] FOREIGN KEY([AccessUserId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PrivilegedAccessManagementRequestHistory] CHECK CONSTRAINT [FK_PrivilegedAccessManagementRequestHistory_Users]
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPrivilegedAccessManagementRequestHistory')
DROP PROCEDURE [dbo].[AddPrivilegedAccessManagementRequestHistory]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddPrivilegedAccessManagementRequestHistory]
(
	@AccessUserId int,
	@GroupId int,
	@ShadowGroup nvarchar(max),
	@ShadowGroupDisplayName nvarchar(256),
	@Comments nvarchar(max),
	@ActionId int,
	@CreatedBy int, 
	@CreatedByFullName nvarchar(512)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO [dbo].[PrivilegedAccessManagementRequestHistory]
    (
		[AccessUserId]
		,[GroupId]
		,[ShadowGroup]
		,[ShadowGroupDisplayName]
        ,[Comments]
        ,[ActionId]
        ,[CreatedBy]
        ,[CreatedByFullName]
        ,[CreatedDate]
	)
     VALUES
    (
		@AccessUserId
		,@GroupId
		,dbo.NewFieldEncrypt(@ShadowGroup)
		,@ShadowGroupDisplayName
        ,@Comments
        ,@ActionId
        ,@CreatedBy
        ,@CreatedByFullName
        ,GETDATE()
	)

	EXEC CloseCYNEDEXKey
END
GO
");
        }
        /// <summary>
        /// Down makes no change, so rolling back past 3163 keeps the history table and both
        /// procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
