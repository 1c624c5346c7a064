/*
 * Recreates the two CYNEDEX string encryption functions, which turn text into base64 ciphertext
 * using the CYNEDEXSymmetricKey. The short form encrypts with ENCRYPTBYKEY. The big form converts
 * the text to bytes and passes them to CYNEDEXEncryptBigData. Both then convert the resulting
 * bytes to base64 through an XML value call.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2188, "#1566 SQL Express 2019 support")]
    public class Migration2188 : Migration
    {
        public override void Up()
        {
            // The bytes reach xs:base64Binary through sql:column on a one-row derived table rather
            // than through the commented-out sql:variable form. Each function is dropped in its
            // own batch first, since CREATE FUNCTION must begin a batch. The key must already be
            // open, or ENCRYPTBYKEY returns NULL.
            Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.objects WHERE type IN ('FN', 'IF', 'TF') AND name = 'CYNEDEXEncryptString') 
DROP FUNCTION CYNEDEXEncryptString
GO
CREATE FUNCTION dbo.CYNEDEXEncryptString(@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	DECLARE @encryptedBytes VARBINARY(MAX)
	SET @encryptedBytes = ENCRYPTBYKEY(KEY_GUID('CYNEDEXSymmetricKey'), @Str)
	
	DECLARE @base64Str NVARCHAR(MAX)
	--SET @base64Str = CAST(N'' AS xml).value('xs:base64Binary(sql:variable(""@encryptedBytes""))', 'NVARCHAR(MAX)') 
    SELECT @base64Str = CAST(N'' AS xml).value('xs:base64Binary(sql:column(""Base64Column""))', 'NVARCHAR(MAX)') 
    FROM (SELECT @encryptedBytes as Base64Column) A

    RETURN @base64Str
    END
GO 


IF EXISTS (SELECT * FROM sys.objects WHERE type IN ('FN', 'IF', 'TF') AND name = 'CYNEDEXEncryptBigString') 
DROP FUNCTION CYNEDEXEncryptBigString
GO
CREATE FUNCTION dbo.CYNEDEXEncryptBigString(@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
    BEGIN
DECLARE @encryptedBytes VARBINARY(MAX)
DECLARE @StrBytes VARBINARY(MAX) = convert(varbinary(max), @Str)
SET @encryptedBytes = dbo.CYNEDEXEncryptBigData(KEY_GUID('CYNEDEXSymmetricKey'), @StrBytes)

DECLARE @base64Str NVARCHAR(MAX)
    --SET @base64Str = CAST(N'' AS xml).value('xs:base64Binary(sql:variable(""@encryptedBytes""))', 'NVARCHAR(MAX)')
SELECT @base64Str = CAST(N'' AS xml).value('xs:base64Binary(sql:column(""Base64Column""))', 'NVARCHAR(MAX)') 
FROM (SELECT @encryptedBytes as Base64Column) A 

    RETURN @base64Str
    END
GO 
");
        }

        public override void Down()
        {
        }
    }
}
