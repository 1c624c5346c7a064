/*
 * Passes key management, value encryption and password conversion to the database, where each
 * static method runs one function, stored procedure or query on ConnectionString. Encrypt and
 * Decrypt work over varbinary, while EncryptBigData and DecryptBigData take and return strings.
 * GetAllEncrypteds reads rows into OldEncryptedPasswords, and ConvertEncrypteds sends a DataTable
 * back as one table-valued parameter. The Encrypt* methods near the end take no input and each
 * runs a single procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers;

namespace TalleRex.EnterpriseServer
{
    public class SecurityDataProvider : DataProviderBase<WindowsAgentDataProvider>
    {
        public static bool MasterKeyExists()
        {
            // The (bool) cast expects a bit result. A NULL comes back as DBNull, and the cast then
            // throws InvalidCastException.
            return (bool)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.MasterKeyExists()");
        }

        public static bool IsMasterKeyEncryptedByServer()
        {
            return (bool)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.IsMasterKeyEncryptedByServer()");
        }

        /// <summary>
        /// The password goes to the procedure unchanged, and the procedure name is prefixed with
        /// ObjectQualifier.
        /// </summary>
        public static void CreateMasterKey(string password)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CreateMasterKey",
            new SqlParameter("@Password", password));
        }


        public static byte[] Encrypt(string str)
        {
            // A size of -1 declares varbinary(max), so the output is not cut to a fixed length. It
            // can be read only after ExecuteNonQuery returns.
            var resPar = new SqlParameter("@Result", SqlDbType.VarBinary, -1);
            resPar.Direction = ParameterDirection.Output;

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXEncrypt",
            resPar,
            new SqlParameter("@Str", str)
            );

            // If the procedure leaves @Result NULL, the as cast gives null instead of throwing.
            return resPar.Value as byte[];
        }

        public static string Decrypt(byte[] byteArray)
        {
            var resPar = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
            resPar.Direction = ParameterDirection.Output;

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXDecrypt",
            resPar,
            new SqlParameter("@ByteArray", byteArray)
            );

            // Convert.ToString turns a DBNull output into an empty string, so a NULL result and an
            // empty decrypted value look the same to callers.
            return Convert.ToString(resPar.Value);
        }

        /// <summary>
        /// Unlike Encrypt, both input and output are nvarchar(max), so the encrypted form comes
        /// back as a string.
        /// </summary>
        public static string EncryptBigData(string str)
        {
            var resPar = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
            resPar.Direction = ParameterDirection.Output;

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXEncryptBig",
            resPar,
            new SqlParameter("@Str", str)
            );

            return Convert.ToString(resPar.Value);
        }

        public static string DecryptBigData(string byteArray)
        {
            var resPar = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
            resPar.Direction = ParameterDirection.Output;

            // The string is sent as @ByteArray. As in Decrypt, a NULL output becomes an empty
            // string.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXDecryptBig",
            resPar,
            new SqlParameter("@ByteArray", byteArray)
            );

            return Convert.ToString(resPar.Value);
        }

        public static List<OldEncryptedPasswords> GetAllEncrypteds()
        {
            // Gives one OldEncryptedPasswords per row that the procedure returns.
            IDataReader reader = (IDataReader)SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAllEncrypteds");
            return ObjectUtils.CreateListFromDataReader<OldEncryptedPasswords>(reader);
        }

        public static void ConvertEncrypteds(DataTable convertedTable)
        {
            SqlParameter pictureParam = new SqlParameter("@Dictionary", convertedTable);
            pictureParam.SqlDbType = SqlDbType.Structured;
            // Because it is Structured with TypeName, the whole DataTable goes as one table-valued
            // parameter. Its columns must match ConvertEncryptedsType in order and type.
            pictureParam.TypeName = "ConvertEncryptedsType";

            // CYNEDEXEncrypt and the other CYNEDEX procedures are called without ObjectQualifier;
            // ConvertEncrypteds here is too.
            SqlHelper.ExecuteNonQuery(ConnectionString, 10800, CommandType.StoredProcedure, "ConvertEncrypteds", pictureParam);
        }

        /// <summary>
        /// Both the file name and the password go to the procedure unchanged, and no result is read
        /// back.
        /// </summary>
        public static void BackupMasterKey(string fileName, string password)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "BackupMasterKey",
            new SqlParameter("@FileName", fileName),
            new SqlParameter("@Password", password)
            );
        }

        public static void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RestoreMasterKey",
            new SqlParameter("@FileName", fileName),
            new SqlParameter("@DecyprtPassword", decryptPassword),
            new SqlParameter("@EncyprtPassword", newRecoveryPassword)
            );
        }

        public static void RestoreMasterKeyWithPassword(string password)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RestoreMasterKeyWithPassword",
            new SqlParameter("@Password", password)
            );
        }

        /// <summary>
        /// No result is read, so the outcome reaches the caller only as an exception thrown by the
        /// call.
        /// </summary>
        public static void VerifyRecoveryPassword(string password)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "VerifyRestorePassword",
            new SqlParameter("@OldPassword", password)
            );
        }

        public static void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ResetRecoveryPassword",
            new SqlParameter("@NewPassword", newPassword)
            );
        }

        public static string IsMoreFieldsEncrypted()
        {
            var result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.IsMoreFieldsEncrypted()");

            // A NULL result becomes an empty string. Any other scalar is returned as its text.
            if (result == DBNull.Value)
            {
                return "";
            }

            return result.ToString();
        }

        /// <summary>
        /// Each of the Encrypt* methods from here on runs one procedure with no parameters, passing
        /// 3600 with the name, and returns nothing.
        /// </summary>
        public static void EncryptSystemSettings()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptSystemSettings");
        }

        public static void EncryptExchangeAccountsArchives()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptExchangeAccountsArchives");
        }

        public static void EncryptExchangeOrganizationSettings()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptExchangeOrganizationSettings");
        }

        public static void EncryptRDSMessages()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptRDSMessages");
        }

        public static void EncryptSSLCertificates()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptSSLCertificates");
        }

        public static void EncryptDevice()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptDevice");
        }

        public static void EncryptUsers()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptUsers");
        }

        public static void EncryptStorageSpaces()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptStorageSpaces");
        }

        public static void EncryptStorageSpaceFolders()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptStorageSpaceFolders");
        }

        public static void EncryptComments()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptComments");
        }

        public static void EncryptExchangeAccounts()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptExchangeAccounts");
        }

        public static void EncryptEmailSecurityRoute()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptEmailSecurityRoute");
        }

        public static void EncryptRemoteAdUsers()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptRemoteAdUsers");
        }

        public static void EncryptNotes()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, 3600, CommandType.StoredProcedure, ObjectQualifier + "EncryptNotes");
        }

        public static bool AreAllPasswordsSalted()
        {
            // Uses the same bool cast as MasterKeyExists, so a NULL result throws here too.
            return (bool)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.AreAllPasswordsSalted()");
        }
    }
}
