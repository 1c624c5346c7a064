/*
 * Stores query text with a hash string. QueryHash returns an assigned value when there is one, and
 * otherwise the MD5 digest of the query's UTF-8 bytes written as uppercase hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class SavedSearchEntity
    {
        private string _queryHash;

        public string Id { get; set; }
        public string Query { get; set; }

        public string QueryHash
        {
            // Recomputed on every read while unset; assigning null switches back to computing from
            // Query.
            get { return _queryHash ?? GetHashString(Query); }
            set { _queryHash = value; }
        }

       
        public static byte[] GetHash(string inputString)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            }
        }


        public static string GetHashString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            // X2 writes each byte as two uppercase hex digits, so the 16-byte MD5 digest becomes
            // 32 characters.
            foreach (byte b in GetHash(inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }
    }
}
