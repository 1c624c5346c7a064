/*
 * Exposes the shared connection string from DataProviderBase, so migration code connects to the
 * same database as the other providers.
 */
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.PackageTemplates;
using TalleRex.Providers;
using TalleRex.Providers.Common;

namespace TalleRex.EnterpriseServer
{
    public static class MigrationProvider
    {
        public static string ConnectionString => DataProviderBase.ConnectionString;
    }
}
