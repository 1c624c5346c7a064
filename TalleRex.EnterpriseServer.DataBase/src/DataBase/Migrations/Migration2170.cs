/*
 * Adds an IsO365 flag to ExchangeTransportRule and recreates the get, add and update procedures so
 * that each one reads or writes the flag, which lets one table keep two separate groups of
 * transport rules.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(2170, "#1183: Exchange On Premise Transport Rules. Add IsO365 column")]
    public class Migration2170 : Migration
	{
        public override void Up()
		{
			// The column check lets the ALTER run again without error, and NOT NULL DEFAULT(1)
			// fills every existing row with 1. GetExchangeTransportRule now returns only rows
			// whose IsO365 matches the argument, so a caller asking for 0 never sees rows created
			// before this change. UpdateExchangeTransportRule finds the row by IdentityGuid and
			// can move it between the two groups.
			Execute.Sql(@"IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'IsO365' AND [object_id] = OBJECT_ID(N'ExchangeTransportRule'))
	BEGIN
		ALTER TABLE [dbo].ExchangeTransportRule ADD IsO365 bit NOT NULL DEFAULT(1) --all rules which exist already it's
	END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeTransportRule')
	DROP PROCEDURE GetExchangeTransportRule
GO

CREATE PROCEDURE [dbo].[GetExchangeTransportRule]
(
	@ItemId int,
	@IsO365 bit
)
AS
BEGIN
	SET NOCOUNT ON;

	SELECT * FROM ExchangeTransportRule
	WHERE ItemID = @ItemId 
		AND IsO365 = @IsO365
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddExchangeTransportRule')
	DROP PROCEDURE AddExchangeTransportRule
GO

CREATE PROCEDURE [dbo].[AddExchangeTransportRule]
(
	@ItemId int,
	@IdentityGuid uniqueidentifier,
	@Name nvarchar(512),
	@Priority int,
	@Enabled bit,
	@IsO365 bit
)
AS
BEGIN
	SET NOCOUNT ON;

	INSERT INTO [dbo].[ExchangeTransportRule]
           ([ItemID]
           ,[IdentityGuid]
		   ,[Name]
		   ,[Priority]
		   ,[Enabled]
		   ,[IsO365])
    VALUES
        (@ItemId
        ,@IdentityGuid
		,@Name
		,@Priority
		,@Enabled
		,@IsO365)

END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeTransportRule')
	DROP PROCEDURE UpdateExchangeTransportRule
GO

CREATE PROCEDURE [dbo].[UpdateExchangeTransportRule]
(
	@ItemId int,
	@IdentityGuid uniqueidentifier,
	@Name nvarchar(512),
	@Priority int,
	@Enabled bit,
	@IsO365 bit
)
AS
BEGIN
	SET NOCOUNT ON;

	UPDATE [dbo].[ExchangeTransportRule]
	SET 
		[ItemId] = @ItemId,
		[Name] = @Name,
		[Priority] = @Priority,
		[Enabled] = @Enabled,
		[IsO365] = @IsO365
	WHERE IdentityGuid = @IdentityGuid
END
GO");
        }

        /// <summary>
        /// Down is empty, so the column and the procedures stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
