/*
 * Reapplies the same GetSystemSettings body as migration 3097, then replaces
 * GetAllExchangeAccounts so it takes a list of names as a table-valued parameter and returns the
 * matching Exchange accounts ordered by DisplayName. The StringList table type is created first,
 * and only when missing, because the recreated procedure's READONLY parameter depends on it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3098, "#3116: Optimize GetAllExchangeAccounts")]
	public class Migration3098 : Migration
	{
		public override void Up()
		{
			// An account matches when its SamAccountName or UserPrincipalName ends with a list
			// value under a case-insensitive collation: 'sales' matches 'emea-sales' but not
			// 'sales-emea', and % or _ inside a value act as LIKE wildcards. The left join keeps
			// accounts without a mailbox plan, with MailboxPlan NULL.
			Execute.Sql(@"ALTER PROCEDURE [dbo].[GetSystemSettings]
	@SettingsName nvarchar(50)
AS
BEGIN

	SET NOCOUNT ON;
	
	DECLARE @isEncrypted bit = CASE WHEN @SettingsName = 'TwilioSettings' OR @SettingsName = 'RecaptchaSettings' THEN 1 ELSE 0 END;

	IF (@isEncrypted = 1)
		EXEC OpenCYNEDEXKey;

    SELECT
		[PropertyName],
		[PropertyValue] = CASE WHEN @isEncrypted = 1 AND [PropertyName] in ('RechaptchaPrivateKey','RechaptchaPublicKey','TwilioAccountSid','TwilioAuthToken') 
							THEN dbo.NewFieldDecrypt(PropertyValue) ELSE PropertyValue END,
		PropertyValueInt
	FROM
		[dbo].[SystemSettings]
	WHERE
		[SettingsName] = @SettingsName;

	IF (@isEncrypted = 1)
		EXEC CloseCYNEDEXKey;
END
GO

IF (TYPE_ID('StringList') IS NULL)
BEGIN
	CREATE TYPE dbo.StringList	AS TABLE
	(
		Val NVARCHAR(max)
	);
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAllExchangeAccounts')
DROP PROCEDURE GetAllExchangeAccounts
GO

CREATE PROCEDURE [dbo].[GetAllExchangeAccounts]
@upns AS dbo.StringList READONLY
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.SamAccountName,
	E.ItemID
FROM
	ExchangeAccountsDecrypted  AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
JOIN @upns upn ON E.SamAccountName LIKE '%' + upn.Val COLLATE  Latin1_General_CI_AS OR E.UserPrincipalName LIKE '%' + upn.Val COLLATE  Latin1_General_CI_AS
ORDER BY DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
");
		}

		public override void Down()
		{
		}
	}
}
