using System;
using System.IO;
using System.Linq;
using System.Text;
using TalleRex.Providers.OS;
using Xunit;

namespace TalleRex.Providers.Small.Tests
{
    /// <summary>The Unix OS provider (TalleRex.Core.Unix) on this machine's file system.</summary>
    public class UnixProviderTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("unixos").FullName;
        private readonly IOperatingSystem os = new Unix();

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void OnUnixTheRuntimesOperatingSystemIsTheUnixProvider()
        {
            if (OperatingSystem.IsWindows()) return;

            // As TalleRex.Core.Web's RemoteServer.TraceRoute takes it.
            Assert.IsType<Unix>((IOperatingSystem)TalleRex.Core.Runtime.OS);
        }

        [Fact]
        public void PackageFoldersAreCreatedUnderAFreeNameAndListedFoldersFirst()
        {
            var first = os.CreatePackageFolder(Path.Combine(dir, "pkg"));
            var second = os.CreatePackageFolder(Path.Combine(dir, "pkg"));
            os.UpdateFileTextContent(Path.Combine(first, "a.txt"), "hello");
            os.CreateDirectory(Path.Combine(first, "z-logs"));

            Assert.Equal(Path.Combine(dir, "pkg"), first);
            Assert.Equal(Path.Combine(dir, "pkg2"), second);
            var files = os.GetFiles(first);
            Assert.Equal(new[] { "z-logs", "a.txt" }, files.Select(f => f.Name));
            Assert.True(files[0].IsDirectory);
            Assert.Equal(5, files[1].Size);
            Assert.Equal(Encoding.UTF8.GetBytes("lo"), os.GetFileBinaryChunk(Path.Combine(first, "a.txt"), 3, 10));
            Assert.Null(os.GetFile(Path.Combine(first, "missing")));
        }

        [Fact]
        public void ZippedFilesAndFoldersUnzipUnderTheirPathsBelowTheRoot()
        {
            var site = Path.Combine(dir, "site");
            Directory.CreateDirectory(Path.Combine(site, "css"));
            File.WriteAllText(Path.Combine(site, "index.html"), "<p>");
            File.WriteAllText(Path.Combine(site, "css", "main.css"), "p{}");
            var zip = Path.Combine(dir, "site.zip");

            os.ZipFiles(zip, site, new[] { "index.html", "css" });
            var written = os.UnzipFiles(zip, Path.Combine(dir, "copy"));

            Assert.Equal(2, written.Length);
            Assert.Equal("p{}", File.ReadAllText(Path.Combine(dir, "copy", "css", "main.css")));
            Assert.Equal(new[] { "css/main.css", "index.html" },
                os.GetFilesRecursive(Path.Combine(dir, "copy"), "").Select(f => f.Name.Replace('\\', '/')).OrderBy(n => n));
        }

        [Fact]
        public void DeletingALinkKeepsItsTargetAndOnlyEmptyFoldersAreSwept()
        {
            if (OperatingSystem.IsWindows()) return;
            var data = Path.Combine(dir, "data");
            Directory.CreateDirectory(Path.Combine(data, "empty", "deeper"));
            File.WriteAllText(Path.Combine(data, "keep.txt"), "x");
            var link = Path.Combine(dir, "current");
            os.Link(link, data, TalleRex.Providers.Base.Core.FileLinkType.Soft);

            os.DeleteFile(link);
            os.DeleteEmptyDirectories(new[] { data });

            Assert.False(File.Exists(link) || Directory.Exists(link));
            Assert.True(File.Exists(Path.Combine(data, "keep.txt")));
            Assert.False(Directory.Exists(Path.Combine(data, "empty")));
        }
    }
}
