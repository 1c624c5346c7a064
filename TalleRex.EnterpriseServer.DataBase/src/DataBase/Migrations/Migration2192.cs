/*
 * Widens the IPAddresses ExternalIP and InternalIP columns to 50 characters. It then recreates
 * AddIPAddress and UpdateIPAddress with parameters of the same width, so longer addresses are
 * stored whole.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Runs once as version 2192, after 2191.
    /// </summary>
    [Migration(2192, "#1549: IP Address fix")]
	public class Migration2192 : Migration
    {
		public override void Up()
		{
			// A column is altered only while its length is exactly 24, which makes a rerun
			// harmless. The procedures are dropped and created again rather than altered. SQL
			// Server silently cuts a varchar(24) parameter to 24 characters, so a 40-character
			// value would be lost before the INSERT or UPDATE. Both procedures store a ServerID of
			// 0 as NULL. AddIPAddress returns the new row's identity through @AddressID. The
			// ANSI_NULLS and QUOTED_IDENTIFIER settings are saved with each procedure when it is
			// created.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns  
        WHERE TABLE_NAME = 'IPAddresses' AND COLUMN_NAME='ExternalIP' AND CHARACTER_MAXIMUM_LENGTH=24)
ALTER TABLE IPAddresses ALTER COLUMN ExternalIP varchar(50)

IF EXISTS (SELECT * FROM information_schema.columns  
        WHERE TABLE_NAME = 'IPAddresses' AND COLUMN_NAME='InternalIP' AND CHARACTER_MAXIMUM_LENGTH=24)
ALTER TABLE IPAddresses ALTER COLUMN InternalIP varchar(50)

GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddIPAddress')
    DROP PROCEDURE [dbo].[AddIPAddress]
GO

/****** Object:  StoredProcedure [dbo].[AddIPAddress]    Script Date: 2/7/2020 11:56:13 PM ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[AddIPAddress]
(
	@AddressID int OUTPUT,
	@ServerID int,
	@ExternalIP varchar(50),
	@InternalIP varchar(50),
	@PoolID int,
	@SubnetMask varchar(15),
	@DefaultGateway varchar(15),
	@Comments ntext
)
AS
BEGIN
	IF @ServerID = 0
	SET @ServerID = NULL

	INSERT INTO IPAddresses (ServerID, ExternalIP, InternalIP, PoolID, SubnetMask, DefaultGateway, Comments)
	VALUES (@ServerID, @ExternalIP, @InternalIP, @PoolID, @SubnetMask, @DefaultGateway, @Comments)

	SET @AddressID = SCOPE_IDENTITY()

	RETURN
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateIPAddress')
    DROP PROCEDURE [dbo].[UpdateIPAddress]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER OFF
GO

CREATE PROCEDURE [dbo].[UpdateIPAddress]
(
	@AddressID int,
	@ServerID int,
	@ExternalIP varchar(50),
	@InternalIP varchar(50),
	@PoolID int,
	@SubnetMask varchar(15),
	@DefaultGateway varchar(15),
	@Comments ntext
)
AS
BEGIN
	IF @ServerID = 0
	SET @ServerID = NULL

	UPDATE IPAddresses SET
		ExternalIP = @ExternalIP,
		InternalIP = @InternalIP,
		ServerID = @ServerID,
		PoolID = @PoolID,
		SubnetMask = @SubnetMask,
		DefaultGateway = @DefaultGateway,
		Comments = @Comments
	WHERE AddressID = @AddressID

	RETURN
END
GO");
		}

		/// <summary>
		/// Down does nothing, so the columns stay at 50 characters after a rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
