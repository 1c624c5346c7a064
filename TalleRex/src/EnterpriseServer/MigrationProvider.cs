/*
 * Exposes the shared base connection string through a static class that needs no provider
 * instance.
 */
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreBase;
using TalleRex.EnterpriseServer.Data;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Data;
using TalleRex.EnterpriseServer.Code.Model.Api;

namespace TalleRex.EnterpriseServer
{
    public static class MigrationProvider
    {
        public static string ConnectionString => DataProviderBase.ConnectionString;
    }
}
