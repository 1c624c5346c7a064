/*
 * Creates two tables, each with its own procedures. ServicePAMShadowGroup, keyed to a service by
 * ServiceId, has add, get, update and delete procedures. PAMRequestShadowGroup, keyed to a request
 * by PAMRequestId, has add and get procedures. Each get procedure reads every row for one such key
 * and hands back the group value already decrypted, and each add takes the unencrypted value. A
 * service's groups come back sorted by DisplayName. A request's groups come back with no ORDER BY,
 * so their order is not guaranteed. Migration3162 fills the service table from ServiceProperties,
 * so it depends on this migration running first.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3161 runs this after the IPAddress changes of 3160 and before the data copy of 3162.
    /// </summary>
    [Migration(3161, "#3970. Privileged Access Management - Multiple Shadow Groups support. DB Structure")]
    public class Migration3161 : Migration
    {
        /// <summary>
        /// Both tables cascade on delete, so deleting a service removes its groups and deleting a
        /// request removes its copied groups. Both CREATE TABLE statements sit behind existence
        /// checks, and procedures are dropped before recreation, so a rerun is tolerated.
        /// ShadowGroup values are stored through NewFieldEncrypt and read back through
        /// CYNEDEXDecryptString, so each procedure that touches them opens the key first and closes it
        /// afterwards. DeleteServicePAMShadowGroup reads no encrypted value and opens no key. The
        /// History columns are copies, not links: PAMRequestShadowGroup has no foreign key on
        /// GroupId, so a request keeps its copy even after the source group is edited or deleted.
        /// UpdateServicePAMShadowGroup can also move a group to another service, because it
        /// rewrites ServiceId.
        /// </summary>
        public override void Up()
        {
            // Each table's SET ANSI_NULLS and QUOTED_IDENTIFIER run inside the IF, before its
            // CREATE TABLE. The procedures are created with QUOTED_IDENTIFIER OFF, and they keep
            // that setting, so a statement added later that needs it ON, such as an XML data type
            // method call, would fail in them. The foreign keys are added WITH CHECK and then
            // enabled, so they are trusted. RequiredAuthentication and its History copy are NOT
            // NULL with no default, so every insert must supply them. DisplayName and
            // DisplayNameHistory are stored unencrypted. Both add procedures return the new Id
            // through @Id from SCOPE_IDENTITY().
            Execute.Sql(@"--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'ServicePAMShadowGroup')
BEGIN
	/****** Object:  Table [dbo].[ServicePAMShadowGroup]    Script Date: 9/27/2021 12:01:41 AM ******/
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[ServicePAMShadowGroup](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[ServiceId] [int] NOT NULL,
		[DisplayName] [nvarchar](256) NOT NULL,
		[ShadowGroup] [nvarchar](max) NOT NULL,
		[RequiredAuthentication] [bit] NOT NULL,
	 CONSTRAINT [PK_ServicePAMShadowGroup] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[ServicePAMShadowGroup]  WITH CHECK ADD  CONSTRAINT [FK_ServicePAMShadowGroup_Services] FOREIGN KEY([ServiceId])
	REFERENCES [dbo].[Services] ([ServiceID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[ServicePAMShadowGroup] CHECK CONSTRAINT [FK_ServicePAMShadowGroup_Services]
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetServicePAMShadowGroup')
DROP PROCEDURE [dbo].[GetServicePAMShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetServicePAMShadowGroup]
(
	@ServiceId int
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
	WHERE [ServiceId] = @ServiceId
	ORDER BY DisplayName ASC

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddServicePAMShadowGroup')
DROP PROCEDURE [dbo].[AddServicePAMShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddServicePAMShadowGroup]
(
	@ServiceId int,
    @DisplayName nvarchar(256),
    @ShadowGroup nvarchar(max),
    @RequiredAuthentication bit,
	@Id INT OUTPUT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	INSERT INTO [dbo].[ServicePAMShadowGroup]
    (
		[ServiceId]
		,[DisplayName]
		,[ShadowGroup]
		,[RequiredAuthentication]
	)
    VALUES
    (
		@ServiceId
		,@DisplayName
		,dbo.NewFieldEncrypt(@ShadowGroup)
		,@RequiredAuthentication
	)

	SET @ID = SCOPE_IDENTITY()

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateServicePAMShadowGroup')
DROP PROCEDURE [dbo].[UpdateServicePAMShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateServicePAMShadowGroup]
(
	@Id int,
	@ServiceId int,
    @DisplayName nvarchar(256),
    @ShadowGroup nvarchar(max),
    @RequiredAuthentication bit
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[ServicePAMShadowGroup]
    SET [ServiceId] = @ServiceId
		,[DisplayName] = @DisplayName
		,[ShadowGroup] = dbo.NewFieldEncrypt(@ShadowGroup)
		,[RequiredAuthentication] = @RequiredAuthentication
	WHERE [Id] = @Id

	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteServicePAMShadowGroup')
DROP PROCEDURE [dbo].[DeleteServicePAMShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteServicePAMShadowGroup]
(
	@Id int
)
AS
BEGIN
	DELETE FROM [dbo].[ServicePAMShadowGroup]
	WHERE [Id] = @Id
END
GO

--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'PAMRequestShadowGroup')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[PAMRequestShadowGroup](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[PAMRequestId] [int] NOT NULL,
		[GroupId] [int] NOT NULL,
		[DisplayNameHistory] [nvarchar](256) NOT NULL,
		[ShadowGroupHistory] [nvarchar](max) NOT NULL,
		[RequiredAuthenticationHistory] [bit] NOT NULL
	 CONSTRAINT [PK_PAMRequestShadowGroup] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]


	ALTER TABLE [dbo].[PAMRequestShadowGroup]  WITH CHECK ADD  CONSTRAINT [FK_PAMRequestShadowGroup_PrivilegedAccessManagementRequest] FOREIGN KEY([PAMRequestId])
	REFERENCES [dbo].[PrivilegedAccessManagementRequest] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PAMRequestShadowGroup] CHECK CONSTRAINT [FK_PAMRequestShadowGroup_PrivilegedAccessManagementRequest]
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPAMRequestShadowGroup')
DROP PROCEDURE [dbo].[AddPAMRequestShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddPAMRequestShadowGroup]
(
	@PAMRequestId int,
	@GroupId int,
    @DisplayNameHistory nvarchar(256),
    @ShadowGroupHistory nvarchar(max),
    @RequiredAuthenticationHistory bit,
	@Id INT OUTPUT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	
	INSERT INTO [dbo].[PAMRequestShadowGroup]
	(
		[PAMRequestId]
		,[GroupId]
		,[DisplayNameHistory]
		,[ShadowGroupHistory]
		,[RequiredAuthenticationHistory]
	)
	VALUES
	(
		@PAMRequestId
		,@GroupId
		,@DisplayNameHistory
		,dbo.NewFieldEncrypt(@ShadowGroupHistory)
		,@RequiredAuthenticationHistory
	)

	SET @ID = SCOPE_IDENTITY()
	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPAMRequestShadowGroup')
DROP PROCEDURE [dbo].[GetPAMRequestShadowGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetPAMRequestShadowGroup]
(
	@PAMRequestId int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT [Id]
      ,[PAMRequestId]
      ,[GroupId]
      ,[DisplayNameHistory]
      ,dbo.CYNEDEXDecryptString([ShadowGroupHistory]) AS [ShadowGroupHistory]
      ,[RequiredAuthenticationHistory]
	FROM [dbo].[PAMRequestShadowGroup]
	WHERE [PAMRequestId] = @PAMRequestId

	EXEC CloseCYNEDEXKey
END
GO");
        }

        public override void Down()
        {
            // Rollback is not supported, so migrating down past 3161 throws and both tables and
            // all six procedures stay in place.
            throw new NotSupportedException();
        }
    }
}
