using System;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    // RemoteAdController's table, and the database's decryption function as queries of
    // WindowsAgentController and DeviceStatsService call it inside OpenCryptoKey.
    public partial class EnterpriseServerContext
    {
        public DbSet<RemoteAdUsersEntity> RemoteAdUsers { get; set; }

        /// <summary>dbo.CYNEDEXDecryptBigString, translated into the query (the key must be open); null for text it cannot decrypt.</summary>
        [DbFunction("CYNEDEXDecryptBigString", "dbo")]
        public static string CYNEDEXDecryptBigString(string value) => throw new NotSupportedException("CYNEDEXDecryptBigString runs only inside a database query.");
    }
}
