/*
 * Data migration that writes one fixed thank-you text into two message properties of the domain
 * expiration settings.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// ReSharper disable once IdentifierTypo
[Migration(4371, "#11938. Change DomainExpirationSettings messages")]
public class Migration4371:Migration
{
    public override void Up()
    {
        // Every row with either property name is overwritten whatever its current text, for all
        // users, since no UserID filter is applied; rerunning writes the same text again.
        Execute.Sql(@"
                UPDATE UserSettings 
                SET PropertyValue = 'Thank you! You will no longer get Expiration Notifications for this domain until Next Expiration Period.'
                WHERE SettingsName = 'DomainExpirationSettings' 
                AND PropertyName IN (
                    'LinkDomainIsOnAutoRenewThankYouMessage', 
                    'LinkNoLongerAutoRenewLetItExpireThankYouMessage'
                );
            ");
    }

    public override void Down()
    {
    }
}
