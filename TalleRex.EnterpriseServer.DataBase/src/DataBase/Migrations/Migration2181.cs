/*
 * Redefines the stored procedure AddOrUpdateRemoteAdUser, which stores one remote AD user per
 * device and principal name and returns its row Id. Lookups read RemoteAdUsersDecrypted, and
 * writes go to RemoteAdUsers with the fields encrypted. Everything runs inside one transaction
 * between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2181, "#1351 AD Sync - create-remove remote users")]
public class Migration2181 : Migration
{
    public override void Up()
    {
        // With more than one matching row, all matches are deleted, so the lookup finds none and a
        // new row is inserted, taking its Id from SCOPE_IDENTITY. A single match is updated in
        // place. On any error the procedure rolls back, closes the key and re-raises the message
        // with the failing line appended.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].AddOrUpdateRemoteAdUser
(
	@DeviceId INT,
	@UserPrincipalName NVARCHAR(500),
	@DisplayName NVARCHAR(500),
	@Info NVARCHAR(MAX)
)
AS
BEGIN TRANSACTION
BEGIN TRY
	EXEC OpenCYNEDEXKey
	
	IF (SELECT COUNT(ID) FROM RemoteAdUsersDecrypted WHERE DeviceId = @DeviceId and UserPrincipalName = @UserPrincipalName) > 1 
	BEGIN
		DELETE FROM RemoteAdUsersDecrypted WHERE DeviceId = @DeviceId and UserPrincipalName = @UserPrincipalName
	END
	
	DECLARE @Id INT = (SELECT ID FROM RemoteAdUsersDecrypted WHERE DeviceId = @DeviceId and UserPrincipalName = @UserPrincipalName)
	
	IF @Id > 0
		UPDATE RemoteAdUsers
		SET [DeviceId] = DeviceId,
			DisplayName = dbo.NewFieldEncrypt(@DisplayName),
			UserPrincipalName = dbo.NewFieldEncrypt(@UserPrincipalName),
			Info = dbo.NewBigFieldEncrypt(@Info)
		WHERE [ID] = @Id
	ELSE
	BEGIN
		INSERT INTO RemoteAdUsers (DeviceId, UserPrincipalName, DisplayName, Info) 
		VALUES (@DeviceId, dbo.NewFieldEncrypt(@UserPrincipalName), dbo.NewFieldEncrypt(@DisplayName), dbo.NewBigFieldEncrypt(@Info))
		SET @Id = SCOPE_IDENTITY(); 
	END
	EXEC CloseCYNEDEXKey
	SELECT @Id;
	COMMIT TRANSACTION
END TRY
BEGIN CATCH
	ROLLBACK TRANSACTION
	EXEC CloseCYNEDEXKey
	DECLARE 
        @ErrorMessage NVARCHAR(4000),
        @ErrorSeverity INT,
        @ErrorState INT;
    SELECT 
        @ErrorMessage = ERROR_MESSAGE() + ' Line: ' + CAST(ERROR_LINE() as NVARCHAR(MAX)),
        @ErrorSeverity = ERROR_SEVERITY(),
        @ErrorState = ERROR_STATE();
    RAISERROR (
        @ErrorMessage,
        @ErrorSeverity,
        @ErrorState    
        );
END CATCH
GO
");
    }

    public override void Down()
    {
    }
}
