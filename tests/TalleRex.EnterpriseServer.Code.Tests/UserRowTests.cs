using System.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class UserRowTests
    {
        // GetUserByIdInternally answers with one row of the UsersDecrypted view (no SQL Server here); GetUser is the
        // data provider's own.
        public class UserRowSource : global::System.Reflection.DispatchProxy
        {
            private readonly IDataProvider provider = new DataProvider(new ConfigurationBuilder().Build());

            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                if (method.Name != nameof(IDataProvider.GetUserByIdInternally))
                    return method.Invoke(provider, args);
                var table = new DataTable();
                foreach (var column in new[] { "UserID", "RoleID", "StatusID", "OwnerID", "IsPeer", "Username", "Email" })
                    table.Columns.Add(column, column == "IsPeer" ? typeof(bool) : column.EndsWith("ID") ? typeof(int) : typeof(string));
                table.Rows.Add(args[0], 2, 1, 1, true, "__bot-svc-helpdesk", "helpdesk@example.com");
                return table.CreateDataReader();
            }
        }

        [Fact]
        public void A_user_row_signs_its_user_in()
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, UserRowSource>();
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);

            security.Initialize(userId: 5);

            Assert.Equal(5, security.User.UserId);
            Assert.Equal(1, security.User.OwnerId);
            Assert.True(security.User.IsPeer);
            Assert.True(security.User.IsBotServicePeer);
            Assert.Equal(PeerPermContext.Reseller, security.User.AccountType);
        }
    }
}
