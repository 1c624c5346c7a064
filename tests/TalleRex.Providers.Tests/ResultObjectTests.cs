using System;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using Xunit;

namespace TalleRex.Providers.Tests
{
    public class ResultObjectTests
    {
        [Fact]
        public void NewResultIsNotSuccessUntilCallerSaysSo()
        {
            Assert.False(new ResultObject().IsSuccess);
            Assert.Empty(new IntResult().ErrorCodes);
        }

        [Fact]
        public void AddErrorFailsResultAndKeepsCodeThenExceptionMessage()
        {
            var result = new ResultObject { IsSuccess = true };

            result.AddError("MICROSOFT_ONLINE_SERVICES_CLEAN_UP", new InvalidOperationException("Tenant is locked"));

            Assert.False(result.IsSuccess);
            Assert.Equal(new[] { "MICROSOFT_ONLINE_SERVICES_CLEAN_UP", "Tenant is locked" }, result.ErrorCodes);
        }

        [Fact]
        public void AddErrorWithoutCodeOrWithTheMessageAsCodeRecordsTheMessageOnce()
        {
            var result = new ResultObject { IsSuccess = true };
            var ex = new NullReferenceException("Organization not found");

            result.AddError("", ex);
            result.AddError(ex.Message, ex);
            result.AddError("Package is not active", null);

            Assert.Equal(new[] { "Organization not found", "Organization not found", "Package is not active" }, result.ErrorCodes);
        }

        [Fact]
        public void BaseLayerResultsAreProviderResults()
        {
            TalleRex.Providers.Common.ResultObject result = new TalleRex.Providers.Base.ResultObjects.IntResult { IsSuccess = true, Value = 5 };

            result.AddError("DoesNotExist");

            Assert.False(result.IsSuccess);
            Assert.Equal("DoesNotExist", Assert.Single(result.ErrorCodes));
        }
    }
}
