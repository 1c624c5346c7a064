/*
 * Adds a nullable LastSendDate column to AccessTokens and alters three token procedures around it.
 * AddAccessToken stamps LastSendDate with getdate() on insert. SetAccessTokenSmsResponse refreshes
 * it when it stores the encrypted SMS response. GetAccessTokenByAccessToken returns it.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(33, "Access Token Last Send")]
	public class Migration0033 : Migration
	{
		public override void Up()
		{
			// The column is nullable, so existing tokens keep NULL until a later send updates
			// them.
			this.Alter.Table("AccessTokens").AddColumn("LastSendDate").AsDateTime().Nullable();

			// GetAccessTokenByAccessToken first deletes expired tokens, then returns only an
			// unexpired token that matches both the GUID and @TokenType. AddAccessToken hands the
			// new row's ID back through @TokenID from SCOPE_IDENTITY.
			this.Execute.Sql(@"
ALTER PROCEDURE [dbo].[AddAccessToken]
(
	@TokenID INT OUTPUT,
	@AccessToken UNIQUEIDENTIFIER,
	@ExpirationDate DATETIME,
	@AccountID INT,
	@ItemID INT,
	@TokenType INT,
	@SendTo NVARCHAR(300)
)
AS
INSERT INTO AccessTokens
(
	AccessTokenGuid,
	ExpirationDate,
    LastSendDate,
	AccountID,
	ItemID,
	TokenType,
	SendTo
)
VALUES
(
	@AccessToken,
	@ExpirationDate,
    getdate(),
	@AccountID,
	@ItemID,
	@TokenType,
	@SendTo
)

SET @TokenID = SCOPE_IDENTITY()

RETURN
GO

ALTER PROCEDURE [dbo].[GetAccessTokenByAccessToken]
(
	@AccessToken UNIQUEIDENTIFIER,
	@TokenType INT
)
AS

EXEC OpenCYNEDEXKey

EXEC DeleteExpiredAccessTokenTokens

SELECT 
	ID ,
	AccessTokenGuid,
	ExpirationDate,
    LastSendDate,
	AccountID,
	ItemID,
	TokenType,
	SmsResponse = dbo.NewFieldDecrypt(SmsResponse),
	SendTo
	FROM AccessTokens 
	Where AccessTokenGuid = @AccessToken AND ExpirationDate > getdate() AND TokenType = @TokenType
	
EXEC CloseCYNEDEXKey
GO

ALTER PROCEDURE [dbo].[SetAccessTokenSmsResponse]
(
	@AccessToken UNIQUEIDENTIFIER,
	@SmsResponse varchar(100)
)
AS
EXEC OpenCYNEDEXKey

UPDATE [dbo].[AccessTokens] SET [SmsResponse] = dbo.NewFieldEncrypt(@SmsResponse), [LastSendDate] = getdate() WHERE [AccessTokenGuid] = @AccessToken

EXEC CloseCYNEDEXKey
RETURN
GO
");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
