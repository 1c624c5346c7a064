using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.Base;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport.SocIntake;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // ConnectWise jobs that run without the ConnectWise API, Azure or SQL Server: the SOC e-mail ticket
    // intake (which polled tickets go to the security queue, with which organization; the lookups and
    // the bus are the seams the service is built on) and the ticket history kept in the Azure index.
    public class ConnectWiseTicketsTests
    {
        private sealed class Lookups : ISocEmailTicketIntakeLookups
        {
            public bool IsSocPipelineEnabled() => true;
            public IReadOnlyCollection<string> GetSocBoardNames() => new[] { " SOC " };
            public HashSet<int> GetIncidentOrRiskLinkedTicketIds(IReadOnlyCollection<int> ticketIds) => new HashSet<int> { 2 };
            public IReadOnlyCollection<CompanyOrganizationRule.Candidate> GetOrganizationCandidates(string companyIdentifier) =>
                companyIdentifier switch
                {
                    "Contoso" => new[] { new CompanyOrganizationRule.Candidate(11, new[] { "contoso.test" }) },
                    "Shared" => new[]
                    {
                        new CompanyOrganizationRule.Candidate(21, new[] { "north.test" }),
                        new CompanyOrganizationRule.Candidate(22, new[] { "south.test" })
                    },
                    _ => new CompanyOrganizationRule.Candidate[0]
                };
        }

        private sealed class Bus : IAzureBusConnector
        {
            public readonly List<(QueueType? Queue, TicketBusMessage Message)> Sent = new List<(QueueType?, TicketBusMessage)>();

            public Task SendMessages(QueueType? queueType, TicketBusMessage[] messages, CancellationToken cancellationToken)
            {
                Sent.AddRange(messages.Select(m => (queueType, m)));
                return Task.CompletedTask;
            }
        }

        private static TicketIndex Ticket(string id, string board, string company, string contact = null, bool closed = false) =>
            new TicketIndex
            {
                Id = id,
                Board = new ConnectWiseRefIdIdentifier { Name = board },
                Company = new ConnectWiseRefNameIdentifier { Identifier = company },
                ContactEmailAddress = contact,
                ClosedFlag = closed
            };

        private static ITaskManager TaskManager()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(global::System.Reflection.DispatchProxy.Create<IDataProvider, TaskManagerTests.DataProviderRecorder>());
            return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
        }

        [Fact]
        public async Task OnlyOpenUnlinkedSocBoardTicketsOfOneOrganizationReachTheSecurityQueue()
        {
            var taskManager = TaskManager();
            var bus = new Bus();
            var service = new SocEmailTicketIntakeService(new Lookups(), bus, taskManager);

            var sent = await service.SendMessagesAsync(new[]
            {
                Ticket("1", "soc", "Contoso"),                          // sent to organization 11
                Ticket("2", "SOC", "Contoso"),                          // already linked to an incident or risk
                Ticket("3", "Help Desk", "Contoso"),                    // not a SOC board
                Ticket("4", "SOC", "Contoso", closed: true),            // closed
                Ticket("5", "SOC", "Shared", "ann@south.test"),         // two organizations: the requester's domain picks 22
                Ticket("6", "SOC", "Shared", "bob@elsewhere.test"),     // two organizations, no domain match: ambiguous
                Ticket("7", "SOC", "Unknown"),                          // no organization
                Ticket("x", "SOC", "Contoso")                           // no numeric id
            }, CancellationToken.None);

            Assert.Equal(2, sent);
            Assert.All(bus.Sent, s => Assert.Equal(QueueType.Security, s.Queue));
            var byTicket = bus.Sent.ToDictionary(s => s.Message.TicketId, s => JsonConvert.DeserializeObject<SecurityBusMessageData>(s.Message.MessageData));
            Assert.Equal(new[] { "1", "5" }, byTicket.Keys.OrderBy(k => k));
            Assert.Equal("11", byTicket["1"].OrgItemId);
            Assert.Equal("22", byTicket["5"].OrgItemId);
            Assert.Equal(RiskyType.EmailTicket, byTicket["1"].RiskyType);
        }

        // The ticket history the Azure index keeps: each change adds a revision whose patch turns the
        // new ticket back into the old one, leaving out the aggregated Text fields.
        [Fact]
        public void AChangedTicketGetsARevisionThatRevertsItsFieldsButNotItsTextAggregates()
        {
            var service = new TicketVersionService(null, TaskManager());
            var stored = new TicketIndexWithHistory { Id = "9", Summary = "Printer down", PublicNotesText = "old notes" };
            stored.History.Add(new HistoryItemField { Revision = 1, RevertPatch = new string[0] });
            var current = new TicketIndex { Id = "9", Summary = "Printer down on floor 2", PublicNotesText = "new notes" };

            var result = service.AddHistoryToTickets(new List<TicketIndex> { current, new TicketIndex { Id = "10", Summary = "New" } },
                new List<TicketIndexWithHistory> { stored });

            var changed = result.Single(t => t.Id == "9");
            Assert.Equal(new[] { 1, 2 }, changed.History.Select(h => h.Revision));
            var patch = changed.History[1].RevertPatch;
            Assert.Contains("{\"op\":\"replace\",\"path\":\"/Summary\",\"value\":\"Printer down\"}", patch);
            Assert.DoesNotContain(patch, op => op.Contains("PublicNotesText"));

            // A ticket the index does not hold yet starts at revision 1 with nothing to revert.
            var added = Assert.Single(result.Single(t => t.Id == "10").History);
            Assert.Equal(1, added.Revision);
            Assert.Empty(added.RevertPatch);
        }
    }
}
