/*
 * Static methods that run database-side key management, encryption and status checks, each as one
 * SqlHelper call on the inherited ConnectionString. Scalar checks run inline SELECTs against dbo
 * functions and cast or convert the single value returned. Encrypt and decrypt calls send the
 * input as a parameter and read the answer back from an @Result output parameter. Other operations
 * pass parameters to stored procedures and return nothing. The class holds no state of its own;
 * the one SqlParameter list and result object in each call live only for that call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;

namespace TalleRex.EnterpriseServer
{
    public class SecurityDataProvider : DataProviderBase<WindowsAgentDataProvider>
    {
        #region Main functions

        /// <summary>
        /// The result is cast straight to bool, so a NULL from the function would arrive as DBNull
        /// and the cast would throw InvalidCastException rather than return false.
        /// </summary>
        public static bool MasterKeyExists()
        {
            return (bool)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.MasterKeyExists()");
        }

        public static bool IsMasterKeyEncryptedByServer()
        {
            return (bool)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.IsMasterKeyEncryptedByServer()");
        }

        public static void CreateMasterKey(string password)
        {
            // Sends the password as a parameter to the stored procedure and returns nothing, so
            // any failure reaches the caller only as an exception from ExecuteNonQuery.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "CreateMasterKey",
                new SqlParameter("@Password", password));
        }

        public static byte[] Encrypt(string str)
        {
            // A size of -1 declares the output as varbinary(max), so the ciphertext is not cut to
            // a fixed length.
            SqlParameter res = new SqlParameter("@Result", SqlDbType.VarBinary, -1);
            res.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,"CYNEDEXEncrypt",
                res, new SqlParameter("@Str", str));
            // The "as" cast yields null when the procedure leaves @Result as DBNull, instead of
            // throwing.
            return res.Value as byte[];
        }

        public static string Decrypt(byte[] byteArray)
        {
            SqlParameter res = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
            res.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXDecrypt",
                res, new SqlParameter("@ByteArray", byteArray));
            // Convert.ToString turns a DBNull result into an empty string, so a failed or null
            // decryption reads as "" rather than null.
            return Convert.ToString(res.Value);
        }

        /// <summary>
        /// Unlike Encrypt, the result comes back in an nvarchar(max) output, so the ciphertext is
        /// handed to the caller as a string, not as bytes.
        /// </summary>
        public static string EncryptBigData(string str)
        {
            SqlParameter res = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
            res.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXEncryptBig",
                res, new SqlParameter("@Str", str));
            return Convert.ToString(res.Value);
        }

        /// <summary>
        /// The input is a string, not a byte array, matching the string that EncryptBigData
        /// returns.
        /// </summary>
        public static string DecryptBigData(string byteArray)
        {
            SqlParameter res = new SqlParameter("@Result", SqlDbType.NVarChar, -1);
            res.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "CYNEDEXDecryptBig",
                res, new SqlParameter("@ByteArray", byteArray));
            return Convert.ToString(res.Value);
        }

        /// <summary>
        /// Each row returned by the procedure is turned into an OldEncryptedPasswords object by
        /// ObjectUtils.CreateListFromDataReader.
        /// </summary>
        public static List<OldEncryptedPasswords> GetAllEncrypteds()
        {
            return ObjectUtils.CreateListFromDataReader<OldEncryptedPasswords>(SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetAllEncrypteds"));
        }

        public static void ConvertEncrypteds(DataTable convertedTable)
        {
            // The DataTable is sent whole as a table-valued parameter, so its columns must match
            // the database table type named below in order and type.
            SqlParameter dictionaryParameter = new SqlParameter("@Dictionary", convertedTable);
            dictionaryParameter.SqlDbType = SqlDbType.Structured;
            dictionaryParameter.TypeName = "ConvertEncryptedsType";


            // Passes 10800 to the helper, three times the 3600 given to each per-table encryption
            // step below, since the whole dictionary is handled in one call.
            SqlHelper.ExecuteNonQuery(ConnectionString, 10800, CommandType.StoredProcedure, "ConvertEncrypteds", dictionaryParameter);
        }

        public static void BackupMasterKey(string fileName, string password)
        {
            // The file name is passed unchanged to the procedure, so it is resolved wherever the
            // procedure runs, not on this machine.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "BackupMasterKey",
               new SqlParameter("@FileName", fileName), new SqlParameter("@Password", password));
        }

        public static void RestoreMasterKey(string fileName, string decryptPassword, string newRecoveryPassword)
        {
            // Sends the file's decrypt password and the new recovery password as two separate
            // parameters, so the restored key can be protected by a different password from the
            // backup.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RestoreMasterKey",
                new SqlParameter("@FileName", fileName), new SqlParameter("@DecyprtPassword", decryptPassword), new SqlParameter("@EncyprtPassword", newRecoveryPassword));
        }

        public static void RestoreMasterKeyWithPassword(string password)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "RestoreMasterKeyWithPassword",
                new SqlParameter("@Password", password));
        }

        public static void VerifyRecoveryPassword(string password)
        {
            // There is no output parameter and the method returns nothing, so a failed check can
            // reach the caller only as an exception.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "VerifyRestorePassword",
                new SqlParameter("@OldPassword", password));
        }

        public static void ResetRecoveryPassword(string oldPassword, string newPassword)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "ResetRecoveryPassword",
               new SqlParameter("@NewPassword", newPassword));
        }

        #endregion

        #region Encryption Status

        public static  string IsMoreFieldsEncrypted()
        {
            var res = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.IsMoreFieldsEncrypted()");
            // A NULL from the function is mapped to "", and any other value is returned through
            // ToString.
            if (res == DBNull.Value)
                return "";
            else
                return res.ToString();
        }

        #endregion

        #region Encryption helpers

        public static void EncryptSystemSettings()
        {
            // Each Encrypt* helper in this region runs one parameterless stored procedure and
            // passes 3600 to the helper, since a single call may process a whole table.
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
            // As in MasterKeyExists, a NULL result would make the bool cast throw instead of
            // returning false.
            return (bool)SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT dbo.AreAllPasswordsSalted()");;
        }

        #endregion
    }

    /// <summary>
    /// Holds one row read by GetAllEncrypteds, and its one property, Pass, carries that row's
    /// value.
    /// </summary>
    public class OldEncryptedPasswords
    {
        public string Pass { get; set; }
    }
}
