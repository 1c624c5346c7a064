using System;
using System.IO;
using TalleRex.Core;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    public class UnixFileSystemTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("unixfs").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void LinkMakesASymbolicLinkEvenWhenThePathsHoldQuotesAndSpaces()
        {
            if (OperatingSystem.IsWindows()) return;
            var target = Path.Combine(dir, "it's the target.txt");
            File.WriteAllText(target, "x");
            var link = Path.Combine(dir, "my link");

            new UnixFileSystemAccess().Link(link, target);

            Assert.Equal(target, new FileInfo(link).LinkTarget);
        }
    }
}
