/*
 * Creates storage for transport rule records tied to service items: one table and five stored
 * procedures to add, list, update, toggle and remove them. The whole job is a single SQL script
 * run by Up. The script first drops any table or procedure with the same name, so it can run on a
 * database that already has them. Rules are found by ItemID when listing and by IdentityGuid when
 * changing or deleting.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number 2148 sets where this migration runs among the others; the runner applies
    /// Up once and records the version.
    /// </summary>
    [Migration(2148, "#1075. Exchange Online - Add Transport Rules. Add functionality for store rules info")]
    public class Migration2148 : Migration
    {
        public override void Up()
        {
            // Dropping the table first throws away any rows already stored. The foreign key with
            // ON DELETE CASCADE deletes an item's rules when its ServiceItems row is deleted.
            // GetExchangeTransportRule returns every row when @ItemId is NULL and otherwise only
            // that item's rules. IdentityGuid has no unique constraint, so Remove and both Update
            // procedures act on every row that shares the GUID. UpdateExchangeTransportRule
            // rewrites ItemID, Name, Priority and Enabled but never the GUID. CREATE PROCEDURE
            // must start its own batch, which is why GO lines come before each one.
            Execute.Sql(@"IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES
           WHERE TABLE_NAME = N'ExchangeTransportRule')
BEGIN
	DROP TABLE ExchangeTransportRule
END

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE TABLE [dbo].[ExchangeTransportRule](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[ItemID] [int] NOT NULL,
	[IdentityGuid] [uniqueidentifier] NOT NULL,
	[Name] [nvarchar](512) NOT NULL,
	[Priority] [int] NOT NULL,
	[Enabled] [bit] NOT NULL,
 CONSTRAINT [PK_ExchangeTransportRule] PRIMARY KEY CLUSTERED 
(
	[Id] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
GO

ALTER TABLE [dbo].[ExchangeTransportRule]  WITH CHECK ADD  CONSTRAINT [FK_ExchangeTransportRule_ServiceItems] FOREIGN KEY([ItemID])
REFERENCES [dbo].[ServiceItems] ([ItemID])
ON DELETE CASCADE
GO

ALTER TABLE [dbo].[ExchangeTransportRule] CHECK CONSTRAINT [FK_ExchangeTransportRule_ServiceItems]
GO




IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddExchangeTransportRule')
DROP PROCEDURE AddExchangeTransportRule
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AddExchangeTransportRule]
(
	@ItemId int,
	@IdentityGuid uniqueidentifier,
	@Name nvarchar(512),
	@Priority int,
	@Enabled bit
)
AS
BEGIN
	SET NOCOUNT ON;

	INSERT INTO [dbo].[ExchangeTransportRule]
           ([ItemID]
           ,[IdentityGuid]
		   ,[Name]
		   ,[Priority]
		   ,[Enabled])
    VALUES
        (@ItemId
        ,@IdentityGuid
		,@Name
		,@Priority
		,@Enabled)

END
GO



IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetExchangeTransportRule')
DROP PROCEDURE GetExchangeTransportRule
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetExchangeTransportRule]
(
	@ItemId int
)
AS
BEGIN
	SET NOCOUNT ON;

	SELECT * FROM ExchangeTransportRule
	WHERE (@ItemId IS NULL OR ItemID = @ItemId)
END
GO



IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'RemoveExchangeTransportRule')
DROP PROCEDURE RemoveExchangeTransportRule
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[RemoveExchangeTransportRule]
(
	@IdentityGuid uniqueidentifier
)
AS

BEGIN
	SET NOCOUNT ON;

    DELETE FROM ExchangeTransportRule
	WHERE IdentityGuid = @IdentityGuid
END
GO




IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateExchangeTransportRule')
DROP PROCEDURE UpdateExchangeTransportRule
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdateExchangeTransportRule]
(
	@ItemId int,
	@IdentityGuid uniqueidentifier,
	@Name nvarchar(512),
	@Priority int,
	@Enabled bit
)
AS
BEGIN
	SET NOCOUNT ON;

	UPDATE [dbo].[ExchangeTransportRule]
	SET 
		[ItemId] = @ItemId,
		[Name] = @Name,
		[Priority] = @Priority,
		[Enabled] = @Enabled
	WHERE IdentityGuid = @IdentityGuid
END
GO




IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateExchangeTransportRuleEnabledFieldOnly')
DROP PROCEDURE UpdateExchangeTransportRuleEnabledFieldOnly
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdateExchangeTransportRuleEnabledFieldOnly]
(
	@IdentityGuid uniqueidentifier,
	@Enabled bit
)
AS
BEGIN
	SET NOCOUNT ON;

	UPDATE [dbo].[ExchangeTransportRule]
	SET 
		[Enabled] = @Enabled
	WHERE IdentityGuid = @IdentityGuid
END");
        }

        /// <summary>
        /// Makes no changes, so migrating back below version 2148 leaves the table and its
        /// procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
