/*
 * Adds a nullable LastSendDate column to AccessTokens and alters three token procedures around it:
 * AddAccessToken stamps it with the current time on insert, SetAccessTokenSmsResponse refreshes it
 * whenever it stores an SMS response, and GetAccessTokenByAccessToken returns it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(33, "Access Token Last Send")]
public class Migration0033 : Migration
{
    public override void Up()
    {
        // The column has to exist before the procedures that name it are altered, so this
        // expression comes first; existing tokens keep NULL because nothing backfills them.
        Alter.Table("AccessTokens")
            .AddColumn("LastSendDate")
            .AsDateTime()
            .Nullable();

        // GetAccessTokenByAccessToken still deletes expired tokens before reading and returns only
        // unexpired tokens of the requested type.
        Execute.Sql(@"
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
    }
}
