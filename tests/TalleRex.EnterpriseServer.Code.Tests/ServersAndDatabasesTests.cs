using System;
using System.Collections.Generic;
using System.Text.Json;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.DatabaseServers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Database;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ServersAndDatabasesTests
    {
        [Fact]
        public void A_records_file_saved_from_the_export_is_read_back_as_the_same_records()
        {
            var exported = new[]
            {
                new ExportDnsRecord { RecordType = DnsRecordType.MX, RecordName = "", RecordData = "mail.x.test", MxPriority = 10, TimeToLive = 3600 },
                new ExportDnsRecord { RecordType = DnsRecordType.TXT, RecordName = "_dmarc", RecordData = "v=DMARC1; p=none" }
            };
            var controller = new ServerController(null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            var records = controller.GetDnsRecordsFromFile(JsonSerializer.SerializeToUtf8Bytes(exported));

            Assert.Equal(2, records.Count);
            Assert.Equal(DnsRecordType.MX, records[0].RecordType);
            Assert.Equal(10, records[0].MxPriority);
            Assert.Equal(3600u, records[0].TimeToLive);
            Assert.Equal("_dmarc", records[1].RecordName);
            Assert.Empty(controller.GetDnsRecordsFromFile(Array.Empty<byte>()));
        }

        [Fact]
        public void A_browser_logon_script_is_built_only_for_one_of_the_spaces_sql_users()
        {
            var packages = global::System.Reflection.DispatchProxy.Create<IPackageController, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)packages).Answer = (name, args) => name switch
            {
                nameof(IPackageController.GetPackageItemsByType) => new List<ServiceProviderItem> { new SqlUser { Id = 4, Name = "ann", PackageId = 3 } },
                nameof(IPackageController.GetPackageServiceId) => 7,
                _ => null
            };
            var controller = new DatabaseServerController(null, null, null, new Defer<IPackageController>(() => packages), null, null, null, null);

            Assert.Null(controller.GetDatabaseBrowserLogonScript(3, "MsSQL2019", "bob"));
            Assert.NotNull(controller.GetDatabaseBrowserLogonScript(3, "MsSQL2019", "ANN"));
        }
    }
}
