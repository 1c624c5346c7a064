/*
 * Recreates GetAllSslCertificatesToRenew, dropping any existing copy first, to list certificates
 * near expiry with their encrypted columns decrypted between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2051, "ALTER TABLE EcSubscriptions")]
    public class Migration2051 : Migration
    {
        public override void Up()
        {
            // With @DaysBeforeExpiry 30, a certificate 29 days from expiry matches and one 30 days
            // away does not. Expired ones give a negative DATEDIFF and also match.
            // @OnlyLetsEncrypt 0 keeps every certificate, and the JOIN drops certificates with no
            // ServiceItems row.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAllSslCertificatesToRenew')
DROP PROCEDURE GetAllSslCertificatesToRenew
GO

CREATE PROCEDURE [dbo].GetAllSslCertificatesToRenew
(
	@DaysBeforeExpiry int,
	@OnlyLetsEncrypt bit
)
AS
EXEC OpenCYNEDEXKey

SELECT	[ID], [UserID], [SiteID], [FriendlyName], [Hostname], [DistinguishedName], [CSR] = dbo.NewFieldDecrypt(CSR),
 [CSRLength], [Certificate] = dbo.NewFieldDecrypt(Certificate), [Hash] = dbo.NewFieldDecrypt(Hash), [Installed], [IsRenewal], [ValidFrom], [ExpiryDate], 
 [SerialNumber] = dbo.NewFieldDecrypt(SerialNumber), [PreviousId], [IsLetsEncryptCertificate], [SAN] = dbo.NewFieldDecrypt(SAN)
FROM	[dbo].[SSLCertificates]
JOIN ServiceItems ON ServiceItems.ItemID=SSLCertificates.SiteID
WHERE	DATEDIFF(day, getdate(), ExpiryDate) < @DaysBeforeExpiry AND (@OnlyLetsEncrypt = IsLetsEncryptCertificate OR @OnlyLetsEncrypt = 0)

EXEC CloseCYNEDEXKey
GO
");
        }

        public override void Down()
        {
        }
    }
}
