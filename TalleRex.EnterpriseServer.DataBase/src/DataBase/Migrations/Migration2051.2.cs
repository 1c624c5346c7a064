/*
 * Recreates GetAllSslCertificatesToRenew, which returns certificates close to expiry with CSR,
 * Certificate, Hash, SerialNumber and SAN decrypted.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2051, "ALTER TABLE EcSubscriptions")]
    public class Migration2051 : Migration
    {
        public override void Up()
        {
            // Encrypted columns are decrypted between OpenCYNEDEXKey and CloseCYNEDEXKey, so both calls
            // must stay around the SELECT.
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
