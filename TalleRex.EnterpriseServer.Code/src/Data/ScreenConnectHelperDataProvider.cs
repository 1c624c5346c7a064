/*
 * Keeps per-user, per-instance rows in the ScreenConnectHelpers table, keyed by UserId and
 * InstanceId. Each row holds a helper's API secret and expiry, a two-factor code with its own
 * expiry and attempt counter, and an access token with its expiry. Every method builds one SQL
 * command and runs it against the inherited ConnectionString, so no state is kept between calls.
 * AddScreenConnectHelper has to run first for a pair, because the UPDATE methods change no row
 * when none exists. The two-factor code is written and read between OpenCYNEDEXKey and
 * CloseCYNEDEXKey, so it passes through the CYNEDEX encrypt and decrypt functions.
 */
using System;
using System.Data.Common;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.ScreenConnectHelper;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public class ScreenConnectHelperDataProvider : DataProviderBase, IScreenConnectHelperDataProvider
	{
		public ScreenConnectHelperDataProvider(IConfiguration configuration) : base(configuration)
		{

		}

		/// <summary>
		/// A row is removed when its ExpirationDate is at or before GETDATE(), so expiry is judged
		/// by the database server's clock rather than the caller's.
		/// </summary>
		public void DeleteExpiredScreenConnectHelpers()
		{
			new SqlCommandBuilder()
				.GetCommand("DELETE FROM ScreenConnectHelpers WHERE ExpirationDate<=GETDATE();")
				.ExecuteNonQuery(ConnectionString);
		}

		public void AddScreenConnectHelper(
			int userId, Guid instanceId, string apiSecret,
			string creationClientIp, DateTime creationDate, Guid creationSessionId, int creationDeviceId,
			DateTime expirationDate)
		{
			// Running DELETE before INSERT turns this into a replace for the UserId/InstanceId
			// pair. A second call for the same pair drops the old row, including its two-factor
			// code and token columns, which this INSERT leaves unset.
			new SqlCommandBuilder()
				.AddObject(new { userId, instanceId, apiSecret, creationClientIp, creationDate, creationSessionId, creationDeviceId, expirationDate })
				.GetCommand(
					"DELETE FROM ScreenConnectHelpers WHERE UserId=@UserId AND InstanceId=@InstanceId;\r\n" +
					"INSERT INTO ScreenConnectHelpers(UserId, InstanceId, ApiSecret, CreationClientIp, CreationDate, CreationSessionId, CreationDeviceId, ExpirationDate) VALUES (@UserId, @InstanceId, @ApiSecret, @CreationClientIp, @CreationDate, @CreationSessionId, @CreationDeviceId, @ExpirationDate);\r\n")
				.ExecuteNonQuery(ConnectionString);
		}

		public ScHelperBase GetScreenConnectHelper(Guid instanceId)
		{
			// Only instanceId is filtered on, so the user is not part of this lookup.
			return new SqlCommandBuilder()
				.AddObject(new { instanceId })
				.GetSelectCommand("ScreenConnectHelpers", ["instanceId"])
				.First<ScHelperBase>(ConnectionString);
		}

		public void UpdateScreenConnectHelperTwoFactorCode(int userId, Guid instanceId, string code, DateTime expirationDate)
		{
			// A new code resets TwoFactorCodeAttemptsCount to 0. ISNULL stores the plain code when
			// dbo.CYNEDEXEncryptString returns NULL.
			new SqlCommandBuilder()
				.AddObject(new { userId, instanceId, code, expirationDate })
				.GetCommand(@"
exec dbo.OpenCYNEDEXKey;
UPDATE ScreenConnectHelpers 
SET 
    TwoFactorCode=ISNULL(dbo.CYNEDEXEncryptString(@code), @code),
    TwoFactorCodeExpirationDate=@expirationDate,
    TwoFactorCodeAttemptsCount=0
WHERE 
    UserId=@userId AND
    InstanceId=@instanceId;
exec dbo.CloseCYNEDEXKey;
")
				.ExecuteNonQuery(ConnectionString);
		}

		public ScHelperTwoFactorCode GetScreenConnectHelperTwoFactorCode(int userId, Guid instanceId)
		{
			// ISNULL returns the stored column unchanged when decryption yields NULL, so a code
			// that was stored by the fallback in UpdateScreenConnectHelperTwoFactorCode still
			// reads back as text.
			return new SqlCommandBuilder()
				.AddObject(new { userId, instanceId })
				.GetCommand(@"
    exec dbo.OpenCYNEDEXKey;
    SELECT
        ISNULL(dbo.CYNEDEXDecryptString(TwoFactorCode), TwoFactorCode) as TwoFactorCode,
        TwoFactorCodeExpirationDate,
        TwoFactorCodeAttemptsCount
    FROM ScreenConnectHelpers
    WHERE 
        UserId=@userId AND
        InstanceId=@instanceId;
    exec dbo.CloseCYNEDEXKey;
    ")
				.First<ScHelperTwoFactorCode>(ConnectionString);
		}

		public void DeleteScreenConnectHelper(int userId, Guid instanceId)
		{
			new SqlCommandBuilder()
				.AddObject(new { userId, instanceId })
				.GetDeleteCommand("ScreenConnectHelpers", ["UserId", "InstanceId"])
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// The increment happens inside SQL, so each of several concurrent calls adds exactly one
		/// without a read-modify-write in C#.
		/// </summary>
		public void IncreaseTwoFactorCodeAttemptsCount(int userId, Guid instanceId)
		{
			new SqlCommandBuilder()
				.AddObject(new { userId, instanceId })
				.GetCommand("UPDATE ScreenConnectHelpers SET TwoFactorCodeAttemptsCount=TwoFactorCodeAttemptsCount+1 WHERE UserId = @userId AND InstanceId = @instanceId;")
				.ExecuteNonQuery(ConnectionString);
		}

		public void SetAccessToken(int userId, Guid instanceId, string token, DateTime expirationDate)
		{
			new SqlCommandBuilder()
				.AddObject(new { userId, instanceId, token, expirationDate })
				.GetCommand(@"
UPDATE ScreenConnectHelpers 
SET 
    AccessToken=@token,
    AccessTokenExpirationDate=@expirationDate
WHERE 
    UserId=@userId AND
    InstanceId=@instanceId;
")
				.ExecuteNonQuery(ConnectionString);
		}

		/// <summary>
		/// A token is returned only while AccessTokenExpirationDate is at or after the
		/// caller-supplied date. A missing or expired row gives a null scalar, so the method
		/// returns null.
		/// </summary>
		public string GetScreenConnectHelperToken(int userId, Guid instanceId, DateTime date)
		{
			return new SqlCommandBuilder()
				.AddObject(new { userId, instanceId, date })
				.GetCommand(@"SELECT AccessToken
    FROM ScreenConnectHelpers
    WHERE 
        UserId=@userId AND
        InstanceId=@instanceId AND
        AccessTokenExpirationDate >= @date;
    ")
				.ExecuteScalar(ConnectionString)?.ToString()!;
		}

		/// <summary>
		/// Finds the device's owner by walking Device to ServiceItems to Packages and returning the
		/// package's UserID.
		/// </summary>
		public int GetDeviceOwnerId(int deviceId)
		{
			return new SqlCommandBuilder()
				.AddObject(new { deviceId })
				.GetCommand(@"SELECT p.UserID
FROM Device d
JOIN ServiceItems si ON si.ItemID = d.ItemID
JOIN Packages p ON p.PackageID = si.PackageID
WHERE 
    d.ID=@deviceId;
    ")
				.ExecuteScalar<int>(ConnectionString);
		}
	}
}
