/*
 * Removes the AddExchangeAccountEmailAddress stored procedure. DROP PROCEDURE IF EXISTS lets Up
 * succeed even when the procedure is already gone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4781, "Drop AddExchangeAccountEmailAddress stored procedure — replaced by EF implementation with skipEmailExistsCheck support")]
	public class Migration4781 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"DROP PROCEDURE IF EXISTS [dbo].[AddExchangeAccountEmailAddress]");
		}

		/// <summary>
		/// Down recreates the procedure. It checks ExchangeAccountEmailAddresses for the address
		/// among accounts whose AccountType is neither 11 nor 2, and raises a severity-16
		/// 'EmailAddress already exists' error on a match before its INSERT of the AccountID and
		/// address pair.
		/// </summary>
		public override void Down()
		{
			Execute.Sql(@"
            CREATE PROCEDURE [dbo].[AddExchangeAccountEmailAddress]
            (
                @AccountID int,
                @EmailAddress nvarchar(300)
            )
            AS
            BEGIN
                IF EXISTS(
                    SELECT * FROM [dbo].[ExchangeAccountEmailAddresses] AS eaa
                    LEFT JOIN [dbo].[ExchangeAccounts] AS EA ON eaa.AccountID = EA.AccountID
                    WHERE eaa.EmailAddress = @EmailAddress AND EA.AccountType <> 11 AND EA.AccountType <> 2)
                    RAISERROR('EmailAddress already exists', 16, 1)

                INSERT INTO ExchangeAccountEmailAddresses (AccountID, EmailAddress)
                VALUES (@AccountID, @EmailAddress)
            END");
		}
	}
}
