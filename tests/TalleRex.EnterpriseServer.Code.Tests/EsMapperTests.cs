using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // EsMapper (Riok.Mapperly-generated with TalleRex.EnterpriseServer.Code's own hand-written parts) between the EF rows and the models.
    public class EsMapperTests
    {
        [Fact]
        public void DomainRecordTicketKeepsItsRecordTypeAsTheStoredByteAndBack()
        {
            var ticket = new ConnectWiseDomainRecordsDoesNotExist
            {
                Id = 7, PackageId = 12, DomainId = 30, TicketId = 4411, IsTicketClosed = true,
                Type = ConnectWiseDomainRecordsDoesNotExistType.SPF
            };

            var row = ticket.ToConnectWiseDomainRecordsDoesNotExistEntity();
            Assert.Equal((byte)ConnectWiseDomainRecordsDoesNotExistType.SPF, row.TypeId);
            Assert.Equal(4411, row.TicketId);
            Assert.True(row.IsTicketClosed);

            var back = row.ToConnectWiseDomainRecordsDoesNotExist();
            Assert.Equal(ConnectWiseDomainRecordsDoesNotExistType.SPF, back.Type);
            Assert.Equal(30, back.DomainId);
            Assert.Null(((ConnectWiseDomainRecordsDoesNotExist)null).ToConnectWiseDomainRecordsDoesNotExistEntity());
        }

        [Fact]
        public void SchedulingGroupListsAreStoredCommaJoinedAndAnUpdateReplacesThem()
        {
            var group = new SchedulingGroupExt
            {
                Name = "Helpdesk",
                ConnectWiseBoardsIds = new List<int> { 3, 5 },
                NotificationPeerIds = null,
                TestModeActions = new List<string> { "NoEmail", "NoTicket" },
                SchedulingPriorities = new[] { TicketPriority.Low, TicketPriority.High }
            };

            var row = EsMapper.ToSchedulingGroupsEntity(group);
            Assert.Equal("3,5", row.ConnectWiseBoardIds);
            Assert.Null(row.NotificationPeerIds);
            Assert.Equal("NoEmail,NoTicket", row.TestModeActions);
            Assert.Equal("1,3", row.SchedulingPriorities);

            group.ConnectWiseBoardsIds = new List<int> { 8 };
            group.Name = null;
            EsMapper.UpdateSchedulingGroupsEntity(group, row);
            Assert.Equal("8", row.ConnectWiseBoardIds);
            Assert.Null(row.Name);
        }
    }
}
