using Microsoft.InformationProtection;
using Microsoft.InformationProtection.File;
using TalleRex.Base;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.EnterpriseServer.Code.Tasks;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureInformationProtection
{
    /// <summary>
    /// Represents an instance of the Azure Information Protection client.
    /// </summary>
    public class AzureInformationProtectionClient : IDisposable
    {
        private AipClientOptions _aipClientOptions;
        private IHttpClientFactory _httpClientFactory;
        private MipContextService _mipContextService;

        #region Public Constructors

        public AzureInformationProtectionClient(AipClientOptions aipClientOptions, IHttpClientFactory httpClientFactory, MipContextService mipContextService)
        {
            _aipClientOptions = aipClientOptions;
            _httpClientFactory = httpClientFactory;
            _mipContextService = mipContextService;
        }

        #endregion

        #region MIP File API
        private IFileEngine _fileEngine;
        private IFileProfile _fileProfile;
        private ITaskManager _taskManager;

        /// <summary>
        /// Must run before ProtectDocumentAndAddLabel or GetSensitivityLabels, which use the engine
        /// without a null check. Calling it again replaces the profile and engine without disposing
        /// the old ones.
        /// </summary>
        public void Initialize(ITaskManager taskManager)
        {
            // save taskmanager
            _taskManager = taskManager;

            // initialize MIP
            MIP.Initialize(MipComponent.File);

            // log
            taskManager.Write("Initialized MIP for File API operations");

            // get client info
            var appInfo = new ApplicationInfo
            {
                ApplicationId = _aipClientOptions.ClientId,
                ApplicationName = _aipClientOptions.AppName,
                ApplicationVersion = "1.0.0",
            };

            // log
            taskManager.Write("Created ApplicationInfo");

            // create context
            var mipContext = _mipContextService.GetMipContext(appInfo);

            // log
            taskManager.Write("Created MipContext");

            // create profile settings
            var profileSettings = new FileProfileSettings(mipContext, CacheStorageType.OnDiskEncrypted, new ConsentDelegateImplementation());

            // log
            taskManager.Write("Created FileProfileSettings");

            // create and load profile
            _fileProfile = Task.Run(async () => await MIP.LoadFileProfileAsync(profileSettings)).Result;

            // log
            taskManager.Write("Loaded FileProfile");

            // create the authentication delegate
            var authDelegate =
                new AuthDelegateImplementation(
                    _aipClientOptions.TenantId,
                    _aipClientOptions.ClientId,
                    _aipClientOptions.ClientSecret,
                    _aipClientOptions.RefreshToken,
                    _httpClientFactory);

            // log
            taskManager.Write("Instantiated AuthDelegateImplementation");

            // create the engine
            var engineSettings =
                new FileEngineSettings(_aipClientOptions.AipUserName, authDelegate, string.Empty, "en-US")
                {
                    Identity = new Identity(_aipClientOptions.AipUserName)
                };

            // log
            taskManager.Write("Created FileEngineSettings");

            // Task.Run with .Result blocks the caller until the engine is added; a failure comes
            // out as an AggregateException.
            _fileEngine = Task.Run(async () => await _fileProfile.AddEngineAsync(engineSettings)).Result;

            // log
            taskManager.Write("Added FileEngine to Profile");
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// The engine is disposed before the profile it was added to. Both fields are nulled, so a
        /// second call does nothing.
        /// </summary>
        public void Dispose()
        {
            _fileEngine?.Dispose();
            _taskManager?.Write("fileEngine disposed");

            _fileProfile?.Dispose();
            _taskManager?.Write("fileProfile disposed");

            _fileEngine = null;
            _fileProfile = null;
        }

        #endregion

        #region Azure Information Protection

        /// <summary>
        /// Protects a document (intended use is with text-searchable PDFs).
        /// </summary>
        /// <returns>The protected document.</returns>
        public byte[] ProtectDocumentAndAddLabel(byte[] fileData, string fileName, string[] users,
            string[] permissions, string aipLabelId, ITaskManager taskManager, out string outputFileName)
        {
            // out file name
            outputFileName = null;

            // The name is passed to the handler only as a path hint, so its extension decides the
            // file type; no file is read from disk.
            var inputFilePath = fileName;

            // create a memory stream from the file data array
            using (var inputStream = new MemoryStream(fileData))
            {
                // The taskManager passed in is used for logging, not the one saved by Initialize,
                // and it may be null.
                if (taskManager != null)
                {
                    taskManager.Write("before _fileEngine.CreateFileHandlerAsync");
                }

                // create a file handle from the file stream and add a filename
                var handler = Task.Run(async () => await _fileEngine.CreateFileHandlerAsync(
                    inputStream, inputFilePath, false)).Result;

                if (taskManager != null)
                {
                    taskManager.Write("before handler.SetProtection");
                }

                // set the rights
                handler.SetProtection(new ProtectionDescriptor(
                    new List<UserRights> { new (users.ToList(), permissions.ToList())}), new ProtectionSettings());

                // set the sensitivity label if specified
                if (!aipLabelId.IsNullOrEmpty() && Guid.TryParse(aipLabelId, CultureInfo.InvariantCulture, out _))
                {
                    // create empty labeling options
                    var labellingOptions = new LabelingOptions()
                    {
                        AssignmentMethod = AssignmentMethod.Standard,
                    };

                    if (taskManager != null)
                    {
                        taskManager.Write("before _fileEngine.GetLabelById");
                    }

                    // fetch the label
                    var label = _fileEngine.GetLabelById(aipLabelId);

                    if (taskManager != null)
                    {
                        taskManager.Write("before handler.SetLabel");
                    }
                    
                    // set the label
                    handler.SetLabel(label, labellingOptions, new ProtectionSettings());
                }

                // output stream - we're using a memory stream here, but you may also use file streams.
                using (var outputStream = new MemoryStream())
                {
                    if (taskManager != null)
                    {
                        taskManager.Write("before handler.CommitAsync");
                    }

                    // write the changes to output stream
                    var isCommited = Task.Run(async () => await handler.CommitAsync(outputStream)).Result;
                    if (taskManager != null)
                    {
                        taskManager.Write($"CommitAsync returned {isCommited}");
                    }

                    // get output file name from handler
                    try
                    {
                        outputFileName = handler.OutputFileName;
                        if (taskManager != null)
                        {
                            taskManager.Write("MIP OutputFileName: '" + outputFileName + "'");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (taskManager != null)
                        {
                            taskManager.WriteError(ex, "Can't read MIP OutputFileName for '" + fileName + "'");
                        }
                    }

                    // convert to file data
                    var result = outputStream.ToArray();

                    if (taskManager != null)
                    {
                        taskManager.Write($"after outputStream.ToArray. Result length: {result.Length}");
                    }

                    // return
                    return result;
                }
            }
        }

        /// <summary>
        /// Get available AIP sensitivity labels
        /// </summary>
        /// <returns></returns>
        public AipLabel[] GetSensitivityLabels()
        {
            // Output is flat: each top-level label comes first, then its children. Children carry
            // ParentName, and top-level labels have null.
            List<AipLabel> result = new List<AipLabel>();

            foreach (var label in _fileEngine.SensitivityLabels)
            {
                result.Add(new AipLabel()
                {
                    Id = label.Id,
                    Name = label.Name,
                    ParentName = null,
                });

                // Only one level of children is read; grandchildren are not listed.
                if (label.Children.Count > 0)
                {
                    result.AddRange(label.Children.Select(l => new AipLabel()
                    {
                        Id = l.Id,
                        Name = l.Name,
                        ParentName = label.Name,
                    }));
                }
            }

            return result.ToArray();
        }
        #endregion
    }

    /// <summary>
    /// Every consent request is accepted without asking the user, since the service runs
    /// unattended.
    /// </summary>
    internal class ConsentDelegateImplementation : IConsentDelegate
    {
        public Consent GetUserConsent(string url)
        {
            return Consent.Accept;
        }
    }

    /// <summary>
    /// Represents a service to manage the lifecycle of AIP MipContext instances within the application.
    /// </summary>
    public class MipContextService : IDisposable
    {
        /// <summary>
        /// Guards creation and disposal of the single shared context. GetMipContext checks it once
        /// before locking and once inside, so callers with the same app info do not queue on the
        /// lock.
        /// </summary>
        private readonly object _lock = new();

        private MipContext _mipContext;
        private ApplicationInfo _appInfo;

        /// <summary>
        /// Gets, and caches after first use, a MipContext instance with specified application info
        /// </summary>
        /// <returns></returns>
        public MipContext GetMipContext(ApplicationInfo appInfo)
        {
            // A null appInfo always fails the comparison, so each such call rebuilds the context.
            if (_mipContext == null || CompareAppInfo(appInfo) == false)
            {
                lock (_lock)
                {
                    if (_mipContext == null || CompareAppInfo(appInfo) == false)
                    {
                        // Changing the app info disposes the shared context, which other clients
                        // may still be using.
                        DisposeMipContext();
                        _appInfo = appInfo;

                        // The "mip_data" path is relative, so the on-disk cache goes under the
                        // process working directory.
                        var mipConfiguration = new MipConfiguration(appInfo, "mip_data", LogLevel.Warning, false);
                        _mipContext = MIP.CreateMipContext(mipConfiguration);
                    }
                }
            }

            return _mipContext;
        }

        /// <summary>
        /// Disposes the MipContext instance
        /// </summary>
        public void DisposeMipContext()
        {
            // The null check runs outside the lock; disposing twice at the same time could reach
            // Dispose on a context already set to null.
            if (_mipContext != null)
            {
                lock (_lock)
                {
                    _mipContext.Dispose();
                    _mipContext = null;
                }
            }
        }

        #region Private Members

        /// <summary>
        /// Performs shallow compare of supplied appInfo with initially specified values
        ///
        /// If any values are different from what this service was created with, this app
        /// info will be considered to be a new appInfo, requiring dispose of existing context
        /// and creation of a new one.
        /// </summary>
        /// <returns></returns>
        private bool CompareAppInfo(ApplicationInfo appInfo)
        {
            if (appInfo == null) return false;

            // Only ApplicationId and ApplicationName are compared; a change in ApplicationVersion
            // alone reuses the old context.
            var result = appInfo.ApplicationId == _appInfo?.ApplicationId;
            result &= appInfo.ApplicationName == _appInfo?.ApplicationName;

            return result;
        }
        #endregion

        #region Dispose Pattern

        public void Dispose()
        {
            DisposeMipContext();
        }
        #endregion
    }

}
