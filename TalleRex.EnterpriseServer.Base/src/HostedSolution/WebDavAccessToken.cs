/*
 * Ties a GUID access token to one file path, account and item, along with the date and time at
 * which the token expires.
 */
using TalleRex.Providers.Base.HostedSolution;
using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class WebDavAccessToken
    {
        public int Id { get; set; }
        public string FilePath { get; set; }
        public Guid AccessToken { get; set; }
        public DateTime ExpirationDate { get; set; }
        public int AccountId { get; set; }

        /// <summary>
        /// Space ID
        /// </summary>
        public int ItemId { get; set; }
    }
}
