/*
 * Redefines UpdateWhoisDomainInfo as two updates. The first writes every WHOIS field to the row
 * given by @DomainID, without any check. The second copies expiration date and registrar to other
 * rows that carry the caller-supplied @DomainName, guarded by a change check. Matching uses the
 * parameter, not the name stored on the primary row. Creation date, last-update date and refresh
 * time are written to the primary row only.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

/// <summary>
/// Alters UpdateWhoisDomainInfo so that the primary domain record is updated with all
/// WHOIS fields, and ExpirationDate and RegistrarName are propagated to other Domains rows
/// that represent the same registered domain (same DomainName, not IsSubDomain, no WebSiteID).
/// The change-detection guard prevents unnecessary writes when nothing changed.
/// </summary>
[Migration(4767, "UpdateWhoisDomainInfo: propagate ExpirationDate and RegistrarName to exact-match domain rows " +
                 "(IsSubDomain=0, WebSiteID IS NULL) in other packages")]
public class Migration4767 : Migration
{
    /// <summary>
    /// The procedure must already exist, because ALTER PROCEDURE fails when it does not.
    /// </summary>
    public override void Up()
    {
        // Example: rows 10 and 22 are both named example.com, and row 22 has IsSubDomain 0,
        // WebSiteID NULL and ExpirationDate NULL. Calling with @DomainID 10 and a date writes that
        // date to row 22. A second identical call matches nothing in the propagation update. A row
        // with a WebSiteID, or a subdomain row, keeps its values, and a NULL @DomainName updates
        // row 10 alone.
        Execute.Sql(@"
            ALTER PROCEDURE [dbo].[UpdateWhoisDomainInfo]
            (
                @DomainID               INT,
                @DomainName             NVARCHAR(255),
                @DomainCreationDate     DATETIME,
                @DomainExpirationDate   DATETIME,
                @DomainLastUpdateDate   DATETIME,
                @DomainRegistrarName    NVARCHAR(MAX),
                @WhoisLastRefreshedDate DATETIME
            )
            AS
            BEGIN
                -- Update all fields for the primary domain record
                UPDATE [dbo].[Domains]
                SET [CreationDate]          = @DomainCreationDate,
                    [ExpirationDate]        = @DomainExpirationDate,
                    [LastUpdateDate]        = @DomainLastUpdateDate,
                    [RegistrarName]         = @DomainRegistrarName,
                    [WhoisLastRefreshedDate] = @WhoisLastRefreshedDate
                WHERE [DomainID] = @DomainID

                -- Propagate ExpirationDate and RegistrarName to other Domains rows that
                -- represent the same registered domain (exact name match) in a different
                -- package, but only for actual domain records — not subdomains and not
                -- rows that are linked to a website (IIS pointer / hosting row).
                -- Only fires when at least one value has actually changed.
                IF @DomainName IS NOT NULL
                BEGIN
                    UPDATE [dbo].[Domains]
                    SET [ExpirationDate] = @DomainExpirationDate,
                        [RegistrarName]  = @DomainRegistrarName
                    WHERE [DomainID]    != @DomainID
                      AND [DomainName]   = @DomainName
                      AND [IsSubDomain]  = 0
                      AND [WebSiteID]    IS NULL
                      -- Only update rows where at least one value has actually changed.
                      -- Explicit NULL checks are used because in SQL Server a plain != comparison
                      -- involving NULL always yields NULL (unknown) rather than TRUE, so two NULL
                      -- values would never be considered equal and the update would fire incorrectly.
                      AND (
                              ([ExpirationDate] IS NULL     AND @DomainExpirationDate IS NOT NULL)
                           OR ([ExpirationDate] IS NOT NULL AND @DomainExpirationDate IS NULL)
                           OR ([ExpirationDate] IS NOT NULL AND [ExpirationDate] != @DomainExpirationDate)
                           OR ([RegistrarName]  IS NULL     AND @DomainRegistrarName  IS NOT NULL)
                           OR ([RegistrarName]  IS NOT NULL AND @DomainRegistrarName  IS NULL)
                           OR ([RegistrarName]  IS NOT NULL AND [RegistrarName]  != @DomainRegistrarName)
                          )
                END
            END
            ");
    }

    /// <summary>
    /// Down is empty, so rolling back leaves the new procedure body in place.
    /// </summary>
    public override void Down()
    {
    }
}
