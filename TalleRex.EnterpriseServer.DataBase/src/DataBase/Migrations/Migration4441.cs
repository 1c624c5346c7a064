/*
 * Lets email signatures carry an account link and a users-enabled flag, and adds an
 * AutoSignatureEnabled flag to Exchange accounts. One script first adds the nullable columns, each
 * behind an existence check. It then drops and recreates the add, update and get-by-id signature
 * procedures so that they read and write AccountId and UsersEnabled.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4441, "#12228 - [Organization > Excange Online] Implement multi-signature feature")]
    public class Migration4441 : Migration
    {
        public override void Up()
        {
            // The column batches run before the procedures because the recreated procedures name
            // AccountId and UsersEnabled. Dropping and then creating, rather than altering, works
            // whether or not a procedure already exists. The new columns are nullable, so existing
            // rows hold NULL in them. UpdateEmailSignature overwrites every column of the row with
            // the given ID, so callers must pass the current values of fields they do not mean to
            // change. GetEmailSignatureById returns at most one row because of TOP 1.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'AutoSignatureEnabled' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts] ADD [AutoSignatureEnabled] BIT NULL
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE Name = N'AccountId' AND Object_ID = Object_ID(N'EmailSignatures'))
BEGIN
    ALTER TABLE EmailSignatures ADD AccountId INT NULL, UsersEnabled BIT NULL;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateEmailSignature')
DROP PROCEDURE UpdateEmailSignature
GO
CREATE PROCEDURE [dbo].[UpdateEmailSignature]
(
	@ID INT,
	@Name NVARCHAR(255),
	@Html NVARCHAR(MAX),
	@Text NVARCHAR(MAX),
    @QrCodeFields NVARCHAR(500),
    @QrCodeSize INT,
    @QrCodeColor NVARCHAR(7),
    @QrCodeSecondaryColor NVARCHAR(7),
    @QrCodeTransparent BIT,
    @AccountId INT,
    @UsersEnabled BIT
)
AS
UPDATE EmailSignatures
SET
	Name = @Name,
	Html = @Html,
	Text = @Text,
    QrCodeFields = @QrCodeFields,
    QrCodeSize = @QrCodeSize,
    QrCodeColor = @QrCodeColor,
    QrCodeSecondaryColor = @QrCodeSecondaryColor,
    QrCodeTransparent = @QrCodeTransparent,
    AccountId = @AccountId,
    UsersEnabled = @UsersEnabled
WHERE ID = @ID
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddEmailSignature')
DROP PROCEDURE AddEmailSignature
GO
CREATE PROCEDURE [dbo].[AddEmailSignature]
(
	@ItemID INT,
	@Name NVARCHAR(255),
	@Html NVARCHAR(MAX),
	@Text NVARCHAR(MAX),
    @QrCodeFields NVARCHAR(500),
    @QrCodeSize INT,
    @QrCodeColor NVARCHAR(7),
    @QrCodeSecondaryColor NVARCHAR(7),
    @QrCodeTransparent BIT,
    @AccountId INT,
    @UsersEnabled BIT
)
AS
INSERT INTO EmailSignatures
(
	ItemID,
	Name,
	Html,
	Text,
    QrCodeFields,
    QrCodeSize,
    QrCodeColor,
    QrCodeSecondaryColor,
    QrCodeTransparent,
    AccountId,
    UsersEnabled
)
VALUES
(
	@ItemID,
	@Name,
	@Html,
	@Text,
    @QrCodeFields,
    @QrCodeSize,
    @QrCodeColor,
    @QrCodeSecondaryColor,
    @QrCodeTransparent,
    @AccountId,
    @UsersEnabled
)
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEmailSignatureById')
DROP PROCEDURE GetEmailSignatureById
GO
CREATE PROCEDURE [dbo].[GetEmailSignatureById]
(
	@ID  int
)
AS
SELECT TOP 1
	[ID],
	[ItemID],
	[Name],
	[Html],
	[Text],
    [QrCodeFields],
    [QrCodeSize],
    [QrCodeColor],
    [QrCodeSecondaryColor],
    [QrCodeTransparent],
    [AccountId],
    [UsersEnabled]
FROM EmailSignatures
WHERE [ID] = @ID
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
