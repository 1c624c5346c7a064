/*
 * Installs three objects for the data encryption key. CreateMasterKey creates the master key, a
 * certificate with a fixed subject and an AES-256 symmetric key protected by that certificate.
 * EncryptionCertificateNeedsReplacing compares the existing certificate's subject with the fixed
 * text under a binary collation, so a difference only in letter case also counts.
 * ReplaceEncryptionCertificate uses that check to swap in a certificate with the fixed subject
 * while keeping the same symmetric key. It proves the key works before changing anything, works
 * under an application lock inside one transaction, and checks afterwards that data encrypted
 * earlier still decrypts.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5020, "#18057: neutral certificate subject for the SQL encryption key; procedure that replaces the old certificate")]
    public class Migration5020 : Migration
    {
        /// <summary>
        /// GO lines separate batches, since each procedure and function must start its own.
        /// CreateMasterKey doubles single quotes in the password, so ab'c becomes ab''c and stays
        /// inside the literal of the dynamic SQL.
        /// </summary>
        public override void Up()
        {
            // ReplaceEncryptionCertificate raises an error and returns no result row when it is
            // called inside an open transaction. The probe is encrypted before the swap and
            // decrypted again after the key is reopened through the new certificate, which proves
            // it is still the same key. The temporary certificate keeps the key protected while
            // the old certificate is dropped. sp_getapplock waits up to 30000 ms, a negative
            // return means the lock was not granted, and the lock ends with the transaction. Any
            // error rolls back the changes and gives Result 2 with the message cut to 1000
            // characters. After TRY/CATCH the key is closed whether or not the swap worked.
            Execute.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

-- #18057: the certificate subject is readable metadata, so it is a fixed text and never the password
CREATE OR ALTER PROCEDURE [dbo].CreateMasterKey
(
	@Password NVARCHAR(MAX)
)
AS

DECLARE @sql NVARCHAR(MAX) = '
CREATE MASTER KEY ENCRYPTION BY PASSWORD = ''' + REPLACE(@Password, '''', '''''') + '''
CREATE CERTIFICATE CYNEDEXEncryptCert WITH SUBJECT = ''TalleRex data encryption'', EXPIRY_DATE = ''2116-1-1''
CREATE SYMMETRIC KEY CYNEDEXSymmetricKey WITH ALGORITHM = AES_256 ENCRYPTION BY CERTIFICATE CYNEDEXEncryptCert'

exec sp_executesql @sql

RETURN
GO

-- #18057: 1 while the encryption certificate has another subject than the fixed text (an older installation)
CREATE OR ALTER FUNCTION [dbo].[EncryptionCertificateNeedsReplacing]()
RETURNS bit
AS
BEGIN
	RETURN CASE WHEN EXISTS (SELECT * FROM sys.certificates
	                         WHERE name = N'CYNEDEXEncryptCert'
	                           AND subject COLLATE Latin1_General_100_BIN2 <> N'TalleRex data encryption') THEN 1 ELSE 0 END
END
GO

-- #18057: Result 0 = nothing to do, 1 = replaced, 2 = not done and nothing changed (Message says why)
CREATE OR ALTER PROCEDURE [dbo].[ReplaceEncryptionCertificate]
AS
BEGIN
	SET NOCOUNT ON

	IF dbo.EncryptionCertificateNeedsReplacing() = 0
	BEGIN
		SELECT 0 AS Result, CAST(NULL AS NVARCHAR(1000)) AS Message
		RETURN
	END

	IF @@TRANCOUNT > 0
	BEGIN
		RAISERROR('ReplaceEncryptionCertificate must not run inside a transaction.', 16, 1)
		RETURN
	END

	DECLARE @Probe NVARCHAR(100) = N'probe-18057'
	DECLARE @Encrypted VARBINARY(8000)
	DECLARE @Result INT = 2
	DECLARE @Message NVARCHAR(1000) = NULL
	DECLARE @Lock INT

	BEGIN TRY
		-- The key has to open and work before anything is touched. When it does not (a database moved to another SQL Server
		-- without its master key) there is nothing to protect here and nothing is changed.
		IF EXISTS (SELECT * FROM sys.openkeys WHERE database_id = DB_ID() AND key_name = N'CYNEDEXSymmetricKey')
			CLOSE SYMMETRIC KEY CYNEDEXSymmetricKey

		EXEC (N'OPEN SYMMETRIC KEY CYNEDEXSymmetricKey DECRYPTION BY CERTIFICATE CYNEDEXEncryptCert')
		SET @Encrypted = ENCRYPTBYKEY(KEY_GUID(N'CYNEDEXSymmetricKey'), @Probe)
		IF @Encrypted IS NULL OR CONVERT(NVARCHAR(100), DECRYPTBYKEY(@Encrypted)) IS NULL
			OR CONVERT(NVARCHAR(100), DECRYPTBYKEY(@Encrypted)) <> @Probe
		BEGIN
			;THROW 50000, N'The encryption key does not encrypt and decrypt.', 1
		END

		BEGIN TRANSACTION

		EXEC @Lock = sp_getapplock @Resource = N'CYNEDEXReplaceEncryptionCertificate', @LockMode = N'Exclusive',
			@LockOwner = N'Transaction', @LockTimeout = 30000
		IF @Lock < 0
		BEGIN
			;THROW 50000, N'Another session is replacing the certificate.', 1
		END

		-- another host may have finished while this one waited for the lock
		IF dbo.EncryptionCertificateNeedsReplacing() = 0
		BEGIN
			SET @Result = 0
		END
		ELSE
		BEGIN
			-- the data key is open: protect it with a temporary certificate, drop the old one, create it again with the
			-- fixed subject, protect the key with it, and drop the temporary one
			CREATE CERTIFICATE CYNEDEXEncryptCertTmp WITH SUBJECT = N'TalleRex data encryption (temporary)', EXPIRY_DATE = '2116-1-1'
			ALTER SYMMETRIC KEY CYNEDEXSymmetricKey ADD ENCRYPTION BY CERTIFICATE CYNEDEXEncryptCertTmp
			ALTER SYMMETRIC KEY CYNEDEXSymmetricKey DROP ENCRYPTION BY CERTIFICATE CYNEDEXEncryptCert
			DROP CERTIFICATE CYNEDEXEncryptCert

			CREATE CERTIFICATE CYNEDEXEncryptCert WITH SUBJECT = N'TalleRex data encryption', EXPIRY_DATE = '2116-1-1'
			ALTER SYMMETRIC KEY CYNEDEXSymmetricKey ADD ENCRYPTION BY CERTIFICATE CYNEDEXEncryptCert
			ALTER SYMMETRIC KEY CYNEDEXSymmetricKey DROP ENCRYPTION BY CERTIFICATE CYNEDEXEncryptCertTmp
			DROP CERTIFICATE CYNEDEXEncryptCertTmp

			-- what was encrypted before must open through the new certificate, or nothing is kept
			CLOSE SYMMETRIC KEY CYNEDEXSymmetricKey
			EXEC (N'OPEN SYMMETRIC KEY CYNEDEXSymmetricKey DECRYPTION BY CERTIFICATE CYNEDEXEncryptCert')
			IF CONVERT(NVARCHAR(100), DECRYPTBYKEY(@Encrypted)) IS NULL
				OR CONVERT(NVARCHAR(100), DECRYPTBYKEY(@Encrypted)) <> @Probe
			BEGIN
				;THROW 50000, N'The encryption key does not open through the new certificate.', 1
			END

			SET @Result = 1
		END

		COMMIT TRANSACTION
	END TRY
	BEGIN CATCH
		IF @@TRANCOUNT > 0
			ROLLBACK TRANSACTION

		SET @Result = 2
		SET @Message = LEFT(ERROR_MESSAGE(), 1000)
	END CATCH

	IF EXISTS (SELECT * FROM sys.openkeys WHERE database_id = DB_ID() AND key_name = N'CYNEDEXSymmetricKey')
		CLOSE SYMMETRIC KEY CYNEDEXSymmetricKey

	SELECT @Result AS Result, @Message AS Message
END
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
