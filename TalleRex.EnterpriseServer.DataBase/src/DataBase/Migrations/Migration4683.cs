/*
 * Redefines the GetDomainUsage table function, which lists what uses a given mail domain. It
 * covers accounts whose principal name ends in that domain, email addresses on that domain, and
 * SkypeForBusinessUsers rows whose SipAddress is on it. The three row sets are merged with UNION,
 * which also drops exact duplicate rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4683, "#14121 Add Check WebSite Availability Letter Template")]
    public class Migration4683 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
				ALTER FUNCTION [dbo].[GetDomainUsage](@DomainName nvarchar(100))
				RETURNS TABLE--@table TABLE (Value NVARCHAR(MAX))
				AS
				RETURN SELECT
					'ExchangeAccounts' as ObjectName,
						AccountID as ObjectID,
					AccountType as ObjectType,
						DisplayName as DisplayName,
					0 as OwnerID
				FROM
						ExchangeAccountsDecrypted
				WHERE
					UserPrincipalName LIKE '%@'+ @DomainName AND AccountType!=2 AND AccountType!=11
				UNION
				SELECT
					'ExchangeAccountEmailAddresses' as ObjectName,
					eam.AddressID as ObjectID,
					EA.AccountType as ObjectType,
					eam.EmailAddress as DisplayName,
					eam.AccountID as OwnerID
				FROM
					ExchangeAccountEmailAddresses as eam
				INNER JOIN
					ExchangeAccountsDecrypted EA
				ON
					EA.AccountID = eam.AccountID
				WHERE
					--(EA.PrimaryEmailAddressHash != dbo.CYNEDEXHash(LOWER(eam.EmailAddress)))
					--AND (EA.UserPrincipalNameHash != dbo.CYNEDEXHash(LOWER(eam.EmailAddress)))
					--AND
					(eam.EmailAddress LIKE '%@'+ @DomainName)
					AND EA.AccountType != 7 AND EA.AccountType != 11
				UNION
				SELECT
					'LyncUsers' as ObjectName,
					EA.AccountID as ObjectID,
					EA.AccountType as ObjectType,
					EA.DisplayName as DisplayName,
					0 as OwnerID
				FROM
					ExchangeAccountsDecrypted EA
				INNER JOIN
					SkypeForBusinessUsers ou
				ON
					EA.AccountID = ou.AccountID
				WHERE
					ou.SipAddress LIKE '%@'+ @DomainName
			");
        }

        public override void Down()
        {
        }
    }
}
