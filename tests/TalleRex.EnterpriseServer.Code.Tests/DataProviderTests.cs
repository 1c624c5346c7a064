using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Code.Data;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class DataProviderTests
    {
        [Fact]
        public void CallsTheStoredProcedureOnTheConfiguredServer()
        {
            // Nothing listens on port 1 of this machine: the call reaches SqlClient's connect and fails there.
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["ConnectionStrings:EnterpriseServer"] = "Server=tcp:127.0.0.1,1;Database=EnterpriseServer;User ID=sa;Password=x;Connect Timeout=3;Encrypt=false"
                })
                .Build();
            IDataProvider provider = new DataProvider(configuration);

            var error = Assert.Throws<SqlException>(() => provider.GetSystemSettings("SmtpSettings"));

            Assert.Contains("network-related", error.Message);
        }
    }
}
