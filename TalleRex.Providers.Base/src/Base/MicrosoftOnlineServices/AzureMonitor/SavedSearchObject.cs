/*
 * Holds a saved search's id and query, and supplies an MD5 hash of the query as uppercase hex
 * unless a hash has been assigned.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    using System.Security.Cryptography;
    using System.Text;

    public class SavedSearchObject
    {
        #region Properties

        public string Id { get; set; }

        public string Query { get; set; }

        private string _queryHash;

        /// <summary>
        /// An assigned value wins; otherwise the hash is recomputed from Query on each read without
        /// being stored, and it is null when both are null. Assigning null falls back to computing.
        /// </summary>
        public string QueryHash
        {
            get
            {
                if (_queryHash == null && Query != null)
                {
                    return GetHashString(Query);
                }
                else
                {
                    return _queryHash;
                }
            }
            set
            {
                _queryHash = value;
            }
        }

        #endregion

        #region Public static methods

        public static byte[] GetHash(string inputString)
        {
            using HashAlgorithm algorithm = MD5.Create();
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, so MD5's 16 bytes give 32 characters.
        /// </summary>
        public static string GetHashString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetHash(inputString))
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }
        #endregion
    }
}
