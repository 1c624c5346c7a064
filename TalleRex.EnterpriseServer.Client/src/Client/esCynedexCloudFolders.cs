/*
 * Carries cloud-folder, WebDAV token, mapped-drive, personal-folder, migration and per-user file
 * operations from the caller to a remote server as POST requests. Each request goes to a route
 * string resolved through EnviromentHelper.GetUri, with a body built from the method's arguments.
 * Every call goes through the inherited SendPostRequestAsync, either awaited directly or driven to
 * completion by AsyncHelpers.RunSync. The returned envelope's IsSuccess then decides between
 * throwing and handing back Data. The class declares no fields, so all shared state, such as the
 * URI helper and whatever the send method keeps, belongs to the ServiceProxy base.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;

using TalleRex.Base.BaseProxy.Base.Models;

#nullable disable
namespace TalleRex.EnterpriseServer.Client;

#pragma warning disable

/// <summary>
/// Each public method wraps one server endpoint under "esCynedexCloudFolders/". The sync and async
/// versions of a method post to the same route with the same payload, so a change to one must be
/// made to the other. Any result whose IsSuccess is false becomes a thrown exception, so callers
/// never see a failed result object.
/// </summary>
public class esCynedexCloudFolders : TalleRex.Base.BaseProxy.Base.ServiceProxy
{
    /// <summary>
    /// Posts the whole WebDavAccessToken as the body, with no wrapper object around it, and returns
    /// the int the server places in Data. The send call's second type argument is object, so the
    /// send itself would accept any value; only this method's parameter type restricts callers to a
    /// token.
    /// </summary>
    public int AddWebDavAccessToken(TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken webDavAccessToken)
    {
        // RunSync is given a lambda that starts the request and yields the finished envelope.
        // IsSuccess on the next line is therefore read from a completed request, not from a
        // pending task, and this method returns only after the send has finished.
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/AddWebDavAccessToken"), webDavAccessToken));
        // IsSuccess is checked before Data is touched. On a failed envelope Data is never read, so
        // a default or partial value from a failed call cannot reach the caller.
        if (!result.IsSuccess)
        {
            // GetException turns the failed envelope into the exception that is thrown. Whatever
            // type it produces is the type callers of this method must be ready to catch, and the
            // same holds for every other method here.
            throw result.GetException();
        }
        // The int goes back untouched. No range or sign check is made on this side, so any meaning
        // of zero or negative values is up to the server.
        return result.Data;
    }

       /// <summary>
       /// Same route and body as AddWebDavAccessToken, but the send task is awaited instead of
       /// being run through RunSync. The calling thread is not held while the request is pending. A
       /// thrown GetException result becomes the fault of the returned task and is rethrown
       /// wherever that task is awaited.
       /// </summary>
       public async Task<int> AddWebDavAccessTokenAsync(TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken webDavAccessToken)
   {
        // The body is the same bare token object the sync method sends. Keeping the twins
        // identical in route string and body is what lets callers switch between them freely.
        var result = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/AddWebDavAccessToken"), webDavAccessToken);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Takes no input, so it posts a newly created empty object as the body. The non-generic send
    /// overload is used because nothing comes back to read, and IsSuccess is the only part of the
    /// envelope inspected.
    /// </summary>
    public void DeleteExpiredWebDavAccessTokens()
    {
        // A fresh object is allocated on every call to serve as the body of a request that carries
        // no arguments. It is not shared between calls or between the sync and async twins.
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteExpiredWebDavAccessTokens"), new object()));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async twin of DeleteExpiredWebDavAccessTokens. The returned Task carries no value and
       /// completes once IsSuccess has been checked. If the check fails, the task is faulted with
       /// the exception from GetException.
       /// </summary>
       public async Task DeleteExpiredWebDavAccessTokensAsync()
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteExpiredWebDavAccessTokens"), new object());
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// The id is posted as the bare int body, not as an object with an id property. The
    /// multi-argument methods further down wrap their values instead, so the two body shapes must
    /// not be mixed up when routes are copied.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken GetWebDavAccessTokenById(int id)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebDavAccessTokenById"), id));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        // The token is whatever the server placed in Data. Nothing here checks that the returned
        // token's id matches the one requested.
        return result.Data;
    }

       /// <summary>
       /// Wraps the same bare-int request in a Task of WebDavAccessToken. The token is available
       /// only after the task completes successfully, because Data is read after the IsSuccess
       /// check inside the async method body.
       /// </summary>
       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken> GetWebDavAccessTokenByIdAsync(int id)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebDavAccessTokenById"), id);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// The Guid is sent bare as the body, just as the id lookup sends its int, and the same token
    /// type comes back. The two lookups differ only in route and key type.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken GetWebDavAccessTokenByAccessToken(Guid accessToken)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebDavAccessTokenByAccessToken"), accessToken));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the Guid lookup. The key is passed straight through, so an empty Guid is
       /// sent like any other value, with no check on this side.
       /// </summary>
       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken> GetWebDavAccessTokenByAccessTokenAsync(Guid accessToken)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.WebDavAccessToken, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebDavAccessTokenByAccessToken"),  accessToken);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends the service id as the bare body and returns the server's bool. A false Data comes back
    /// as an ordinary return value, while a failed envelope throws, so callers see three outcomes:
    /// true, false, or an exception.
    /// </summary>
    public bool CheckFileServicesInstallation(int serviceId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CheckFileServicesInstallation"), serviceId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Same three outcomes as the sync check. A false answer is a completed Task of bool, and a
       /// failed envelope is a faulted task.
       /// </summary>
       public async Task<bool> CheckFileServicesInstallationAsync(int serviceId)
   {
        var result = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CheckFileServicesInstallation"),  serviceId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Methods with two or more inputs wrap them in an anonymous object, here with itemId and
    /// folderName. Each property is named explicitly on the left of its assignment, so renaming a
    /// C# parameter does not rename the property placed in the body.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile GetEnterpriseFolder(int itemId, string folderName)
    {
        // The anonymous object is created inside the lambda, so a new one is built each time
        // RunSync invokes it. Nothing is cached between calls.
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolder"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Builds the same two-property body as GetEnterpriseFolder and awaits the SystemFile for
       /// that itemId and folderName pair.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile> GetEnterpriseFolderAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolder"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Adds three bool flags to the itemId and folderName pair that GetEnterpriseFolder sends. All
    /// five values are always present in the body, so a false flag is transmitted explicitly rather
    /// than left out.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile GetEnterpriseFolderV2(int itemId, string folderName, bool loadMappedDriveInfo, bool loadUsages, bool loadRules)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderV2"), new { itemId = itemId, folderName = folderName, loadMappedDriveInfo = loadMappedDriveInfo, loadUsages = loadUsages, loadRules = loadRules }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// The async body lists the five properties in the same order and with the same names as the
       /// sync one. A property added to one twin and not the other would make the two send
       /// different requests to one route.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile> GetEnterpriseFolderV2Async(int itemId, string folderName, bool loadMappedDriveInfo, bool loadUsages, bool loadRules)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderV2"),  new { itemId = itemId, folderName = folderName, loadMappedDriveInfo = loadMappedDriveInfo, loadUsages = loadUsages, loadRules = loadRules });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Same two-field body as GetEnterpriseFolder, but posted to the stats route and read as
    /// FolderStats. The body shape alone does not decide the result type; the route string and the
    /// first type argument do.
    /// </summary>
    public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats GetEnterpriseFolderStats(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderStats"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// The FolderStats is returned as the server sent it. No totals or derived figures are
       /// computed on this side.
       /// </summary>
       public async Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats> GetEnterpriseFolderStatsAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderStats"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends one bool more than GetEnterpriseFolder. The flag is named loadDriveMapInfo here, while
    /// GetEnterpriseFolderV2 names its drive flag loadMappedDriveInfo, and each route receives
    /// exactly the property name written in its own anonymous object.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile GetEnterpriseFolderWithExtraData(int itemId, string folderName, bool loadDriveMapInfo)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderWithExtraData"), new { itemId = itemId, folderName = folderName, loadDriveMapInfo = loadDriveMapInfo }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Keeps the loadDriveMapInfo name unchanged from the sync twin. Matching names across the
       /// pair is what makes both send the same body.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile> GetEnterpriseFolderWithExtraDataAsync(int itemId, string folderName, bool loadDriveMapInfo)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderWithExtraData"),  new { itemId = itemId, folderName = folderName, loadDriveMapInfo = loadDriveMapInfo });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Returns the server's ResultObject without looking inside it. IsSuccess covers only the
    /// envelope, so a ResultObject that itself reports a failure is handed back as a normal return
    /// value and must be inspected by the caller.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject CreateEnterpriseFolder(int itemId, string folderName, int quota, TalleRex.Providers.Base.OS.QuotaType quotaType, bool addDefaultGroup, string driveLetter)
    {
        // quota and quotaType go out exactly as given. No check here stops a negative quota, an
        // undefined QuotaType value or an empty driveLetter, and addDefaultGroup is sent whether
        // true or false.
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreateEnterpriseFolder"), new { itemId = itemId, folderName = folderName, quota = quota, quotaType = quotaType, addDefaultGroup = addDefaultGroup, driveLetter = driveLetter }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async twin with the same six-property body. Its Task completes with the unexamined
       /// ResultObject once the envelope has succeeded.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> CreateEnterpriseFolderAsync(int itemId, string folderName, int quota, TalleRex.Providers.Base.OS.QuotaType quotaType, bool addDefaultGroup, string driveLetter)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreateEnterpriseFolder"),  new { itemId = itemId, folderName = folderName, quota = quota, quotaType = quotaType, addDefaultGroup = addDefaultGroup, driveLetter = driveLetter });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// As with CreateEnterpriseFolder, a successful envelope carrying a failing ResultObject does
    /// not throw. Only a false IsSuccess on the envelope leads to an exception.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject DeleteEnterpriseFolder(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteEnterpriseFolder"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Sends the same itemId and folderName pair as the sync delete and returns the server's
       /// ResultObject through the task.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> DeleteEnterpriseFolderAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteEnterpriseFolder"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Returns an EsPermissionsWithHash, the same type that SetEnterpriseFolderPermissionSettings
    /// and its background variant take as input. A caller can therefore read permissions here,
    /// change them and post the object back through either setter.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash GetEnterpriseFolderPermissions(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderPermissions"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash> GetEnterpriseFolderPermissionsAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderPermissions"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Same body and return type as GetEnterpriseFolderPermissions; only the route string differs.
    /// Swapping the two route strings would still compile and would silently return the other
    /// endpoint's data.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash GetEnterpriseFolderPermissionsWithMembers(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderPermissionsWithMembers"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the members variant. It awaits the same EsPermissionsWithHash type as the
       /// plain permissions read.
       /// </summary>
       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash> GetEnterpriseFolderPermissionsWithMembersAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderPermissionsWithMembers"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// selectedFolders is sent as an array inside the body next to itemId and accountName. A null
    /// or empty array is passed along unchanged, since nothing here checks its length or contents.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject RemoveSharedFoldersAccess(int itemId, string[] selectedFolders, string accountName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/RemoveSharedFoldersAccess"), new { itemId = itemId, selectedFolders = selectedFolders, accountName = accountName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Carries the same three properties as the sync call. The ResultObject it yields is not
       /// inspected before it is returned.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> RemoveSharedFoldersAccessAsync(int itemId, string[] selectedFolders, string accountName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/RemoveSharedFoldersAccess"),  new { itemId = itemId, selectedFolders = selectedFolders, accountName = accountName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Takes only itemId and sends it bare as the body, while FixFolderPermissions below wraps
    /// itemId together with a folderName. The plural and singular routes therefore receive
    /// different body shapes.
    /// </summary>
    public void FixFoldersPermissions(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FixFoldersPermissions"), itemId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Awaits the bare-int request. Completion of the task means only that the envelope reported
       /// success, since no data comes back.
       /// </summary>
       public async Task FixFoldersPermissionsAsync(int itemId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FixFoldersPermissions"),  itemId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Names a single folder by itemId and folderName in a wrapped body. Success is reported only
    /// through IsSuccess.
    /// </summary>
    public void FixFolderPermissions(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FixFolderPermissions"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async form of the single-folder call, with the same two properties in the body.
       /// </summary>
       public async Task FixFolderPermissionsAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FixFolderPermissions"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Same body as FixFolderPermissions, posted to a different route. Like every void method here,
    /// it returns once IsSuccess is true, and from this side the client cannot tell whether the
    /// work is finished or only started.
    /// </summary>
    public void FixFolderPermissionsBackground(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FixFolderPermissionsBackground"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Awaiting this task waits only for the envelope of the background route, not for anything
       /// the server does afterwards.
       /// </summary>
       public async Task FixFolderPermissionsBackgroundAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FixFolderPermissionsBackground"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// filterColumn, filterValue and sortColumn are passed as free strings. This class holds no
    /// list of allowed column names, so a wrong name is caught, if at all, by the server.
    /// </summary>
    public TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] SearchESAccounts(int itemId, string filterColumn, string filterValue, string sortColumn)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.ExchangeAccount[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SearchESAccounts"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Forwards the same four values and returns the ExchangeAccount array from Data, in the
       /// order the server sent it.
       /// </summary>
       public async Task<TalleRex.Providers.Base.HostedSolution.ExchangeAccount[]> SearchESAccountsAsync(int itemId, string filterColumn, string filterValue, string sortColumn)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.ExchangeAccount[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SearchESAccounts"),  new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Identical body to SearchESAccounts; only the route differs. Both return ExchangeAccount
    /// arrays, so the caller's choice of method alone decides which search runs.
    /// </summary>
    public TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] SearchESAccountsWithPermissions(int itemId, string filterColumn, string filterValue, string sortColumn)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.ExchangeAccount[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SearchESAccountsWithPermissions"), new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the permissions-aware search, with the same four properties as the sync
       /// call.
       /// </summary>
       public async Task<TalleRex.Providers.Base.HostedSolution.ExchangeAccount[]> SearchESAccountsWithPermissionsAsync(int itemId, string filterColumn, string filterValue, string sortColumn)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.ExchangeAccount[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SearchESAccountsWithPermissions"),  new { itemId = itemId, filterColumn = filterColumn, filterValue = filterValue, sortColumn = sortColumn });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Nine values go into one body. The getWebDavRules default of false is applied at the call
    /// site, so callers that omit it still send getWebDavRules as false. startRow and maximumRows
    /// travel unchanged: a startRow of 20 with a maximumRows of 10 is sent as 20 and 10, with no
    /// bounds or overflow check here.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFilesPaged GetEnterpriseFoldersPaged(int itemId, bool loadUsagesData, bool loadMappedDrives, int personalFolderAccountId, string filterValue, string sortColumn, int startRow, int maximumRows, bool getWebDavRules = false)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFilesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFoldersPaged"), new { itemId = itemId, loadUsagesData = loadUsagesData, loadMappedDrives = loadMappedDrives, personalFolderAccountId = personalFolderAccountId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, getWebDavRules = getWebDavRules }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Declares the same false default for getWebDavRules as the sync method. If the two
       /// defaults ever differed, one call written against each method would send different values.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFilesPaged> GetEnterpriseFoldersPagedAsync(int itemId, bool loadUsagesData, bool loadMappedDrives, int personalFolderAccountId, string filterValue, string sortColumn, int startRow, int maximumRows, bool getWebDavRules = false)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFilesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFoldersPaged"),  new { itemId = itemId, loadUsagesData = loadUsagesData, loadMappedDrives = loadMappedDrives, personalFolderAccountId = personalFolderAccountId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, getWebDavRules = getWebDavRules });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends itemId with the optional getWebDavRules flag, which defaults to false, and returns a
    /// SystemFile array rather than a paged wrapper.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile[] GetEnterpriseSharedFoldersFast(int itemId, bool getWebDavRules = false)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseSharedFoldersFast"), new { itemId = itemId, getWebDavRules = getWebDavRules }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// The async default for getWebDavRules matches the sync one, so omitting it sends false
       /// from either method.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile[]> GetEnterpriseSharedFoldersFastAsync(int itemId, bool getWebDavRules = false)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseSharedFoldersFast"),  new { itemId = itemId, getWebDavRules = getWebDavRules });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Keyed by a login string rather than itemId. The string goes out unchanged, so its case and
    /// form are whatever the caller supplies.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile[] GetUserFolders(string login, bool onlyMappedDriveFolders)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUserFolders"), new { login = login, onlyMappedDriveFolders = onlyMappedDriveFolders }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Awaits the same login and onlyMappedDriveFolders body and returns the SystemFile array as
       /// received.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile[]> GetUserFoldersAsync(string login, bool onlyMappedDriveFolders)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUserFolders"),  new { login = login, onlyMappedDriveFolders = onlyMappedDriveFolders });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// The login is the whole body, a bare string, unlike GetUserFolders, which wraps login in an
    /// object together with a flag.
    /// </summary>
    public bool HasAnyFolderAssigned(string login)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/HasAnyFolderAssigned"), login));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the bare-string request. It yields true, false or a faulted task, like the
       /// other bool methods.
       /// </summary>
       public async Task<bool> HasAnyFolderAssignedAsync(string login)
   {
        var result = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/HasAnyFolderAssigned"),  login);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// throwOnError is only forwarded in the body and is never read here. This method throws only
    /// when IsSuccess is false; otherwise it returns the UserFoldersOutcome exactly as received.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.StorageSpaces.UserFoldersOutcome GetUserFoldersWithErrors(string login, bool onlyMappedDriveFolders, string[] mappedDrivesUrls, bool throwOnError)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.UserFoldersOutcome, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUserFoldersWithErrors"), new { login = login, onlyMappedDriveFolders = onlyMappedDriveFolders, mappedDrivesUrls = mappedDrivesUrls, throwOnError = throwOnError }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// mappedDrivesUrls is an array carried in the body next to login and the two flags. A null
       /// array is passed on as null.
       /// </summary>
       public async Task<TalleRex.EnterpriseServer.Base.StorageSpaces.UserFoldersOutcome> GetUserFoldersWithErrorsAsync(string login, bool onlyMappedDriveFolders, string[] mappedDrivesUrls, bool throwOnError)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.UserFoldersOutcome, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUserFoldersWithErrors"),  new { login = login, onlyMappedDriveFolders = onlyMappedDriveFolders, mappedDrivesUrls = mappedDrivesUrls, throwOnError = throwOnError });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends both oldName and newName and returns a SystemFile. Any folder object a caller already
    /// holds is not changed here and keeps the old name until replaced by the returned value.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile RenameEnterpriseFolder(int itemId, string oldName, string newName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/RenameEnterpriseFolder"), new { itemId = itemId, oldName = oldName, newName = newName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async rename with the same three properties. The renamed SystemFile arrives through the
       /// task.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile> RenameEnterpriseFolderAsync(int itemId, string oldName, string newName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/RenameEnterpriseFolder"),  new { itemId = itemId, oldName = oldName, newName = newName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends itemId bare and returns the server's bool, with the same true, false or exception
    /// outcomes as the other checks.
    /// </summary>
    public bool CheckUsersDomainExists(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CheckUsersDomainExists"), itemId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<bool> CheckUsersDomainExistsAsync(int itemId)
   {
        var result = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CheckUsersDomainExists"),  itemId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Settings travel as an opaque string in both directions. This method returns the string from
    /// Data, and UpdateWebDavPortalUserSettings posts one back, with no parsing or validation on
    /// this side.
    /// </summary>
    public string GetWebDavPortalUserSettingsByAccountId(int accountId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebDavPortalUserSettingsByAccountId"), accountId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Returns the settings string unchanged through the task. Its format is not checked on this
       /// side.
       /// </summary>
       public async Task<string> GetWebDavPortalUserSettingsByAccountIdAsync(int accountId)
   {
        var result = await this.SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebDavPortalUserSettingsByAccountId"),  accountId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends accountId together with the whole settings string, which replaces nothing on the
    /// client. The only feedback is IsSuccess.
    /// </summary>
    public void UpdateWebDavPortalUserSettings(int accountId, string settings)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/UpdateWebDavPortalUserSettings"), new { accountId = accountId, settings = settings }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async form of the settings update, with the same accountId and settings properties.
       /// </summary>
       public async Task UpdateWebDavPortalUserSettingsAsync(int accountId, string settings)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/UpdateWebDavPortalUserSettings"),  new { accountId = accountId, settings = settings });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// searchPaths is an array and recursive a bool, both forwarded as given. The result array
    /// comes back as the server ordered it, and nothing here sorts or filters it.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile[] SearchFiles(int itemId, string[] searchPaths, string searchText, string userPrincipalName, bool recursive)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SearchFiles"), new { itemId = itemId, searchPaths = searchPaths, searchText = searchText, userPrincipalName = userPrincipalName, recursive = recursive }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async search with the same five properties. A null searchPaths or searchText is sent as
       /// null.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile[]> SearchFilesAsync(int itemId, string[] searchPaths, string searchText, string userPrincipalName, bool recursive)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SearchFiles"),  new { itemId = itemId, searchPaths = searchPaths, searchText = searchText, userPrincipalName = userPrincipalName, recursive = recursive });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Takes a login and a path instead of itemId. The path-based group also includes GetFile,
    /// GetFileBytes, FileExist, DeleteItem, CreateSubFolder, RenameItem and UploadFile, and every
    /// one of them sends login and path under exactly those property names.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile[] GetFolderChildItems(string login, string path)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFolderChildItems"), new { login = login, path = path }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Lists the child items for login and path and returns the array from Data without change.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile[]> GetFolderChildItemsAsync(string login, string path)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFolderChildItems"),  new { login = login, path = path });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Both abeIsEnabled and edaIsEnabled are always present in the body, so a caller cannot leave
    /// either one out of the request.
    /// </summary>
    public void SetEsFolderShareSettings(int itemId, string folderName, bool abeIsEnabled, bool edaIsEnabled)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEsFolderShareSettings"), new { itemId = itemId, folderName = folderName, abeIsEnabled = abeIsEnabled, edaIsEnabled = edaIsEnabled }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async form carrying the same two flags with itemId and folderName.
       /// </summary>
       public async Task SetEsFolderShareSettingsAsync(int itemId, string folderName, bool abeIsEnabled, bool edaIsEnabled)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEsFolderShareSettings"),  new { itemId = itemId, folderName = folderName, abeIsEnabled = abeIsEnabled, edaIsEnabled = edaIsEnabled });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// resourceCategory and resourceGroup are free strings and isSystemLevelMode a bool, all
    /// forwarded unchanged. The chart object comes back as the server built it.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.ResourcesChart.CloudFoldersResourcesDataChart GetResourcesData(int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ResourcesChart.CloudFoldersResourcesDataChart, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetResourcesData"), new { itemId = itemId, resourceCategory = resourceCategory, resourceGroup = resourceGroup, isSystemLevelMode = isSystemLevelMode }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Awaits the same four-property request and returns the CloudFoldersResourcesDataChart from
       /// Data.
       /// </summary>
       public async Task<TalleRex.EnterpriseServer.Base.ResourcesChart.CloudFoldersResourcesDataChart> GetResourcesDataAsync(int itemId, string resourceCategory, string resourceGroup, bool isSystemLevelMode)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ResourcesChart.CloudFoldersResourcesDataChart, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetResourcesData"),  new { itemId = itemId, resourceCategory = resourceCategory, resourceGroup = resourceGroup, isSystemLevelMode = isSystemLevelMode });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// accountId is an int, while sourceFolderName and personalFolderName are strings under
    /// distinct properties. Swapping the two names at the call site compiles but sends them
    /// reversed.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject SetFolderAsPersonal(int itemId, int accountId, string sourceFolderName, string personalFolderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetFolderAsPersonal"), new { itemId = itemId, accountId = accountId, sourceFolderName = sourceFolderName, personalFolderName = personalFolderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form. The returned ResultObject is not examined, just as in the sync call.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> SetFolderAsPersonalAsync(int itemId, int accountId, string sourceFolderName, string personalFolderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetFolderAsPersonal"),  new { itemId = itemId, accountId = accountId, sourceFolderName = sourceFolderName, personalFolderName = personalFolderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends the same quota and quotaType pair as CreateEnterpriseFolder, plus accountId, but
    /// without a drive letter or a default-group flag.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject CreatePersonalFolder(int itemId, int accountId, string folderName, int quota, TalleRex.Providers.Base.OS.QuotaType quotaType)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreatePersonalFolder"), new { itemId = itemId, accountId = accountId, folderName = folderName, quota = quota, quotaType = quotaType }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async creation of a personal folder. The server's ResultObject is returned as received.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> CreatePersonalFolderAsync(int itemId, int accountId, string folderName, int quota, TalleRex.Providers.Base.OS.QuotaType quotaType)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreatePersonalFolder"),  new { itemId = itemId, accountId = accountId, folderName = folderName, quota = quota, quotaType = quotaType });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Identifies the folder by itemId, accountId and folderName together, all three sent in one
    /// body.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject DeletePersonalFolder(int itemId, int accountId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeletePersonalFolder"), new { itemId = itemId, accountId = accountId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async delete with the same three properties as the sync call.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> DeletePersonalFolderAsync(int itemId, int accountId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeletePersonalFolder"),  new { itemId = itemId, accountId = accountId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Keyed by a bare folderId body, as MakeFolderShared is, rather than by itemId and a folder
    /// name.
    /// </summary>
    public void DetachFolder(int folderId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DetachFolder"), folderId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Awaits the bare folderId request. The task carries no value.
       /// </summary>
       public async Task DetachFolderAsync(int folderId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DetachFolder"),  folderId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// loadUsage is sent whether true or false. The SystemFile comes back from Data without further
    /// loading on this side.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile GetPersonalFolder(int itemId, int accountId, bool loadUsage)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFolder"), new { itemId = itemId, accountId = accountId, loadUsage = loadUsage }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the personal folder read, with the same three properties.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFile> GetPersonalFolderAsync(int itemId, int accountId, bool loadUsage)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFolder"),  new { itemId = itemId, accountId = accountId, loadUsage = loadUsage });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Uses the same itemId and accountId pair as GetPersonalFolder, but posts to the stats route
    /// and reads a FolderStats.
    /// </summary>
    public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats GetPersonalFolderStats(int itemId, int accountId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFolderStats"), new { itemId = itemId, accountId = accountId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the personal stats read.
       /// </summary>
       public async Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats> GetPersonalFolderStatsAsync(int itemId, int accountId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderStats, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFolderStats"),  new { itemId = itemId, accountId = accountId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Paging values travel as in GetEnterpriseFoldersPaged, but the flag here is loadUsage and no
    /// parameter has a default, so every caller passes all six arguments.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFilesPaged GetPersonalFoldersPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFilesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFoldersPaged"), new { itemId = itemId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, loadUsage = loadUsage }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// startRow and maximumRows are forwarded untouched, the same as in the sync call.
       /// </summary>
       public async Task<TalleRex.Providers.Base.OS.SystemFilesPaged> GetPersonalFoldersPagedAsync(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFilesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetPersonalFoldersPaged"),  new { itemId = itemId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows, loadUsage = loadUsage });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// accountId is an int, while newAccountId is a string, and both are sent as typed. The folder
    /// is a whole SystemFile placed in the body, so all of its fields go with it.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject ReassignPersonalFolderPermissions(int itemId, string driveLetter, TalleRex.Providers.Base.OS.SystemFile folder, int accountId, string newAccountId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/ReassignPersonalFolderPermissions"), new { itemId = itemId, driveLetter = driveLetter, folder = folder, accountId = accountId, newAccountId = newAccountId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async reassignment. The ResultObject is returned unexamined.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> ReassignPersonalFolderPermissionsAsync(int itemId, string driveLetter, TalleRex.Providers.Base.OS.SystemFile folder, int accountId, string newAccountId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/ReassignPersonalFolderPermissions"),  new { itemId = itemId, driveLetter = driveLetter, folder = folder, accountId = accountId, newAccountId = newAccountId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends the bare folderId, the same shape DetachFolder uses, to the route that makes the
    /// folder shared.
    /// </summary>
    public void MakeFolderShared(int folderId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MakeFolderShared"), folderId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async form of the bare folderId request.
       /// </summary>
       public async Task MakeFolderSharedAsync(int folderId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MakeFolderShared"),  folderId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// The body property directoyBrowsingEnabled must keep exactly this name in both twins, since
    /// it is the name the route receives. folder travels as a full SystemFile object next to the
    /// quota pair and driveLetter.
    /// </summary>
    public void SetEnterpriseFolderGeneralSettings(int itemId, TalleRex.Providers.Base.OS.SystemFile folder, bool directoyBrowsingEnabled, int quota, TalleRex.Providers.Base.OS.QuotaType quotaType, string driveLetter)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEnterpriseFolderGeneralSettings"), new { itemId = itemId, folder = folder, directoyBrowsingEnabled = directoyBrowsingEnabled, quota = quota, quotaType = quotaType, driveLetter = driveLetter }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async form, with the same six properties and the same directoyBrowsingEnabled name.
       /// </summary>
       public async Task SetEnterpriseFolderGeneralSettingsAsync(int itemId, TalleRex.Providers.Base.OS.SystemFile folder, bool directoyBrowsingEnabled, int quota, TalleRex.Providers.Base.OS.QuotaType quotaType, string driveLetter)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEnterpriseFolderGeneralSettings"),  new { itemId = itemId, folder = folder, directoyBrowsingEnabled = directoyBrowsingEnabled, quota = quota, quotaType = quotaType, driveLetter = driveLetter });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Void counterpart of SetEnterpriseFolderPermissionSettings, with the same body on a different
    /// route. No ResultObject comes back, so IsSuccess is the only outcome visible here.
    /// </summary>
    public void SetEnterpriseFolderPermissionSettingsBackground(int itemId, string folderName, TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash folderPermissions)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEnterpriseFolderPermissionSettingsBackground"), new { itemId = itemId, folderName = folderName, folderPermissions = folderPermissions }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async background setter. Its task completes as soon as the envelope reports success.
       /// </summary>
       public async Task SetEnterpriseFolderPermissionSettingsBackgroundAsync(int itemId, string folderName, TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash folderPermissions)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEnterpriseFolderPermissionSettingsBackground"),  new { itemId = itemId, folderName = folderName, folderPermissions = folderPermissions });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Posts the permissions object built or read by the caller and returns a ResultObject, which,
    /// like the other ResultObject results here, is not inspected before it is returned.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject SetEnterpriseFolderPermissionSettings(int itemId, string folderName, TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash folderPermissions)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEnterpriseFolderPermissionSettings"), new { itemId = itemId, folderName = folderName, folderPermissions = folderPermissions }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form with the same itemId, folderName and folderPermissions body.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> SetEnterpriseFolderPermissionSettingsAsync(int itemId, string folderName, TalleRex.EnterpriseServer.Base.HostedSolution.EsPermissionsWithHash folderPermissions)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetEnterpriseFolderPermissionSettings"),  new { itemId = itemId, folderName = folderName, folderPermissions = folderPermissions });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Takes the folder as a full SystemFile rather than a name, so the body carries the whole
    /// object. SetFolderOwaAccounts sends the same folder together with a user array.
    /// </summary>
    public TalleRex.Providers.Base.HostedSolution.OrganizationUser[] GetFolderOwaAccounts(int itemId, TalleRex.Providers.Base.OS.SystemFile folder)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.OrganizationUser[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFolderOwaAccounts"), new { itemId = itemId, folder = folder }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.HostedSolution.OrganizationUser[]> GetFolderOwaAccountsAsync(int itemId, TalleRex.Providers.Base.OS.SystemFile folder)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.OrganizationUser[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFolderOwaAccounts"),  new { itemId = itemId, folder = folder });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// users is sent as given. An empty array and null are both passed on, with no distinction made
    /// here.
    /// </summary>
    public void SetFolderOwaAccounts(int itemId, TalleRex.Providers.Base.OS.SystemFile folder, TalleRex.Providers.Base.HostedSolution.OrganizationUser[] users)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetFolderOwaAccounts"), new { itemId = itemId, folder = folder, users = users }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async form of the OWA account setter, with the same three properties.
       /// </summary>
       public async Task SetFolderOwaAccountsAsync(int itemId, TalleRex.Providers.Base.OS.SystemFile folder, TalleRex.Providers.Base.HostedSolution.OrganizationUser[] users)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SetFolderOwaAccounts"),  new { itemId = itemId, folder = folder, users = users });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// accountIds is an int array inside the body. Nothing here pairs the returned strings with the
    /// ids that were sent.
    /// </summary>
    public string[] GetUserEnterpriseFolderWithOwaEditPermission(int itemId, int[] accountIds)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUserEnterpriseFolderWithOwaEditPermission"), new { itemId = itemId, accountIds = accountIds }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form; the string array comes back from Data unchanged.
       /// </summary>
       public async Task<string[]> GetUserEnterpriseFolderWithOwaEditPermissionAsync(int itemId, int[] accountIds)
   {
        var result = await this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUserEnterpriseFolderWithOwaEditPermission"),  new { itemId = itemId, accountIds = accountIds });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// GetStatistics and GetStatisticsByOrganization both post a bare itemId and read
    /// OrganizationStatistics, and only the route tells them apart. GetStatisticsByPackage has the
    /// same shape but takes a packageId.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetStatistics(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatistics"), itemId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics> GetStatisticsAsync(int itemId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatistics"),  itemId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Same bare-itemId body as GetStatistics, posted to the organisation route.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetStatisticsByOrganization(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatisticsByOrganization"), itemId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics> GetStatisticsByOrganizationAsync(int itemId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatisticsByOrganization"),  itemId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends packageId bare as the body and reads the same OrganizationStatistics type as the two
    /// itemId variants.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetStatisticsByPackage(int packageId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatisticsByPackage"), packageId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics> GetStatisticsByPackageAsync(int packageId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetStatisticsByPackage"),  packageId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// driveLetter and labelAs are free strings, and no format check on the letter happens here.
    /// GetUsedDriveLetters returns the letters already taken, which a caller can consult before
    /// choosing one.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject CreateMappedDrive(int itemId, string driveLetter, string labelAs, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreateMappedDrive"), new { itemId = itemId, driveLetter = driveLetter, labelAs = labelAs, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form. The ResultObject is returned without inspection.
       /// </summary>
       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> CreateMappedDriveAsync(int itemId, string driveLetter, string labelAs, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreateMappedDrive"),  new { itemId = itemId, driveLetter = driveLetter, labelAs = labelAs, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Identifies the drive by folderName, not by driveLetter, even though CreateMappedDrive took
    /// both.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject DeleteMappedDrive(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteMappedDrive"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> DeleteMappedDriveAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteMappedDrive"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Shares its five-field body with GetEnterpriseAbandonedDriveMapsPaged. Both return
    /// MappedDrivesPaged and differ only in route.
    /// </summary>
    public TalleRex.Providers.Base.OS.MappedDrivesPaged GetDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.MappedDrivesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetDriveMapsPaged"), new { itemId = itemId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.OS.MappedDrivesPaged> GetDriveMapsPagedAsync(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.MappedDrivesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetDriveMapsPaged"),  new { itemId = itemId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Same paging values as GetDriveMapsPaged, sent unchanged to the abandoned-maps route.
    /// </summary>
    public TalleRex.Providers.Base.OS.MappedDrivesPaged GetEnterpriseAbandonedDriveMapsPaged(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.MappedDrivesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseAbandonedDriveMapsPaged"), new { itemId = itemId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.OS.MappedDrivesPaged> GetEnterpriseAbandonedDriveMapsPagedAsync(int itemId, string filterValue, string sortColumn, int startRow, int maximumRows)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.MappedDrivesPaged, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseAbandonedDriveMapsPaged"),  new { itemId = itemId, filterValue = filterValue, sortColumn = sortColumn, startRow = startRow, maximumRows = maximumRows });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Takes folder paths in foldersPath rather than folder names. The array goes out as given,
    /// including when it is empty.
    /// </summary>
    public TalleRex.Providers.Base.ResultObjects.ResultObject DeleteEnterpriseAbandonedDriveMaps(int itemId, string[] foldersPath)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteEnterpriseAbandonedDriveMaps"), new { itemId = itemId, foldersPath = foldersPath }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.ResultObjects.ResultObject> DeleteEnterpriseAbandonedDriveMapsAsync(int itemId, string[] foldersPath)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteEnterpriseAbandonedDriveMaps"),  new { itemId = itemId, foldersPath = foldersPath });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends itemId bare and returns the string array of letters from Data. No sorting or
    /// deduplication happens here.
    /// </summary>
    public string[] GetUsedDriveLetters(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUsedDriveLetters"), itemId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<string[]> GetUsedDriveLettersAsync(int itemId)
   {
        var result = await this.SendPostRequestAsync<string[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetUsedDriveLetters"),  itemId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Bare itemId body, returning the SystemFile array as the server sent it.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile[] GetNotMappedEnterpriseFolders(int itemId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetNotMappedEnterpriseFolders"), itemId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.OS.SystemFile[]> GetNotMappedEnterpriseFoldersAsync(int itemId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetNotMappedEnterpriseFolders"),  itemId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Keyed by orgId instead of itemId, and filtered by filter and sort strings rather than the
    /// filterValue and sortColumn names used by the paged methods. Each route receives only the
    /// names written here.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationFolder[] GetMigrationFolders(int orgId, int destinationCloudServiceId, int destinationSpaceId, string filter, string sort)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationFolder[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetMigrationFolders"), new { orgId = orgId, destinationCloudServiceId = destinationCloudServiceId, destinationSpaceId = destinationSpaceId, filter = filter, sort = sort }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationFolder[]> GetMigrationFoldersAsync(int orgId, int destinationCloudServiceId, int destinationSpaceId, string filter, string sort)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationFolder[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetMigrationFolders"),  new { orgId = orgId, destinationCloudServiceId = destinationCloudServiceId, destinationSpaceId = destinationSpaceId, filter = filter, sort = sort });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Names the destination service destServiceId, while MigrateWebsites calls its similar value
    /// destinationServiceId. Each body keeps its own property name.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationWebsite[] GetMigrationWebsites(int packageId, int destinationSpaceId, int destServiceId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationWebsite[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetMigrationWebsites"), new { packageId = packageId, destinationSpaceId = destinationSpaceId, destServiceId = destServiceId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationWebsite[]> GetMigrationWebsitesAsync(int packageId, int destinationSpaceId, int destServiceId)
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationWebsite[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetMigrationWebsites"),  new { packageId = packageId, destinationSpaceId = destinationSpaceId, destServiceId = destServiceId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Takes no input and posts a new empty object, as DeleteExpiredWebDavAccessTokens does, but
    /// through the generic send overload, since a PackageServiceInfo array comes back.
    /// </summary>
    public TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo[] GetWebServices()
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebServices"), new object()));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       /// <summary>
       /// Async form of the no-input request. A fresh empty object is sent on each call.
       /// </summary>
       public async Task<TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo[]> GetWebServicesAsync()
   {
        var result = await this.SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.PackageServiceInfo[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetWebServices"),  new object());
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// The Step1 and Step2 routes take the same three values. This class enforces no order between
    /// them, so from here Step2 can be called before Step1.
    /// </summary>
    public void MigrationStep1FileStructure(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationStep1FileStructure"), new { folderIds = folderIds, destinationCloudServiceId = destinationCloudServiceId, destinationSpaceId = destinationSpaceId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task MigrationStep1FileStructureAsync(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationStep1FileStructure"),  new { folderIds = folderIds, destinationCloudServiceId = destinationCloudServiceId, destinationSpaceId = destinationSpaceId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Identical body to MigrationStep1FileStructure, posted to the step-two route.
    /// </summary>
    public void MigrationStep2ShareAndWebapp(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationStep2ShareAndWebapp"), new { folderIds = folderIds, destinationCloudServiceId = destinationCloudServiceId, destinationSpaceId = destinationSpaceId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task MigrationStep2ShareAndWebappAsync(int[] folderIds, int destinationCloudServiceId, int destinationSpaceId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationStep2ShareAndWebapp"),  new { folderIds = folderIds, destinationCloudServiceId = destinationCloudServiceId, destinationSpaceId = destinationSpaceId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// siteIds is wrapped in an object here, alongside three destination ids.
    /// </summary>
    public void MigrateWebsites(int[] siteIds, int destinationSpaceId, int destinationPackageId, int destinationServiceId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrateWebsites"), new { siteIds = siteIds, destinationSpaceId = destinationSpaceId, destinationPackageId = destinationPackageId, destinationServiceId = destinationServiceId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task MigrateWebsitesAsync(int[] siteIds, int destinationSpaceId, int destinationPackageId, int destinationServiceId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrateWebsites"),  new { siteIds = siteIds, destinationSpaceId = destinationSpaceId, destinationPackageId = destinationPackageId, destinationServiceId = destinationServiceId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// The siteIds array is the whole body, not wrapped in an object, unlike MigrateWebsites, which
    /// places siteIds inside one.
    /// </summary>
    public void MigrationWebSiteSwitchDNS(int[] siteIds)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationWebSiteSwitchDNS"), siteIds));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task MigrationWebSiteSwitchDNSAsync(int[] siteIds)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/MigrationWebSiteSwitchDNS"),  siteIds);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Keyed by organizationId, a third name for the organisation key beside itemId and orgId. All
    /// three values go in one wrapped body.
    /// </summary>
    public void SwitchRootWebDavFolderToSpace(int organizationId, int destinationSpaceId, int destinationServiceId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SwitchRootWebDavFolderToSpace"), new { organizationId = organizationId, destinationSpaceId = destinationSpaceId, destinationServiceId = destinationServiceId }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task SwitchRootWebDavFolderToSpaceAsync(int organizationId, int destinationSpaceId, int destinationServiceId)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/SwitchRootWebDavFolderToSpace"),  new { organizationId = organizationId, destinationSpaceId = destinationSpaceId, destinationServiceId = destinationServiceId });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// The count is returned as an int, so the result is limited to int's range, and no wider
    /// variant exists here.
    /// </summary>
    public int GetEnterpriseFolderFilesCount(int itemId, string folderName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderFilesCount"), new { itemId = itemId, folderName = folderName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<int> GetEnterpriseFolderFilesCountAsync(int itemId, string folderName)
   {
        var result = await this.SendPostRequestAsync<int, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetEnterpriseFolderFilesCount"),  new { itemId = itemId, folderName = folderName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Sends accountId bare and returns a bool. A true answer is ordinary data, not an exception.
    /// </summary>
    public bool IsPersonalFolderMissingInFileSystem(int accountId)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/IsPersonalFolderMissingInFileSystem"), accountId));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<bool> IsPersonalFolderMissingInFileSystemAsync(int accountId)
   {
        var result = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/IsPersonalFolderMissingInFileSystem"),  accountId);
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// The whole file goes in one body as a byte array next to login and path. There is no
    /// chunking, so the full content is held in memory for the duration of the call.
    /// </summary>
    public void UploadFile(string login, string path, byte[] bytes)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/UploadFile"), new { login = login, path = path, bytes = bytes }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async upload. The byte array is referenced by the body object until the awaited request
       /// completes.
       /// </summary>
       public async Task UploadFileAsync(string login, string path, byte[] bytes)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/UploadFile"),  new { login = login, path = path, bytes = bytes });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Returns the whole file as one byte array from Data, so the entire content is in memory once
    /// the call returns.
    /// </summary>
    public byte[] GetFileBytes(string login, string path)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFileBytes"), new { login = login, path = path }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<byte[]> GetFileBytesAsync(string login, string path)
   {
        var result = await this.SendPostRequestAsync<byte[], object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFileBytes"),  new { login = login, path = path });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Returns true, false or an exception, like the other bool methods. A failed request is never
    /// reported as false.
    /// </summary>
    public bool FileExist(string login, string path)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FileExist"), new { login = login, path = path }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<bool> FileExistAsync(string login, string path)
   {
        var result = await this.SendPostRequestAsync<bool, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/FileExist"),  new { login = login, path = path });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Returns a SystemFile describing the item at login and path, as received from Data.
    /// </summary>
    public TalleRex.Providers.Base.OS.SystemFile GetFile(string login, string path)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFile"), new { login = login, path = path }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

       public async Task<TalleRex.Providers.Base.OS.SystemFile> GetFileAsync(string login, string path)
   {
        var result = await this.SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile, object>(this.EnviromentHelper.GetUri("esCynedexCloudFolders/GetFile"),  new { login = login, path = path });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
        return result.Data;
    }

    /// <summary>
    /// Returns normally once the server accepts the deletion, and nothing else is reported.
    /// </summary>
    public void DeleteItem(string login, string path)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteItem"), new { login = login, path = path }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task DeleteItemAsync(string login, string path)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/DeleteItem"),  new { login = login, path = path });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Sends login and path and relies only on IsSuccess to report the result.
    /// </summary>
    public void CreateSubFolder(string login, string path)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreateSubFolder"), new { login = login, path = path }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       public async Task CreateSubFolderAsync(string login, string path)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/CreateSubFolder"),  new { login = login, path = path });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

    /// <summary>
    /// Unlike RenameEnterpriseFolder, which returns the renamed SystemFile, this method returns
    /// nothing. A caller that wants the renamed item's details must ask again, for example through
    /// GetFile.
    /// </summary>
    public void RenameItem(string login, string path, string newName)
    {
        var result = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/RenameItem"), new { login = login, path = path, newName = newName }));
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }

       /// <summary>
       /// Async rename with the same login, path and newName properties as the sync twin.
       /// </summary>
       public async Task RenameItemAsync(string login, string path, string newName)
   {
        var result = await this.SendPostRequestAsync(this.EnviromentHelper.GetUri("esCynedexCloudFolders/RenameItem"),  new { login = login, path = path, newName = newName });
        if (!result.IsSuccess)
        {
            throw result.GetException();
        }
    }
}
#pragma warning restore
