using System;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Auth;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The authenticator-app second factor (Users/AuthOtpService) without SQL Server.
    public class AuthOtpTests
    {
        private static ITaskManager TaskManager()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(global::System.Reflection.DispatchProxy.Create<IDataProvider, TaskManagerTests.DataProviderRecorder>());
            return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
        }

        [Fact]
        public void TheGeneratedSetupSecretGivesTheAppsSixDigitCode()
        {
            // GenerateAuthOtpSetup writes this secret into the otpauth URL; the app and
            // GetAuthOtpBySecret decode it as Base32.
            var secret = EsCodeCommonUtils.GetRandomString(AuthOtpService.SECRET_LENGTH, false);

            var code = AuthOtpService.GetAuthOtpBySecret(secret);

            Assert.Equal(AuthOtpService.SECRET_LENGTH, secret.Length);
            Assert.Matches("^[0-9]{6}$", code.Code);
            Assert.InRange(code.RemainingSeconds, 1, 30);
        }

        [Fact]
        public void ASecretShorterThanTheMinimumIsRefusedBeforeAnythingIsStored()
        {
            var service = new AuthOtpService(null, TaskManager(), null, null, new MemoryCache(new MemoryCacheOptions()));

            var ex = Assert.ThrowsAny<Exception>(() => service.SetAuthOtpSetup(1, "ABCDEFGH", "123456"));

            Assert.Contains("minimum of the secret length is 48", ex.Message);
        }

        // The password check opens a context but reads nothing from it.
        private class NoDatabase : IDbContextFactory
        {
            public Data.Entity.EnterpriseServerContext Create() => new Data.Entity.EnterpriseServerContext(null, () => "Server=127.0.0.1,1;Database=none");
        }

        [Fact]
        public void AJwtSignInWithoutACodeSendsTheEmailCodeItThenAsksFor()
        {
            var user = new UserInfoInternal { UserId = 5, Username = "ann", Password = "pw", Status = UserStatus.Active, TwoFactorProvider = "Email" };
            var users = global::System.Reflection.DispatchProxy.Create<IUserController, SchedulerTasks2Tests.Answering>();
            var calls = (SchedulerTasks2Tests.Answering)(object)users;
            calls.Answer = (name, _) => name == nameof(IUserController.GetUserByUsernameInternally) ? user : null;
            var jwt = global::System.Reflection.DispatchProxy.Create<IJwtTokenService, SchedulerTasks2Tests.Answering>();
            ((SchedulerTasks2Tests.Answering)(object)jwt).Answer = (name, _) => name == "get_IsEnabled" ? true : null;
            var auth = new AuthController(TaskManager(), null, users, new MemoryCache(new MemoryCacheOptions()), new NoDatabase(),
                null, null, null, null, null, null, null, jwt, null);

            var response = auth.IssueJwtToken(new JwtTokenRequest { Username = "ann", Password = "pw" }, "10.0.0.5");

            Assert.Equal(JwtAuthResultCode.TwoFactorRequired, response.Result);
            var stored = (string)calls.Calls.Single(c => c.Name == nameof(IUserController.ChangeUserTwoFactorToken)).Args[1];
            var sent = calls.Calls.Single(c => c.Name == nameof(IUserController.SendPeerTwoFactorEmail));
            Assert.Equal(stored, sent.Args[2]);
        }
    }
}
