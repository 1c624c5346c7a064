using System.Reflection;
using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.System;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The sign-in captcha rule (Auth/RecaptchaManager) that AuthController and WebDavAuthController apply, without SQL Server.
    public class AuthRecaptchaTests
    {
        public class SystemControllerWithCaptcha : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == nameof(ISystemController.GetRecaptchaSettings)
                    ? new RecaptchaSettings { Enable = true, AttempsCount = 2, RememberMinutes = 10, PrivateKey = "key" }
                    : throw new global::System.NotSupportedException(targetMethod.Name);
        }

        [Fact]
        public void FailuresFromOneAddressPastTheLimitRequireAnAnswerForEveryLoginFromIt()
        {
            var cache = new MemoryCache(new MemoryCacheOptions());
            var system = DispatchProxy.Create<ISystemController, SystemControllerWithCaptcha>();

            Assert.True(new RecaptchaManager("ann", "10.0.0.5", cache, system).ValidateRecaptcha(null));
            Assert.False(new RecaptchaManager("ann", "10.0.0.5", cache, system).AddFailedAttempt());
            Assert.False(new RecaptchaManager("bob", "10.0.0.5", cache, system).AddFailedAttempt());
            // The third failure from the address passes AttempsCount 2.
            Assert.True(new RecaptchaManager("carl", "10.0.0.5", cache, system).AddFailedAttempt());

            var dave = new RecaptchaManager("dave", "10.0.0.5", cache, system);
            Assert.False(dave.ValidateRecaptcha(""));
            Assert.Equal("Required but not provided", dave.RejectionReason);
            Assert.True(new RecaptchaManager("dave", "10.0.0.6", cache, system).ValidateRecaptcha(null));

            // A successful sign-in clears the address's count.
            dave.ResetAttempts();
            Assert.True(new RecaptchaManager("erin", "10.0.0.5", cache, system).ValidateRecaptcha(null));
        }
    }
}
