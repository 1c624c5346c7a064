// Stand-in for WUApiLib (the Windows Update Agent COM library), which exists only on Windows.
// Plain stand-in: a session here sees a machine with no update service — a search finds no
// updates, the history is empty, and nothing is downloaded or installed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace WUApiLib
{
    public enum OperationResultCode
    {
        orcNotStarted = 0,
        orcInProgress = 1,
        orcSucceeded = 2,
        orcSucceededWithErrors = 3,
        orcFailed = 4,
        orcAborted = 5
    }

    public enum UpdateOperation
    {
        uoInstallation = 1,
        uoUninstallation = 2
    }

    public interface ICategory
    {
        string Name { get; }
        string Type { get; }
    }

    public interface ICategoryCollection : IEnumerable
    {
        int Count { get; }
        ICategory this[int index] { get; }
    }

    public interface IUpdate
    {
        string Title { get; }
        string Description { get; }
        ICategoryCollection Categories { get; }
        DateTime LastDeploymentChangeTime { get; }
        bool EulaAccepted { get; }
        bool IsDownloaded { get; }
        bool IsHidden { get; set; }
        bool BrowseOnly { get; }
        void AcceptEula();
    }

    public class UpdateCollection : IEnumerable
    {
        private readonly List<IUpdate> _updates = new List<IUpdate>();

        public int Count => _updates.Count;

        public IUpdate this[int index] => _updates[index];

        public int Add(IUpdate update)
        {
            _updates.Add(update);
            return _updates.Count - 1;
        }

        public IEnumerator GetEnumerator() => _updates.GetEnumerator();
    }

    public interface ISearchResult
    {
        OperationResultCode ResultCode { get; }
        UpdateCollection Updates { get; }
    }

    public interface IUpdateHistoryEntry
    {
        string Title { get; }
        DateTime Date { get; }
        UpdateOperation Operation { get; }
        OperationResultCode ResultCode { get; }
    }

    public interface IUpdateHistoryEntryCollection
    {
        int Count { get; }
        IUpdateHistoryEntry this[int index] { get; }
    }

    public interface IUpdateSearcher
    {
        bool Online { get; set; }
        ISearchResult Search(string criteria);
        int GetTotalHistoryCount();
        IUpdateHistoryEntryCollection QueryHistory(int startIndex, int count);
    }

    public interface IUpdateResult
    {
        int HResult { get; }
        OperationResultCode ResultCode { get; }
        bool RebootRequired { get; }
    }

    public interface IInstallationResult
    {
        bool RebootRequired { get; }
        OperationResultCode ResultCode { get; }
        IUpdateResult GetUpdateResult(int updateIndex);
    }

    public interface IDownloadResult
    {
        OperationResultCode ResultCode { get; }
    }

    public interface IUpdateDownloader
    {
        UpdateCollection Updates { get; set; }
        IDownloadResult Download();
    }

    public interface IUpdateInstaller
    {
        UpdateCollection Updates { get; set; }
        bool IsBusy { get; }
        IInstallationResult Install();
    }

    public class UpdateSession
    {
        public IUpdateSearcher CreateUpdateSearcher() => new Searcher();

        public IUpdateDownloader CreateUpdateDownloader() => new Downloader();

        public IUpdateInstaller CreateUpdateInstaller() => new Installer();

        private sealed class Searcher : IUpdateSearcher, ISearchResult, IUpdateHistoryEntryCollection
        {
            public bool Online { get; set; }
            public ISearchResult Search(string criteria) => this;
            public OperationResultCode ResultCode => OperationResultCode.orcSucceeded;
            public UpdateCollection Updates { get; } = new UpdateCollection();
            public int GetTotalHistoryCount() => 0;
            public IUpdateHistoryEntryCollection QueryHistory(int startIndex, int count) => this;
            public int Count => 0;
            public IUpdateHistoryEntry this[int index] => throw new ArgumentOutOfRangeException(nameof(index));
        }

        private sealed class Downloader : IUpdateDownloader, IDownloadResult
        {
            public UpdateCollection Updates { get; set; } = new UpdateCollection();
            public IDownloadResult Download() => this;
            public OperationResultCode ResultCode => Updates.Count == 0 ? OperationResultCode.orcSucceeded : OperationResultCode.orcFailed;
        }

        private sealed class Installer : IUpdateInstaller, IInstallationResult
        {
            public UpdateCollection Updates { get; set; } = new UpdateCollection();
            public bool IsBusy => false;
            public IInstallationResult Install() => this;
            public bool RebootRequired => false;
            public OperationResultCode ResultCode => Updates.Count == 0 ? OperationResultCode.orcSucceeded : OperationResultCode.orcFailed;
            public IUpdateResult GetUpdateResult(int updateIndex) => throw new ArgumentOutOfRangeException(nameof(updateIndex));
        }
    }

    public interface IAutomaticUpdatesResults
    {
        object LastSearchSuccessDate { get; }
        object LastInstallationSuccessDate { get; }
    }

    public interface IAutomaticUpdates
    {
        bool ServiceEnabled { get; }
        void EnableService();
    }

    /// <summary>
    /// The automatic-updates service object: its service is reported off, and it has no results.
    /// </summary>
    public class AutomaticUpdates : IAutomaticUpdates
    {
        public bool ServiceEnabled => false;

        public void EnableService()
        {
            throw new PlatformNotSupportedException("The Windows Update service is not available on this machine.");
        }

        public IAutomaticUpdatesResults Results => null;
    }
}
