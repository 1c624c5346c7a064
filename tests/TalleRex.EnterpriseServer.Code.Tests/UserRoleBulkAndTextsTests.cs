using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles;
using TalleRex.Providers.Base.Common;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The User Roles bulk services' rules that decide before any database read, and the texts they show.
    public class UserRoleBulkAndTextsTests
    {
        [Fact]
        public async Task BulkFixPreviewRefusesMoreThanFiftyUsersBeforeReadingAnything()
        {
            var bulk = new UserRoleBulkService(null, null, null, null, null, null, null);

            var error = await Assert.ThrowsAsync<BusinessErrorException>(
                () => bulk.PreviewFixUserRoleIssuesBulk(1, Enumerable.Range(1, 51).ToList()));

            Assert.Equal("-5330", error.Errors.Single().Code);
        }

        [Fact]
        public void RoleNamesAreJoinedWithTheShippedTexts()
        {
            Assert.Equal("Sales, Support and Admins", UserRolesShared.JoinNames(new[] { "Sales", "Support", "Admins" }));
            Assert.Equal("the User Roles", UserRolesShared.JoinNames(new string[0]));
        }
    }
}
