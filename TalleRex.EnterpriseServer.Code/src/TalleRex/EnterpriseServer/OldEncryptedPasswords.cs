/*
 * Holds the single Pass string that GetAllEncrypteds reads from each row.
 */
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers;

namespace TalleRex.EnterpriseServer
{
    public class OldEncryptedPasswords
    {
        public string Pass { get; set; }
    }
}
