/*
 * Wraps each operation of the remote "esCynedexStorageSpaces" service as a typed C# method, so
 * callers can work with storage-space levels, spaces, folders, pools and volumes without building
 * HTTP requests. Every method follows one path: it builds the operation URL from a fixed relative
 * path, packs its arguments into the request body, posts it through the inherited
 * SendPostRequestAsync, then either throws the failure the response carries or returns the
 * deserialized Data. Arguments go in one of three ways: a single value posted bare, an anonymous
 * object holding several values, or an entity object posted whole. The class declares no fields
 * and keeps no state between calls, so the methods do not depend on each other or on call order.
 * Any shared state, such as connection settings or credentials, sits in the base ServiceProxy and
 * EnviromentHelper.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Proxy for the "esCynedexStorageSpaces" service. Each operation comes in a blocking form and
    /// an async form. Both forms post to the same relative path, resolved through
    /// EnviromentHelper.GetUri. When the response reports failure, both throw the exception that
    /// the response carries. The path strings and the request body shapes are the contract with the
    /// server, so a change to either must be made to both forms of the pair.
    /// </summary>
    public class esCynedexStorageSpaces : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// The five filter, sort and paging values travel as one anonymous object. Its property
        /// names are taken from the parameter names, so renaming a parameter also renames the field
        /// that is posted. Nothing is checked here: null or empty filter strings, and any startRow
        /// or maximumRows, even zero or negative, are posted unchanged. For example, startRow 40
        /// and maximumRows 20 go out as exactly 40 and 20.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevelPaged GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // RunSync is given a lambda, not a task that is already running, so the request starts
            // only when RunSync invokes it. The second type argument is object because an
            // anonymous type has no name that could be written there.
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevelPaged, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceLevelsPaged")}", new
            {
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows
            }, true, default));
            // Only the transport-level IsSuccess flag is checked. On failure, the exception object
            // supplied by the response is thrown directly and is not wrapped, so callers catch
            // that exception type and not one that this proxy defines.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            // Data is handed back with no null check and no default substitution, so the caller
            // receives exactly what the response deserialized into.
            return result.Data;
        }
        
        /// <summary>
        /// Posts the same path and the same five-field body as the blocking form, but the caller
        /// awaits it. Because this is an async method, a failed response is stored in the returned
        /// task and is rethrown when the task is awaited, not when the method is first called.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevelPaged> GetStorageSpaceLevelsPagedAsync(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevelPaged, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceLevelsPaged")}", new
            {
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// The id is posted as the bare request body, not wrapped in an object. Wrapping it as { id
        /// } would change the body shape that the server reads. Zero or negative ids are sent
        /// without any check.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel GetStorageSpaceLevelById(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceLevelById")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Mirrors the blocking lookup: the id is sent as the bare body, and a failure is raised
        /// when the task is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel> GetStorageSpaceLevelByIdAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceLevelById")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Sends the three values in one object. The proxy never compares currentServiceId with
        /// serverId or path, so whether another service counts as using the path is decided
        /// entirely on the server.
        /// </summary>
        public bool CheckIsStorageSpacePathInUse(int serverId, string path, int currentServiceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/CheckIsStorageSpacePathInUse")}", new
            {
                serverId,
                path,
                currentServiceId
            }, true, default));
            // A failed call throws instead of returning false. A false result therefore always
            // means the call succeeded and the server answered that the path is not in use.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Same three-field body and path as the blocking check, so both forms send identical
        /// requests.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CheckIsStorageSpacePathInUseAsync(int serverId, string path, int currentServiceId)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/CheckIsStorageSpacePathInUse")}", new
            {
                serverId,
                path,
                currentServiceId
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// The level entity and the group array are posted together as { level, groups }, both
        /// serialized as given. Any id the server assigns to a new level comes back only inside the
        /// returned IntResult.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.IntResult SaveStorageSpaceLevel(TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel level, TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[] groups)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SaveStorageSpaceLevel")}", new
            {
                level,
                groups
            }, true, default));
            // Only the transport result is checked here. The proxy reads nothing inside the
            // IntResult, so any success flag or error list that object carries must be inspected
            // by the caller.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the combined save: it posts the same { level, groups } body to the same
        /// path.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.IntResult> SaveStorageSpaceLevelAsync(TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel level, TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[] groups)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SaveStorageSpaceLevel")}", new
            {
                level,
                groups
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// The storage-space id is posted bare. The returned folder array is passed through as it
        /// is; the proxy does not replace a missing array with an empty one.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder[] GetStorageSpaceFoldersByStorageSpaceId(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFoldersByStorageSpaceId")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the folder listing, with the same bare-id body and the same unmodified
        /// array result.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder[]> GetStorageSpaceFoldersByStorageSpaceIdAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFoldersByStorageSpaceId")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Reads the resource groups for one level by posting its id bare. Its counterpart,
        /// SaveLevelResourceGroups, sends the id under a named field instead, so the two calls use
        /// different body shapes for the same id.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[] GetLevelResourceGroups(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetLevelResourceGroups")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[]> GetLevelResourceGroupsAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetLevelResourceGroups")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts { levelId, newGroups }. The groups array is sent whole, exactly as passed, and the
        /// proxy does not compare it with what GetLevelResourceGroups returned.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject SaveLevelResourceGroups(int levelId, TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[] newGroups)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SaveLevelResourceGroups")}", new
            {
                levelId,
                newGroups
            }, true, default));
            // Transport success here only means the call completed. The outcome of the save is
            // whatever the returned ResultObject holds.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the group save; its field names levelId and newGroups must stay identical
        /// to those in the blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.ResultObject> SaveLevelResourceGroupsAsync(int levelId, TalleRex.EnterpriseServer.Base.Servers.ResourceGroupInfo[] newGroups)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SaveLevelResourceGroups")}", new
            {
                levelId,
                newGroups
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// The id is posted bare. Because the method returns a ResultObject, a removal the server
        /// reports as unsuccessful still comes back normally here without throwing, unless the
        /// transport result itself failed.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject RemoveStorageSpaceLevel(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RemoveStorageSpaceLevel")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async removal with the same bare-id body; transport failures surface when the task is
        /// awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.ResultObject> RemoveStorageSpaceLevelAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RemoveStorageSpaceLevel")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Uses the same five paging fields as the level listing plus loadUsage as a sixth member.
        /// loadUsage is always present in the body, so a value of false is posted explicitly and is
        /// not omitted.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpacesPaged GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpacesPaged, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpacesPaged")}", new
            {
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                loadUsage
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the storage-space page query; the six members must keep the same names as
        /// the blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpacesPaged> GetStorageSpacesPagedAsync(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpacesPaged, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpacesPaged")}", new
            {
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                loadUsage
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts storageSpaceId as the bare body. The path segment must match the server's
        /// operation name character for character, so it cannot be edited independently of the
        /// server.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceUssage GetStorageSpaceUssage(int storageSpaceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceUssage, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceUssage")}", storageSpaceId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async usage lookup with the same bare integer body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceUssage> GetStorageSpaceUssageAsync(int storageSpaceId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceUssage, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceUssage")}", storageSpaceId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// The parameter is named levelId, but the value is posted bare, so the name never reaches
        /// the wire. Parameter names matter only in the calls that wrap their arguments in an
        /// anonymous object.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace[] GetStorageSpacesByLevelId(int levelId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpacesByLevelId")}", levelId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form; returns the storage-space array for the level exactly as deserialized.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace[]> GetStorageSpacesByLevelIdAsync(int levelId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpacesByLevelId")}", levelId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Single storage-space lookup with the id posted bare, in the same way as the level
        /// lookup.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace GetStorageSpaceById(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceById")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace> GetStorageSpaceByIdAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceById")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// The whole StorageSpace entity is posted directly as the body, not wrapped as { space }.
        /// The body's top-level fields are therefore the entity's own properties.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.IntResult SaveStorageSpace(TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace space)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SaveStorageSpace")}", space, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async save. It posts the entity unwrapped as well, so both forms produce the same body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.IntResult> SaveStorageSpaceAsync(TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace space)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SaveStorageSpace")}", space, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts the id bare and returns a ResultObject. It has the same shape as
        /// RemoveStorageSpaceLevel but a different path, so the path string alone decides what gets
        /// removed.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject RemoveStorageSpace(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RemoveStorageSpace")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async removal of a storage space, using the same path and the same bare id as the
        /// blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.ResultObject> RemoveStorageSpaceAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RemoveStorageSpace")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts serviceId bare and returns the drive entries as SystemFile objects. Nothing is
        /// filtered or sorted on this side.
        /// </summary>
        public TalleRex.Providers.Base.OS.SystemFile[] GetDriveLetters(int serviceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetDriveLetters")}", serviceId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async drive listing; the array from the response is returned unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.OS.SystemFile[]> GetDriveLettersAsync(int serviceId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetDriveLetters")}", serviceId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Wraps serviceId and path in one object. The path string is posted exactly as given, with
        /// no trimming, separator change or trailing-slash handling.
        /// </summary>
        public TalleRex.Providers.Base.OS.SystemFile[] GetSystemSubFolders(int serviceId, string path)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetSystemSubFolders")}", new
            {
                serviceId,
                path
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async sub-folder listing with the same two-field body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.OS.SystemFile[]> GetSystemSubFoldersAsync(int serviceId, string path)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.OS.SystemFile[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetSystemSubFolders")}", new
            {
                serviceId,
                path
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Calls the non-generic SendPostRequestAsync, so there is no Data to read and the method
        /// returns nothing. Success is signalled only by the absence of an exception.
        /// </summary>
        public void SetStorageSpaceFolderAbeStatus(int storageSpaceFolderId, bool enabled)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SetStorageSpaceFolderAbeStatus")}", new
            {
                storageSpaceFolderId,
                enabled
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }
        
        /// <summary>
        /// Returns a plain Task. Awaiting it either completes silently or rethrows the failure the
        /// response carried.
        /// </summary>
        public async System.Threading.Tasks.Task SetStorageSpaceFolderAbeStatusAsync(int storageSpaceFolderId, bool enabled)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SetStorageSpaceFolderAbeStatus")}", new
            {
                storageSpaceFolderId,
                enabled
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }
        
        /// <summary>
        /// Reads the same Abe flag that the setter writes, but posts the folder id bare instead of
        /// inside { storageSpaceFolderId, enabled }.
        /// </summary>
        public bool GetStorageSpaceFolderAbeStatus(int storageSpaceFolderId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFolderAbeStatus")}", storageSpaceFolderId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async read of the Abe flag. A false result means the call succeeded and the flag is off,
        /// because failures throw instead.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> GetStorageSpaceFolderAbeStatusAsync(int storageSpaceFolderId)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFolderAbeStatus")}", storageSpaceFolderId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts a body with exactly the same shape as the Abe setter. Only the path tells the two
        /// settings apart, so swapping the path strings would silently change the other flag.
        /// </summary>
        public void SetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId, bool enabled)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SetStorageSpaceFolderEncryptDataAccessStatus")}", new
            {
                storageSpaceFolderId,
                enabled
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }
        
        /// <summary>
        /// Async form of the encrypt-data-access setter. It has no result value and uses the same
        /// two-field body.
        /// </summary>
        public async System.Threading.Tasks.Task SetStorageSpaceFolderEncryptDataAccessStatusAsync(int storageSpaceFolderId, bool enabled)
        {
            var result = await SendPostRequestAsync($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/SetStorageSpaceFolderEncryptDataAccessStatus")}", new
            {
                storageSpaceFolderId,
                enabled
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
        }
        
        /// <summary>
        /// Reads the encrypt-data-access flag, posting the folder id bare, just as the Abe getter
        /// does.
        /// </summary>
        public bool GetStorageSpaceFolderEncryptDataAccessStatus(int storageSpaceFolderId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFolderEncryptDataAccessStatus")}", storageSpaceFolderId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async read of the same flag; transport failure is rethrown when the task is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> GetStorageSpaceFolderEncryptDataAccessStatusAsync(int storageSpaceFolderId)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFolderEncryptDataAccessStatus")}", storageSpaceFolderId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts folderId bare and returns a single folder, deserialized as it comes.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder GetStorageSpaceFolderById(int folderId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFolderById")}", folderId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async single-folder lookup that sends the same bare integer.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder> GetStorageSpaceFolderByIdAsync(int folderId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceFolder, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceFolderById")}", folderId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts four fields. limitPercent is an int?, so null is posted as a null member, which is
        /// distinct from 0. The proxy does not check the range or the email format: limitPercent 85
        /// goes out as 85, and 150 goes out as 150. No check is made that the folder id and
        /// storageSpaceId belong together.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.ResultObject UpdateStorageSpaceNotifications(int storageSpaceFolderId, string administratorEmail, int? limitPercent, int storageSpaceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/UpdateStorageSpaceNotifications")}", new
            {
                storageSpaceFolderId,
                administratorEmail,
                limitPercent,
                storageSpaceId
            }, true, default));
            // The ResultObject returned on transport success still has to be read by the caller to
            // learn whether the notification settings were applied.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form; its four member names must match the blocking form exactly.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.ResultObject> UpdateStorageSpaceNotificationsAsync(int storageSpaceFolderId, string administratorEmail, int? limitPercent, int storageSpaceId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/UpdateStorageSpaceNotifications")}", new
            {
                storageSpaceFolderId,
                administratorEmail,
                limitPercent,
                storageSpaceId
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// destinationServiceId is nullable and is posted as null when absent. The result type is
        /// an interface, so callers should not depend on the concrete collection that the
        /// deserializer produces.
        /// </summary>
        public System.Collections.Generic.IEnumerable<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace> GetAvailableStorageSpaces(string groupName, int? destinationServiceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Collections.Generic.IEnumerable<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace>, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetAvailableStorageSpaces")}", new
            {
                groupName,
                destinationServiceId
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async lookup of available spaces, with the same { groupName, destinationServiceId }
        /// body.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace>> GetAvailableStorageSpacesAsync(string groupName, int? destinationServiceId)
        {
            var result = await SendPostRequestAsync<System.Collections.Generic.IEnumerable<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace>, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetAvailableStorageSpaces")}", new
            {
                groupName,
                destinationServiceId
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Takes no arguments but still posts an empty anonymous object as the body, so the request
        /// stays a POST with a body, like every other call here.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.Servers.ServiceInfo[] GetStorageVolumesSupportedServices()
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServiceInfo[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumesSupportedServices")}", new
            {
                
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form, which also sends the empty object instead of omitting the body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Servers.ServiceInfo[]> GetStorageVolumesSupportedServicesAsync()
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServiceInfo[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumesSupportedServices")}", new
            {
                
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Sends serviceId and remoteServer. The server name string is posted exactly as given, so
        /// any resolution or validation of that name happens remotely.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool GetSuitableStoragePool(int serviceId, string remoteServer)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetSuitableStoragePool")}", new
            {
                serviceId,
                remoteServer
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async pool lookup with the same two-field body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool> GetSuitableStoragePoolAsync(int serviceId, string remoteServer)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetSuitableStoragePool")}", new
            {
                serviceId,
                remoteServer
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Returns the server's yes/no answer. A connection that the server reports as failed comes
        /// back as false, while a failed proxy call throws, so callers that want a single boolean
        /// must catch that exception themselves.
        /// </summary>
        public bool TestRemoteConnection(int serviceId, string remoteServer)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/TestRemoteConnection")}", new
            {
                serviceId,
                remoteServer
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async connection test; the same two-field body is posted.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TestRemoteConnectionAsync(int serviceId, string remoteServer)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/TestRemoteConnection")}", new
            {
                serviceId,
                remoteServer
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Adds poolName to the serviceId and remoteServer pair. The result is a bare boolean, with
        /// no message to explain a false answer.
        /// </summary>
        public bool TestPoolName(int serviceId, string remoteServer, string poolName)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/TestPoolName")}", new
            {
                serviceId,
                remoteServer,
                poolName
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async pool-name test with the same three members.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> TestPoolNameAsync(int serviceId, string remoteServer, string poolName)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/TestPoolName")}", new
            {
                serviceId,
                remoteServer,
                poolName
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// remoteServer and fileServer are both strings. Passing the arguments in the wrong order
        /// still compiles and simply posts each value under the other field name, because the body
        /// names come from the parameters and not from the values.
        /// </summary>
        public bool IsFileServer(int serviceId, string remoteServer, string fileServer)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/IsFileServer")}", new
            {
                serviceId,
                remoteServer,
                fileServer
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async file-server check; it posts the same three-member body.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsFileServerAsync(int serviceId, string remoteServer, string fileServer)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/IsFileServer")}", new
            {
                serviceId,
                remoteServer,
                fileServer
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts the same three-member body as TestPoolName but to a different path, and returns
        /// the pool object itself instead of a boolean.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStoragePool")}", new
            {
                serviceId,
                remoteServer,
                poolName
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async pool fetch with the same body and result type as the blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool> GetStoragePoolAsync(int serviceId, string remoteServer, string poolName)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.StoragePool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStoragePool")}", new
            {
                serviceId,
                remoteServer,
                poolName
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts serviceId bare and returns the server's boolean. A false result can only come from
        /// a successful call.
        /// </summary>
        public bool IsParityResiliencySupported(int serviceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/IsParityResiliencySupported")}", serviceId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async support check with the same bare integer body.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsParityResiliencySupportedAsync(int serviceId)
        {
            var result = await SendPostRequestAsync<bool, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/IsParityResiliencySupported")}", serviceId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts the same six-member body as GetStorageSpacesPaged, but to a different path. Its
        /// result type comes from the EnterpriseServer.Base.StorageSpaces namespace rather than the
        /// provider namespace.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolumesPaged, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumesPaged")}", new
            {
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                loadUsage
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async volume page query; the paging values are posted without range checks, as in the
        /// blocking form.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolumesPaged> GetStorageVolumesPagedAsync(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolumesPaged, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumesPaged")}", new
            {
                filterColumn,
                filterValue,
                sortColumn,
                startRow,
                maximumRows,
                loadUsage
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Single-volume lookup that posts the id bare and returns the EnterpriseServer-side
        /// StorageVolume type.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume GetStorageVolumeById(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumeById")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the volume lookup.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume> GetStorageVolumeByIdAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumeById")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Returns provider-side S2D Volume objects, not the StorageVolume type.
        /// ImportStorageVolumes takes plain name strings, and the proxy does no mapping between
        /// these two representations.
        /// </summary>
        public TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.Volume[] GetStorageVolumeForImport(int serviceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.Volume[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumeForImport")}", serviceId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the import candidate listing.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.Volume[]> GetStorageVolumeForImportAsync(int serviceId)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D.Volume[], object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageVolumeForImport")}", serviceId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts serviceId with the whole name array. An empty array is sent as it is, with no
        /// local short-circuit, and any per-name outcome comes back only inside the
        /// StringResultObject.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.StringResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/ImportStorageVolumes")}", new
            {
                serviceId,
                volumeNames
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async import with the same { serviceId, volumeNames } body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.StringResultObject> ImportStorageVolumesAsync(int serviceId, string[] volumeNames)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.StringResultObject, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/ImportStorageVolumes")}", new
            {
                serviceId,
                volumeNames
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts the StorageVolume entity unwrapped as the body, the same way SaveStorageSpace
        /// posts its entity.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.IntResult CreateStorageVolume(TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume volume)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/CreateStorageVolume")}", volume, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async volume creation; an id or error comes back only inside the returned IntResult.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.IntResult> CreateStorageVolumeAsync(TalleRex.EnterpriseServer.Base.StorageSpaces.StorageVolume volume)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/CreateStorageVolume")}", volume, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts { id, newName }. The new name is not trimmed or checked for emptiness before it is
        /// sent.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.IntResult RenameStorageVolume(int id, string newName)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RenameStorageVolume")}", new
            {
                id,
                newName
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async rename with the same two members.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.IntResult> RenameStorageVolumeAsync(int id, string newName)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RenameStorageVolume")}", new
            {
                id,
                newName
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Both sizes are long, so values above 2,147,483,647 can be sent without overflowing an
        /// int. The proxy does not check that they are positive or larger than the current size;
        /// both are posted exactly as given.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/ResizeStorageVolume")}", new
            {
                id,
                newSizePerformance,
                newSizeCapacity
            }, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async resize; the two size members must keep their names newSizePerformance and
        /// newSizeCapacity in both forms.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.IntResult> ResizeStorageVolumeAsync(int id, long newSizePerformance, long newSizeCapacity)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/ResizeStorageVolume")}", new
            {
                id,
                newSizePerformance,
                newSizeCapacity
            }, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Unlike RemoveStorageSpace, which returns a ResultObject, this removal returns an
        /// IntResult, so callers read a different result type for the two kinds of removal.
        /// </summary>
        public TalleRex.Providers.Base.ResultObjects.IntResult RemoveStorageVolume(int id)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RemoveStorageVolume")}", id, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async volume removal with the same bare-id body.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.IntResult> RemoveStorageVolumeAsync(int id)
        {
            var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.IntResult, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/RemoveStorageVolume")}", id, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts serviceId bare and returns the direct-info object without any changes.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.StorageSpaces.StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageSpaceDirectInfo, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceDirectInfo")}", serviceId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async form of the direct-info query.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageSpaceDirectInfo> GetStorageSpaceDirectInfoAsync(int serviceId)
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageSpaceDirectInfo, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageSpaceDirectInfo")}", serviceId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Posts serviceId bare; the tier information object is returned as deserialized.
        /// </summary>
        public TalleRex.EnterpriseServer.Base.StorageSpaces.StorageTiersInfo GetStorageTiersInfo(int serviceId)
        {
            var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageTiersInfo, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageTiersInfo")}", serviceId, true, default));
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
        /// <summary>
        /// Async tier query. Like every async method here, it checks IsSuccess only after the await
        /// completes.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageTiersInfo> GetStorageTiersInfoAsync(int serviceId)
        {
            var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.StorageSpaces.StorageTiersInfo, object>($"{EnviromentHelper.GetUri("esCynedexStorageSpaces/GetStorageTiersInfo")}", serviceId, true, default);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
        }
        
    }
}
