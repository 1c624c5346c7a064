using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DnsServers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.StorageSpaceSelectors;
using TalleRex.EnterpriseServer.Code.HostedSolution.Managers;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.OS;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class DnsAndStorageSpaceSelectionTests
    {
        [Fact]
        public void Global_dns_templates_expand_their_tokens_and_take_their_own_ip_before_the_service_ip()
        {
            var dns = new DnsServerController(null, null, null, null, null, null);
            var templates = new List<GlobalDnsRecord>
            {
                new GlobalDnsRecord { RecordType = "A", RecordName = "www", RecordData = "", ExternalIP = "203.0.113.7" },
                new GlobalDnsRecord { RecordType = "A", RecordName = "[host_name]", RecordData = "" },
                new GlobalDnsRecord { RecordType = "MX", RecordName = "", RecordData = "mail.[domain_name]", MxPriority = 10 },
                new GlobalDnsRecord { RecordType = "CNAME", RecordName = "ftp", RecordData = "" }
            };

            var records = dns.BuildDnsResourceRecords(templates, "shop", "example.test", "198.51.100.2");

            Assert.Equal(3, records.Count);
            Assert.Equal(("www", "203.0.113.7"), (records[0].RecordName, records[0].RecordData));
            Assert.Equal(("shop", "198.51.100.2"), (records[1].RecordName, records[1].RecordData));
            Assert.Equal((DnsRecordType.MX, "mail.example.test", 10), (records[2].RecordType, records[2].RecordData, records[2].MxPriority));
        }

        [Fact]
        public void Best_storage_space_is_the_enabled_one_with_most_room_that_still_fits_the_quota()
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("ServiceId", typeof(int));
            table.Columns.Add("FsrmQuotaSizeBytes", typeof(long));
            table.Columns.Add("UsedSizeBytes", typeof(long));
            table.Columns.Add("IsDisabled", typeof(bool));
            table.Rows.Add(1, 10, 1000L, 900L, false);
            table.Rows.Add(2, 10, 5000L, 0L, true);
            table.Rows.Add(3, 11, 2000L, 1200L, false);
            table.Rows.Add(4, 12, 1500L, 600L, false);

            string askedGroup = null;
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)data).Answer = (name, args) =>
            {
                askedGroup = (string)args[0];
                return name == nameof(IDataProvider.GetStorageSpacesByResourceGroupName) ? table.CreateDataReader() : null;
            };
            var selector = new StorageSpaceSelector(data);

            Assert.Equal(4, selector.FindBest(1, "OS", 700, QuotaType.Hard).Id);
            Assert.Equal("OS", askedGroup);
            Assert.Null(selector.FindBest(1, "OS", 901, QuotaType.Hard));
            Assert.Equal(new[] { 3 }, selector.GetAvailableStorageSpaces("OS", 11).Select(s => s.Id).ToArray());
        }

        [Fact]
        public void Deleting_an_items_folders_tries_each_one_and_gathers_the_failures()
        {
            var rows = new DataTable();
            rows.Columns.Add("ID", typeof(int));
            rows.Columns.Add("StorageSpaceId", typeof(int));
            rows.Columns.Add("ItemID", typeof(int));
            rows.Rows.Add(11, 1, 5);
            rows.Rows.Add(12, 2, 5);
            var folders = new DataSet();
            folders.Tables.Add(new DataTable());
            folders.Tables.Add(rows);

            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)data).Answer = (name, args) =>
                name == nameof(IDataProvider.GetEnterpriseFoldersFast) ? folders : null;
            var storage = global::System.Reflection.DispatchProxy.Create<ICynedexStorageSpacesController, SchedulerTasks2Tests.Answering>();
            var storageCalls = (SchedulerTasks2Tests.Answering)(object)storage;
            storageCalls.Answer = (name, args) =>
            {
                var result = new ResultObject { IsSuccess = true };
                if ((int)args[1] == 11)
                    result.AddError("share in use");
                return result;
            };
            var manager = new OrganizationFoldersManager(data, null, new Defer<ICynedexStorageSpacesController>(() => storage), null);

            var deleted = manager.DeleteFolders(5);

            Assert.Equal(new[] { (1, 11), (2, 12) }, storageCalls.Calls.Select(c => ((int)c.Args[0], (int)c.Args[1])).ToArray());
            Assert.False(deleted.IsSuccess);
            Assert.Equal(new[] { "share in use" }, deleted.ErrorCodes);
        }
    }
}
