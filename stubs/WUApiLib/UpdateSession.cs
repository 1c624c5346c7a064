// Stand-in for WUApiLib, the interop library of the Windows Update Agent's COM types (Windows only,
// not served by a registry). It declares the types as an interop library does: UpdateSession,
// UpdateCollection and AutomaticUpdates are the interfaces of the agent's creatable classes (their
// CLSIDs as the callers name them), so "new UpdateSession()" and a cast of the object made from the
// CLSID both reach the agent; the others are the agent's interfaces, called through IDispatch. The
// interface ids and DispIds are those the interop fragments of TalleRex.Desktop.Agent.Common and NetFwTypeLib (WUApiLib)
// give; an interface they do not name is asked for as IDispatch, which every automation object
// answers, and a member without a DispId is bound by its name. Off Windows, creating an object fails
// as COM does there.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace WUApiLib
{
    internal static class Iid
    {
        public const string IDispatch = "00020400-0000-0000-C000-000000000046";
    }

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

    [ComImport, Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")]
    public class UpdateSessionClass
    {
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(UpdateSessionClass))]
    public interface UpdateSession
    {
        IUpdateSearcher CreateUpdateSearcher();
        IUpdateDownloader CreateUpdateDownloader();
        IUpdateInstaller CreateUpdateInstaller();
    }

    [ComImport, Guid("13639463-00DB-4646-803D-528026140D88")]
    public class UpdateCollectionClass
    {
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(UpdateCollectionClass))]
    public interface UpdateCollection
    {
        [DispId(0)]
        IUpdate this[int index] { get; }
        int Count { get; }
        int Add(IUpdate update);
    }

    [ComImport, Guid("BFE18E9C-6D87-4450-B37C-E02F0B373803")]
    public class AutomaticUpdatesClass
    {
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(AutomaticUpdatesClass))]
    public interface AutomaticUpdates
    {
        [DispId(1610743814)]
        bool ServiceEnabled { get; }

        [DispId(1610743815)]
        void EnableService();

        IAutomaticUpdatesResults Results { get; }
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAutomaticUpdatesResults
    {
        object LastSearchSuccessDate { get; }
    }

    [ComImport, Guid("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateSearcher
    {
        [DispId(1610743821)]
        bool Online { get; set; }

        [DispId(1610743820)]
        ISearchResult Search(string criteria);

        int GetTotalHistoryCount();
        IUpdateHistoryEntryCollection QueryHistory(int startIndex, int count);
    }

    [ComImport, Guid("D40CFF62-E08C-4498-941A-01E25F0FD33C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISearchResult
    {
        [DispId(1610743811)]
        UpdateCollection Updates { get; }
    }

    [ComImport, Guid("6A92B07A-D821-4682-B423-5C805022CC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdate
    {
        [DispId(0)]
        string Title { get; }

        [DispId(1610743812)]
        ICategoryCollection Categories { get; }

        [DispId(1610743816)]
        string Description { get; }

        [DispId(1610743817)]
        bool EulaAccepted { get; }

        [DispId(1610743824)]
        bool IsDownloaded { get; }

        [DispId(1610743847)]
        void AcceptEula();

        bool IsHidden { get; set; }
        DateTime LastDeploymentChangeTime { get; }
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICategoryCollection : IEnumerable
    {
        [DispId(0)]
        ICategory this[int index] { get; }
        int Count { get; }
    }

    [ComImport, Guid("81DDC1B8-9D35-47A6-B471-5B80F519223B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICategory
    {
        [DispId(0)]
        string Name { get; }

        [DispId(1610743815)]
        string Type { get; }
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateHistoryEntryCollection
    {
        [DispId(0)]
        IUpdateHistoryEntry this[int index] { get; }
        int Count { get; }
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateHistoryEntry
    {
        UpdateOperation Operation { get; }
        OperationResultCode ResultCode { get; }
        DateTime Date { get; }
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateDownloader
    {
        UpdateCollection Updates { get; set; }
        object Download();
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateInstaller
    {
        UpdateCollection Updates { get; set; }
        bool IsBusy { get; }
        IInstallationResult Install();
    }

    [ComImport, Guid("A43C56D6-7451-48D4-AF96-B6CD2D0D9B7A"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IInstallationResult
    {
        [DispId(1610743810)]
        bool RebootRequired { get; }

        [DispId(1610743811)]
        OperationResultCode ResultCode { get; }

        IUpdateResult GetUpdateResult(int updateIndex);
    }

    [ComImport, Guid(Iid.IDispatch), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateResult
    {
        int HResult { get; }
        OperationResultCode ResultCode { get; }
    }
}
