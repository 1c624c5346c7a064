using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // EsMapper.PtoAndSecurityTickets (brought in with PtoService): the PTO request pair and the device-owner enum pair.
    public class PtoMapperTests
    {
        [Fact]
        public void PtoRequest_StatusAndApproverName_RoundTrip()
        {
            var entity = new PtoRequestsEntity
            {
                Id = 7, UserId = 3, Status = (int)PtoRequestStatus.Rejected, ApprovedBy = 9,
                User = new UsersEntity { FirstName = "Ann", LastName = "Lee" },
                ApprovedByNavigation = new UsersEntity { FirstName = "Bob", LastName = "Ray" }
            };

            var request = EsMapper.ToPtoRequest(entity);

            Assert.Equal(PtoRequestStatus.Rejected, request.Status);
            Assert.Equal("Ann", request.UserFirstName);
            Assert.Equal("Bob Ray", request.ApprovedByFullName);
            Assert.Equal((int)PtoRequestStatus.Rejected, request.ToPtoRequestsEntity().Status);
            Assert.Null(EsMapper.ToPtoRequest(new PtoRequestsEntity()).ApprovedByFullName);
        }

        [Fact]
        public void DeviceOwnerType_MapsByName_NotByValue()
        {
            // The two enums order their members differently (Aad: Company = 0; TalleRex.EnterpriseServer.Base: Unknown = 0).
            Assert.Equal(DeviceOwnerTypeEnum.Company, EsMapper.ToDeviceOwnerTypeEnum(AadManagedDeviceOwnerType.Company));
            Assert.Equal(DeviceOwnerTypeEnum.Unknown, EsMapper.ToDeviceOwnerTypeEnum(AadManagedDeviceOwnerType.Unknown));
            Assert.Equal(AadManagedDeviceOwnerType.Personal, EsMapper.ToAadManagedDeviceOwnerType(DeviceOwnerTypeEnum.Personal));
        }
    }
}
