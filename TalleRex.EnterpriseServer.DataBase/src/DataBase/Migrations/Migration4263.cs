/*
 * Widens UserSettings.SettingsName to nvarchar 60, which fits the 53-character name this migration
 * writes, and renames one setting to that name. It then redefines GetUserSettings with a matching
 * nvarchar(60) parameter.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4263, "#11931: Rename DomainEnableAutoRenewLetterCustomerLevel setting name")]
    public class Migration4263 : Migration
    {
        public override void Up()
        {
            // SettingsName is part of the primary key. The key is therefore dropped before the
            // column is altered and recreated afterwards on the same three columns.
            Delete.PrimaryKey("PK_UserSettings").FromTable("UserSettings");

            Alter.Table("UserSettings")
                .AlterColumn("SettingsName")
                .AsString(60)
                .NotNullable();

            Execute.Sql(@"
UPDATE [dbo].[UserSettings]
SET [SettingsName] = 'DomainExpiringNotificationDisabledLetterCustomerLevel'
WHERE [SettingsName] = 'DomainEnableAutoRenewLetterCustomerLevel';
            ");
            Create.PrimaryKey("PK_UserSettings")
                .OnTable("UserSettings")
                .Columns("SettingsName", "UserID", "PropertyName");

            // After the rights check, the procedure walks up the Users.OwnerID chain from @UserID.
            // It returns the rows of the first user that has any property under @SettingsName. For
            // example, if user 5 has none and its owner 2 does, user 2's rows come back with
            // UserID 2. If no user up to the top owner has any, no row set is returned.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetUserSettings]
(
	@ActorID int,
	@UserID int,
	@SettingsName nvarchar(60)
)
AS

-- check rights
IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
BEGIN
RAISERROR('You are not allowed to access this account', 16, 1)
RETURN
END

-- find which parent package has overriden NS
DECLARE @ParentUserID int, @TmpUserID int
SET @TmpUserID = @UserID

WHILE 10 = 10
BEGIN

	IF EXISTS
	(
		SELECT PropertyName FROM UserSettings
		WHERE SettingsName = @SettingsName AND UserID = @TmpUserID
	)
	BEGIN
		SELECT
			UserID,
			PropertyName,
			PropertyValue
		FROM
			UserSettings
		WHERE
			UserID = @TmpUserID AND
			SettingsName = @SettingsName

		BREAK
	END

	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
	BREAK

	SET @TmpUserID = @ParentUserID
END

RETURN
            ");
        }

        public override void Down()
        {
        }
    }
}
