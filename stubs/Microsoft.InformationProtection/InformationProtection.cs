// Stand-in for Microsoft.InformationProtection (the Microsoft Information Protection file SDK), which no registry here
// serves. Plain stand-in: there is no protection service. The local objects (context, profile, settings, descriptors)
// are created as the callers expect; adding a file engine asks the caller's auth delegate for a token and then fails
// as an unreachable protection service (labels and protection keys come only from that service). Only the members
// TalleRex.EnterpriseServer.Code calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.InformationProtection.File;

namespace Microsoft.InformationProtection
{
    public enum MipComponent { Policy, Protection, File }
    public enum LogLevel { Trace, Info, Warning, Error }
    public enum CacheStorageType { InMemory, OnDisk, OnDiskEncrypted }
    public enum Consent { AcceptAlways, Accept, Reject }
    public enum AssignmentMethod { Standard, Privileged, Auto }

    public class ApplicationInfo
    {
        public string ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
    }

    public class Identity
    {
        public Identity(string email) { Email = email; }
        public string Email { get; }
    }

    public interface IAuthDelegate
    {
        string AcquireToken(Identity identity, string authority, string resource, string claims);
    }

    public interface IConsentDelegate
    {
        Consent GetUserConsent(string url);
    }

    public class MipConfiguration
    {
        public MipConfiguration(ApplicationInfo appInfo, string path, LogLevel logLevel, bool isOfflineOnly)
        {
            ApplicationInfo = appInfo;
            Path = path;
            LogLevel = logLevel;
            IsOfflineOnly = isOfflineOnly;
        }
        public ApplicationInfo ApplicationInfo { get; }
        public string Path { get; }
        public LogLevel LogLevel { get; }
        public bool IsOfflineOnly { get; }
    }

    public class MipContext : IDisposable
    {
        internal MipContext(MipConfiguration configuration) { Configuration = configuration; }
        public MipConfiguration Configuration { get; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }

    public class Label
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<Label> Children { get; } = new List<Label>();
    }

    public class UserRights
    {
        public UserRights(List<string> users, List<string> rights) { Users = users; Rights = rights; }
        public List<string> Users { get; }
        public List<string> Rights { get; }
    }

    public class ProtectionDescriptor
    {
        public ProtectionDescriptor(List<UserRights> userRights) { UserRights = userRights; }
        public List<UserRights> UserRights { get; }
    }

    public class ProtectionSettings { }

    public class LabelingOptions
    {
        public AssignmentMethod AssignmentMethod { get; set; }
    }

    public static class MIP
    {
        private static MipComponent? _component;

        public static void Initialize(MipComponent component) { _component = component; }

        public static MipContext CreateMipContext(MipConfiguration configuration)
        {
            if (configuration?.ApplicationInfo == null) throw new ArgumentNullException(nameof(configuration));
            return new MipContext(configuration);
        }

        public static Task<IFileProfile> LoadFileProfileAsync(FileProfileSettings settings)
        {
            if (_component != MipComponent.File) throw new InvalidOperationException("MIP is not initialized for the File component.");
            if (settings?.MipContext == null || settings.MipContext.IsDisposed) throw new ObjectDisposedException(nameof(MipContext));
            return Task.FromResult<IFileProfile>(new FileProfile(settings));
        }
    }
}

namespace Microsoft.InformationProtection.File
{
    public class FileProfileSettings
    {
        public FileProfileSettings(MipContext mipContext, CacheStorageType cacheStorageType, IConsentDelegate consentDelegate)
        {
            MipContext = mipContext;
            CacheStorageType = cacheStorageType;
            ConsentDelegate = consentDelegate;
        }
        public MipContext MipContext { get; }
        public CacheStorageType CacheStorageType { get; }
        public IConsentDelegate ConsentDelegate { get; }
    }

    public class FileEngineSettings
    {
        public FileEngineSettings(string engineId, IAuthDelegate authDelegate, string clientData, string locale)
        {
            EngineId = engineId;
            AuthDelegate = authDelegate;
            ClientData = clientData;
            Locale = locale;
        }
        public string EngineId { get; }
        public IAuthDelegate AuthDelegate { get; }
        public string ClientData { get; }
        public string Locale { get; }
        public Identity Identity { get; set; }
    }

    public interface IFileProfile : IDisposable
    {
        Task<IFileEngine> AddEngineAsync(FileEngineSettings settings);
    }

    public interface IFileEngine : IDisposable
    {
        List<Label> SensitivityLabels { get; }
        Label GetLabelById(string labelId);
        Task<IFileHandler> CreateFileHandlerAsync(Stream inputStream, string inputFilePath, bool isAuditDiscoveryEnabled);
    }

    public interface IFileHandler
    {
        string OutputFileName { get; }
        void SetProtection(ProtectionDescriptor protectionDescriptor, ProtectionSettings protectionSettings);
        void SetLabel(Label label, LabelingOptions labelingOptions, ProtectionSettings protectionSettings);
        Task<bool> CommitAsync(Stream outputStream);
    }

    internal class FileProfile : IFileProfile
    {
        private readonly FileProfileSettings _settings;

        public FileProfile(FileProfileSettings settings) { _settings = settings; }

        public Task<IFileEngine> AddEngineAsync(FileEngineSettings settings)
        {
            if (settings?.AuthDelegate == null) throw new ArgumentNullException(nameof(settings));
            // The engine signs in first, as the service would ask it to; the token is then of no use here.
            settings.AuthDelegate.AcquireToken(settings.Identity, null, "https://syncservice.o365syncservice.com/", null);
            throw new NotSupportedException("The Microsoft Information Protection service cannot be reached from this build (stand-in SDK).");
        }

        public void Dispose() { }
    }
}
