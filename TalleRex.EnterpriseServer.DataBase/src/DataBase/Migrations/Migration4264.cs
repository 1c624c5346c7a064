/*
 * Redefines UpdateUserSettings, which replaces every property of one settings name for a user with
 * the properties parsed from an XML document. It also renames a setting stored as
 * 'GoogleDomainSharedContactsSyncTaskLetterCustomerLe' to the form ending in 'Level'.
 */
using FluentMigrator;
using FluentMigrator.Expressions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4264, "#12138: Changes do not apply to the mail template Fix")]
    public class Migration4264 : Migration
    {
        public override void Up()
        {
            // The delete and the insert run in one transaction, so they commit together. OPENXML
            // with flag 1 reads attributes. Each /properties/property element supplies its name
            // and value attributes, so an element with name Color and value Red becomes a row with
            // PropertyName Color. Names are read as nvarchar(50). An XML with no property elements
            // leaves the user with no rows under that settings name. The parsed document is
            // removed before the commit.
            Execute.Sql(@"
                ALTER PROCEDURE [dbo].[UpdateUserSettings]
                (
                @ActorID int,
                @UserID int,
                @SettingsName nvarchar(60),
                @Xml ntext
                )
                AS

                -- check rights
                IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
                BEGIN
                RAISERROR('You are not allowed to access this account', 16, 1)
                RETURN
                END

                -- delete old properties
                BEGIN TRAN
                DECLARE @idoc int
                --Create an internal representation of the Xml document.
                EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

                -- Execute a SELECT statement that uses the OPENXML rowset provider.
                DELETE FROM UserSettings
                WHERE UserID = @UserID AND SettingsName = @SettingsName

                INSERT INTO UserSettings
                (
                UserID,
                SettingsName,
                PropertyName,
                PropertyValue
                )
                SELECT
                @UserID,
                @SettingsName,
                PropertyName,
                PropertyValue
                FROM OPENXML(@idoc, '/properties/property',1) WITH
                (
                PropertyName nvarchar(50) '@name',
                PropertyValue ntext '@value'
                ) as PV

                -- remove document
                exec sp_xml_removedocument @idoc

                COMMIT TRAN

                RETURN
            ");

            Execute.Sql(@"
                UPDATE [dbo].[UserSettings]
                SET SettingsName = 'GoogleDomainSharedContactsSyncTaskLetterCustomerLevel'
                WHERE SettingsName = 'GoogleDomainSharedContactsSyncTaskLetterCustomerLe'
            ");
        }

        public override void Down()
        {
        }
    }
}
