/*
 * Encrypts and decrypts stored string values through the injected SecurityDataProvider, and reads
 * one system setting to tell whether SQL encryption is enabled. Short values are Base64-wrapped on
 * the way in and unwrapped on the way out, while the big-data methods pass provider strings or
 * bytes straight through. Every decryption failure raised by the provider is rethrown with the
 * same explanatory message, and the original exception is kept as the inner exception.
 */
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Common;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Cryptography
{
    public class CryptoController : ICryptoController
    {
        private SecurityDataProvider _securityDataProvider;
        private IDbContextFactory _dbContextFactory;
        public CryptoController(SecurityDataProvider securityDataProvider, IDbContextFactory dbContextFactory)
        {
            _securityDataProvider = securityDataProvider;
            _dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Opens and disposes a fresh context on each call. The result is true only when the
        /// SecuritySettings/SQLEncryptionEnabled value parses to 1. A missing or empty value gives
        /// false, and a non-numeric one makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public bool IsSQLEncryptionConverted()
        {
            using (var ctx = _dbContextFactory.Create())
            {
                string result = ctx.SystemSettings.Where(x => x.SettingsName == "SecuritySettings" && x.PropertyName == "SQLEncryptionEnabled").Select(x => x.PropertyValue).FirstOrDefault();

                if (string.IsNullOrEmpty(result))
                    return false;
                return Convert.ToInt32(result) == 1;
            }
        }


        public string Encrypt(string str)
        {
            // Null is encrypted as an empty string, so the result is never null. The provider's
            // bytes are Base64-encoded so they fit a text column, and Decrypt reverses this.
            return Convert.ToBase64String(_securityDataProvider.Encrypt(str ?? ""));
        }

        public string Decrypt(string str)
        {
            var data = str ?? "";
            byte[] binary;
            try
            {
                binary = Convert.FromBase64String(data);
            }
            catch
            {
                // A value that is not valid Base64 is returned unchanged, so plaintext saved
                // before encryption was enabled still reads back. Null reads back as an empty
                // string.
                return data;
            }

            try
            {
                return _securityDataProvider.Decrypt(binary);
            }
            catch (Exception ex)
            {
                // This is reached only after the Base64 decoding has succeeded, so here the
                // provider itself rejected the bytes.
                throw new Exception("SQL Decrypt Error. If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)", ex);
            }
        }

        public string EncryptBigData(string str)
        {
            // Unlike Encrypt, the provider's string result is returned without Base64 wrapping.
            return _securityDataProvider.EncryptBigData(str ?? "");
        }

        public string DecryptBigData(string str)
        {
            try
            {
                // Null is passed to the provider as it is, unlike EncryptBigData, which turns null
                // into an empty string.
                return _securityDataProvider.DecryptBigData(str);
            }
            catch (Exception ex)
            {
                throw new Exception("SQL Decrypt Error. If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)", ex);
            }
        }

        public string DecryptBigBinary(byte[] binary)
        {
            try
            {
                return _securityDataProvider.DecryptBigBinary(binary);
            }
            catch (Exception ex)
            {
                throw new Exception("SQL Decrypt Error. If you moved Database to the new SQL Server Instance please go to System Settings to restore Encryption Key (Database Master Key)", ex);
            }
        }

    }
}
