/*
 * Wraps SQL Server objects for the database's encryption setup. Scalar functions report the state
 * of the master key, the password salting and the certificate. Stored procedures create, back up
 * and restore the master key and handle the recovery password. Encrypt and decrypt procedures
 * return their results through output parameters, and bulk procedures encrypt the columns of
 * particular tables. Every call goes through SqlHelper with the inherited ConnectionString, and no
 * state is kept. Some procedure names are prefixed with ObjectQualifier, while the CYNEDEX*
 * procedures and ConvertEncrypteds are called by their bare names. GetAllEncrypteds reads stored
 * values out, and ConvertEncrypteds sends a table of converted values back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Code.Data
{
	public class SecurityDataProvider : DataProviderBase
	{
		public SecurityDataProvider(IConfiguration configuration) : base(configuration)
		{

		}

		/// <summary>
		/// The scalar is unboxed straight to bool, so the function has to return a bit. A NULL
		/// result would throw an InvalidCastException.
		/// </summary>
		public bool AreAllPasswordsSalted()
		{
			return (bool)SqlHelper.ExecuteScalar(
				this.ConnectionString,
				CommandType.Text,
				"SELECT dbo.AreAllPasswordsSalted()");
		}

		public bool MasterKeyExists()
		{
			return (bool)SqlHelper.ExecuteScalar(
				this.ConnectionString,
				CommandType.Text,
				"SELECT dbo.MasterKeyExists()");
		}

		public bool IsMasterKeyEncryptedByServer()
		{
			return (bool)SqlHelper.ExecuteScalar(
				this.ConnectionString,
				CommandType.Text,
				"SELECT dbo.IsMasterKeyEncryptedByServer()");
		}

		public void CreateMasterKey(string password)
		{
			SqlHelper.ExecuteNonQuery(
				this.ConnectionString,
				CommandType.StoredProcedure,
				this.ObjectQualifier + "CreateMasterKey",
				new SqlParameter("@Password", password)
			);
		}

		public bool EncryptionCertificateNeedsReplacing()
		{
			return (bool)SqlHelper.ExecuteScalar(
				this.ConnectionString,
				CommandType.Text,
				"SELECT dbo.EncryptionCertificateNeedsReplacing()");
		}

		/// <summary>
		/// Column 0 of the first row is read as the integer result code and column 1 as an optional
		/// message. When the procedure returns no row at all, the method reports code 2 with a
		/// fixed message.
		/// </summary>
		public (int Result, string? Mesage) ReplaceEncryptionCertificate()
		{
			using var reader = SqlHelper
				.ExecuteReader(
					this.ConnectionString,
					CommandType.StoredProcedure,
					this.ObjectQualifier + "ReplaceEncryptionCertificate");
			if(!reader.Read())
			{
				return (2, "The procedure returned no result.");
			}
			else
			{
				return (reader.GetInt32(0), reader.IsDBNull(1) ? null : reader.GetString(1));
			}
		}

		public byte[] Encrypt(string str)
		{
			// A size of -1 makes the output varbinary(max), so long results are not cut off. The
			// value is read only after execution, because output parameters are filled then. The
			// "as" cast gives null when the value is DBNull.
			var resultParam = new SqlParameter("@Result", SqlDbType.VarBinary, -1);
			resultParam.Direction = ParameterDirection.Output;
			SqlHelper.ExecuteNonQuery(
				this.ConnectionString,
				CommandType.StoredProcedure,
				"CYNEDEXEncrypt",
				resultParam,
				new SqlParameter("@Str", str)
			);
			return resultParam.Value as byte[];
		}

		public string Decrypt(byte[] byteArray)
		{
			var resultParam = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
			resultParam.Direction = ParameterDirection.Output;
			SqlHelper.ExecuteNonQuery(
				this.ConnectionString,
				CommandType.StoredProcedure,
				"CYNEDEXDecrypt",
				resultParam,
				new SqlParameter("@ByteArray", byteArray)
			);
			// Convert.ToString turns a DBNull output into an empty string rather than null.
			return Convert.ToString(resultParam.Value);
		}

		/// <summary>
		/// Unlike Encrypt, the result comes back as nvarchar text rather than bytes. DecryptBigData
		/// takes that text form back.
		/// </summary>
		public string EncryptBigData(string str)
		{
			var resultParam = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
			resultParam.Direction = ParameterDirection.Output;
			SqlHelper.ExecuteNonQuery(
				this.ConnectionString,
				CommandType.StoredProcedure,
				"CYNEDEXEncryptBig",
				resultParam,
				new SqlParameter("@Str", str)
			);
			return Convert.ToString(resultParam.Value);
		}

		public string DecryptBigData(string byteArray)
		{
			var resultParam = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
			resultParam.Direction = ParameterDirection.Output;
			SqlHelper.ExecuteNonQuery(
				this.ConnectionString,
				CommandType.StoredProcedure,
				"CYNEDEXDecryptBig",
				resultParam,
				new SqlParameter("@ByteArray", byteArray)
			);
			return Convert.ToString(resultParam.Value);
		}

		public string DecryptBigBinary(byte[] binary)
		{
			// A null or empty array returns null without calling the database.
			if(binary == null || binary.Length == 0)
				return null;

			var resultParam = new SqlParameter("@Result", SqlDbType.NVarChar, -1)
			{
				Direction = ParameterDirection.Output
			};
			// An explicit DbType.Binary with Size -1 sends the array as varbinary(max) instead of
			// letting the provider infer a length from the value.
			var binaryParam = new SqlParameter()
			{
				ParameterName = "@Binary",
				Value = binary,
				DbType = DbType.Binary,
				Size = -1
			};
			SqlHelper.ExecuteNonQuery(
				this.ConnectionString,
				CommandType.StoredProcedure,
				"CYNEDEXDecryptBigBinary",
				resultParam,
				binaryParam
			);
			return Convert.ToString(resultParam.Value);
		}

		public List<OldEncryptedPasswords> GetAllEncrypteds()
		{
			IDataReader reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
				ObjectQualifier + "GetAllEncrypteds"
			);
			return ObjectUtils.CreateListFromDataReader<OldEncryptedPasswords>(reader);
		}

		public void ConvertEncrypteds(DataTable convertedTable)
		{
			// With Structured and TypeName set, the DataTable is sent as a table-valued parameter.
			// Its columns must match the database type ConvertEncryptedsType in order and type.
			SqlParameter dictionaryParam = new SqlParameter("@Dictionary", convertedTable)
			{
				SqlDbType = SqlDbType.Structured,
				TypeName = "ConvertEncryptedsType"
			};

			// The command timeout is 10800 seconds (three hours), for a conversion that may touch
			// many rows.
			SqlHelper.ExecuteNonQuery(this.ConnectionString, 10800, CommandType.StoredProcedure,
				"ConvertEncrypteds",
				dictionaryParam
				);
		}

		public void BackupMasterKey(string fileName, string password)
		{
			SqlHelper.ExecuteNonQuery(this.ConnectionString, CommandType.StoredProcedure,
				ObjectQualifier + "BackupMasterKey",
				new SqlParameter("@FileName", fileName),
				new SqlParameter("@Password", password)
				);
		}

		public void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
		{
			// The SQL parameter names have to match the procedure's own spelling exactly as
			// written here.
			SqlHelper.ExecuteNonQuery(this.ConnectionString, CommandType.StoredProcedure,
				ObjectQualifier + "RestoreMasterKey",
				new SqlParameter("@FileName", fileName),
				new SqlParameter("@DecyprtPassword", decryptPassword),
				new SqlParameter("@EncyprtPassword", newRecoveryPassword)
				);
		}

		public void RestoreMasterKeyWithPassword(string password)
		{
			SqlHelper.ExecuteNonQuery(this.ConnectionString, CommandType.StoredProcedure,
				ObjectQualifier + "RestoreMasterKeyWithPassword",
				new SqlParameter("@Password", password)
				);
		}

		/// <summary>
		/// No value is read back, so the caller learns the outcome only by whether an exception is
		/// thrown.
		/// </summary>
		public void VerifyRecoveryPassword(string password)
		{
			SqlHelper.ExecuteNonQuery(this.ConnectionString, CommandType.StoredProcedure,
				ObjectQualifier + "VerifyRestorePassword",
				new SqlParameter("@OldPassword", password)
				);
		}

		public void ResetRecoveryPassword(string oldPassword, string newPassword)
		{
			SqlHelper.ExecuteNonQuery(this.ConnectionString, CommandType.StoredProcedure,
				ObjectQualifier + "ResetRecoveryPassword",
				new SqlParameter("@NewPassword", newPassword)
				);
		}

		/// <summary>
		/// A NULL result from the function becomes an empty string, and any other value is returned
		/// as its text.
		/// </summary>
		public string IsMoreFieldsEncrypted()
		{
			object result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
				"SELECT dbo.IsMoreFieldsEncrypted()");
			if(result == DBNull.Value) { return ""; }
			return result.ToString();
		}

		/// <summary>
		/// Each Encrypt* method runs a single procedure with a 3600-second (one hour) command
		/// timeout.
		/// </summary>
		public void EncryptSystemSettings()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptSystemSettings");
		}

		public void EncryptExchangeAccountsArchives()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptExchangeAccountsArchives");
		}

		public void EncryptExchangeOrganizationSettings()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptExchangeOrganizationSettings");
		}

		public void EncryptRDSMessages()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptRDSMessages");
		}

		public void EncryptSSLCertificates()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptSSLCertificates");
		}

		public void EncryptDevice()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptDevice");
		}

		public void EncryptUsers()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptUsers");
		}

		public void EncryptStorageSpaces()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptStorageSpaces");
		}

		public void EncryptStorageSpaceFolders()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptStorageSpaceFolders");
		}

		public void EncryptComments()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptComments");
		}

		public void EncryptExchangeAccounts()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptExchangeAccounts");
		}

		public void EncryptEmailSecurityRoute()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptEmailSecurityRoute");
		}

		public void EncryptRemoteAdUsers()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptRemoteAdUsers");
		}

		public void EncryptNotes()
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure,
				ObjectQualifier + "EncryptNotes");
		}
	}
	/// <summary>
	/// Holds one value read by GetAllEncrypteds in its Pass property.
	/// </summary>
	public class OldEncryptedPasswords
	{
		public string Pass { get; set; }
	}
}
