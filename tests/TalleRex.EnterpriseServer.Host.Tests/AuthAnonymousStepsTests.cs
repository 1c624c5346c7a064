using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Moq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Client;
using TalleRex.EnterpriseServer.Code.Users;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    /// <summary>
    /// The portal's steps before sign-in (esAuthentication, posted without credentials) through the server as Program
    /// starts it: the restore page's account checks and the second factor's code the portal makes.
    /// </summary>
    public class AuthAnonymousStepsTests
    {
        static async Task<(Microsoft.Extensions.Hosting.IHost Host, esAuthentication Client)> StartAsync(Mock<IUserController> users)
        {
            var host = await StartupPipelineTests.StartAsync(testServices: s => s.AddScoped(_ => users.Object));
            return (host, new esAuthentication { EnviromentHelper = new ApiEnviromentHelper("http://localhost/"), ExternalHttpClient = host.GetTestClient() });
        }

        [Fact]
        public async Task RestorePageLearnsTheAccountItsPendingInvitationAndItsExpiry()
        {
            var users = new Mock<IUserController>();
            users.Setup(u => u.GetUserByUsername("ann", "10.0.0.5")).Returns(new UserInfo { UserId = 40, Username = "ann" });
            users.Setup(u => u.GetPeerInvitationByUserId(40)).Returns(new PeerInvitation { UserId = 40, InviteCode = "invite-secret" });
            users.Setup(u => u.PeerInvitationIsExpired(41)).Returns(true);
            var (host, client) = await StartAsync(users);
            using (host)
            {
                Assert.Equal(40, client.GetUserIdByUsername("ann", "10.0.0.5"));
                Assert.Equal(0, client.GetUserIdByUsername("nobody", "10.0.0.5"));

                var invitation = client.GetPeerInvitationByUserId(40);
                Assert.Equal(40, invitation.UserId);
                // The invitation's code signs the peer in: an anonymous caller never gets it.
                Assert.Null(invitation.InviteCode);
                Assert.Null(client.GetPeerInvitationByUserId(41));

                Assert.True(client.PeerInvitationIsExpired(41));
                Assert.False(client.PeerInvitationIsExpired(40));
            }
        }

        [Fact]
        public async Task TwoFactorCodeIsKeptAndSentOnlyForTheAccountOfTheCredentials()
        {
            var ann = new UserInfo { UserId = 40, Username = "ann", Email = "ann@contoso.test" };
            var users = new Mock<IUserController>();
            users.Setup(u => u.GetUserByUsernamePassword("ann", "secret", It.IsAny<string>())).Returns(ann);
            var (host, client) = await StartAsync(users);
            using (host)
            {
                client.SetTwoFactorToken("ann", "secret", "10.0.0.5", "482913");
                client.SendPeerTwoFactorCodeEmail("ann", "secret", "482913", "10.0.0.5");
                client.SendPeerTwoFactorCodeSms("ann", "secret", "482913", "10.0.0.5");

                Assert.ThrowsAny<Exception>(() => client.SetTwoFactorToken("ann", "guess", "10.0.0.5", "111111"));
                Assert.ThrowsAny<Exception>(() => client.SendPeerTwoFactorCodeEmail("ann", "guess", "111111", "10.0.0.5"));

                users.Verify(u => u.ChangeUserTwoFactorToken(40, "482913"), Times.Once);
                users.Verify(u => u.ChangeUserTwoFactorToken(It.IsAny<int>(), "111111"), Times.Never);
                users.Verify(u => u.SendPeerTwoFactorEmail(ann, "482913"), Times.Once);
                users.Verify(u => u.SendPeerTwoFactorEmail(It.IsAny<UserInfo>(), "111111"), Times.Never);
                users.Verify(u => u.SendPeerTwoFactorCodeSms(ann, "482913"), Times.Once);
            }
        }
    }
}
