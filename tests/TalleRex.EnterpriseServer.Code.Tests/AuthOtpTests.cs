using System;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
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
    }
}
