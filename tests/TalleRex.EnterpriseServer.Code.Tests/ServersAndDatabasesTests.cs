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
    
        [Fact]
        public void A_page_of_privileged_access_requests_carries_the_count_and_the_rows_with_their_statuses()
        {
            var count = new global::System.Data.DataTable();
            count.Columns.Add("Count", typeof(int));
            count.Rows.Add(41);
            var rows = new global::System.Data.DataTable();
            foreach (var (name, type) in new[] { ("Id", typeof(int)), ("AccessUserId", typeof(int)), ("TimeToLeave", typeof(int)), ("AccessStatus", typeof(int)),
                         ("CurrentAccessStatus", typeof(int)), ("AccessUserUsername", typeof(string)), ("UpdatedBy", typeof(int)) })
                rows.Columns.Add(name, type);
            rows.Rows.Add(7, 12, 3600, 2, 3, "ann", DBNull.Value);
            var data = global::System.Reflection.DispatchProxy.Create<TalleRex.EnterpriseServer.Code.Data.IDataProvider, SchedulerTasks2Tests.Answering>();
            var calls = (SchedulerTasks2Tests.Answering)(object)data;
            calls.Answer = (name, args) => new global::System.Data.DataTableReader(new[] { count, rows });
            var security = new TalleRex.EnterpriseServer.Code.Common.SecurityContext(new Microsoft.AspNetCore.Http.HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: 1);
            var controller = new ServerController(null, null, null, null, data, null, null, null, null, null, null, null, null, security, null, null, null, null);

            var page = controller.GetPAMRequestsPaged("", "", "", 40, 10, 0, 0, 0, null, null, 0);

            Assert.Equal(41, page.Count);
            var request = Assert.Single(page.Items);
            Assert.Equal((7, 12, 3600, "ann", (int?)null), (request.Id, request.AccessUserId, request.TimeToLeave, request.AccessUserUsername, request.UpdatedBy));
            Assert.Equal(TalleRex.EnterpriseServer.Base.System.PrivilegedAccessManagementRequestStatusEnum.Approved, request.AccessStatus);
            Assert.Equal(TalleRex.EnterpriseServer.Base.System.PamCurrentAccessStatus.Revoked, request.CurrentAccessStatus);
            Assert.Equal((1, 40, 10), ((int)calls.Calls[0].Args[0], (int)calls.Calls[0].Args[4], (int)calls.Calls[0].Args[5]));
        }
}
}
