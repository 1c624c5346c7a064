using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.Mapper;
using ConnectWiseProxy.GeneratedProxy;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        /// <summary>
        /// Fetches full ticket details by their IDs. Connectwise has a limit of 100 tickets per search query, so we need to batch
        /// </summary>
        /// <param name="ids">The ticket IDs</param>
        /// <param name="fields">The fields to retrieve, must include 'status'</param>
        /// <param name="policy">The user settings policy</param>
        /// <returns>Full ticket information with the specified fields</returns>
        private async Task<IList<Ticket>> GetTicketListByIdsAsync(IList<int> ids, string fields, UserSettings policy)
        {
            // Any of these conditions yields an empty list without calling the API: no IDs, a
            // field list lacking "status", or no policy. The "status" check is a plain substring
            // test, so any field name containing that text passes it.
            if (!ids.Any() || !fields.Contains("status") || policy is null) return new List<Ticket>();

            var allTickets = new List<Ticket>();

            // Each pass covers at most TicketSummaryMaxLength IDs. For example, with a limit of
            // 100 and 250 IDs, the offsets are 0, 100 and 200, giving batches of 100, 100 and 50.
            for (int offset = 0; offset < ids.Count; offset += TicketSummaryMaxLength)
            {
                var batchIds = ids.Skip(offset).Take(TicketSummaryMaxLength).ToList();
                var conditions = "id IN (" + string.Join(",", batchIds) + ")";

                // The conditions string is passed before either search runs, so both the service
                // and project queries below see the same filter for this batch.
                conditions = GetConditionStatuses(policy, conditions);
                var tickets = await GetTicketsAsync(conditions, fields);
                // The same ID filter is also run against project tickets, and their results are
                // mapped into Ticket. IDs that are not found in either search are simply absent,
                // and no error is raised.
                var projectTickets = await GetProjectTicketsAsync(conditions, fields);

                // Service tickets come before project tickets within each batch, and batches are
                // appended in offset order. No de-duplication happens here, so an ID repeated in
                // the input can appear more than once.
                allTickets.AddRange(tickets);
                allTickets.AddRange(projectTickets.ToList(EsMapper.ToTicket));
            }

            return allTickets;
        }

        /// <summary>
        /// This is here to ensure all pieces of work have the full list of resources associated to them. Calls on this specific endpoint will only ever return one resource since
        /// that's not supported by connectwise. Thus, we must map each ticket to each resource, or an empty list if there are no resources.
        /// </summary>
        private static Dictionary<string, List<int>> GroupTicketsByResource(IEnumerable<Ticket> tickets)
        {
            // A null sequence gives an empty dictionary rather than an exception. Tickets that are
            // null, have an Id of 0 or less, or have no Resources never appear in the result.
            if (tickets is null)
                return new Dictionary<string, List<int>>();

            // Resources is read as a comma-separated list. Entries are trimmed, blanks are
            // dropped, and repeats within one ticket are collapsed. For example, "a, b,,a" becomes
            // "a" and "b", and the ticket's Id is listed under both keys. Each key's IDs are
            // distinct and sorted highest first.
            return tickets
                .Where(ticket => ticket is not null && ticket.Id > 0 && !string.IsNullOrEmpty(ticket.Resources))
                .SelectMany(ticket =>
                    ticket.Resources
                        .Split(',', StringSplitOptions.None)
                        .Select(resource => resource.Trim())
                        .Where(r => !string.IsNullOrEmpty(r))
                        .Distinct()
                        .Select(resource => new { Resource = resource, Ticket = ticket })
                )
                .GroupBy(x => x.Resource)
                .ToDictionary(g => g.Key, g => g.Select(x => x.Ticket.Id).Distinct().OrderByDescending(id => id).ToList());
        }

        /// <summary>
        /// Returns all connectwise boards
        /// </summary>
        public ConnectWiseApiBoardInfo[] GetBoards()
        {
            // Every page is fetched synchronously by blocking on each async call, and the results
            // are concatenated before conversion.
            return RequestHelper.GetAllPages((page, pageSize) =>
                _connectwiseApi.GetServiceInfoBoardsAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, default, _clientId).GetAwaiter().GetResult()).Select(ConvertBoardInfo).ToArray();
        }

        /// <summary>
        /// Gets the information about a board by its name
        /// </summary>
        /// <param name="boardName">The name of the board from connectwise</param>
        /// <returns>Board information if found, otherwise null</returns>
        public ConnectWiseApiBoardInfo GetBoardInfo(string boardName)
        {
            // The board name is placed directly inside double quotes in the query condition. If
            // several boards match, only the first returned is used.
            var connectWiseBoard = _connectwiseApi.GetServiceInfoBoardsAsync($"name=\"{boardName}\"", string.Empty, string.Empty, string.Empty, string.Empty, default, default, default, _clientId).GetAwaiter().GetResult();
            if (connectWiseBoard is null || !connectWiseBoard.Any()) return null;

            return ConvertBoardInfo(connectWiseBoard.First());
        }

        /// <summary>
        /// Gets the statuses and information for a given board by its name
        /// </summary>
        /// <param name="boardName">The connectwise board name</param>
        /// <returns>Board details with statuses</returns>
        public ConnectWiseApiBoardData GetBoardData(string boardName)
        {
            // An unknown board name gives null before any status or association lookup is made.
            var boardInfo = GetBoardInfo(boardName);
            if (boardInfo is null)
                return null;

            return new ConnectWiseApiBoardData
            {
                BoardInfo = boardInfo,
                Statuses = GetBoardStatuses(boardInfo.Id),
                TypeSubTypeItemAssociations = GetBoardTypeSubTypeItemAssociations(boardInfo.Id)
            };
        }

        /// <summary>
        /// Gets the statuses for a given board by its ID
        /// </summary>
        /// <param name="boardId">The connectwise board ID</param>
        public List<ConnectWiseApiBoardStatusInfo> GetBoardStatuses(int boardId)
        {
            // Statuses are cached per board ID for the lifetime of this cache. Later status
            // changes on the server are not seen once an entry exists. GetOrAdd may run the
            // factory more than once under concurrent first access, but only one result is stored.
            return _boardStatusesCache.GetOrAdd(boardId, id =>
            {
                return RequestHelper.GetAllPages((page, pageSize) =>
                    _connectwiseApi.GetServiceBoardsByParentIdStatusesInfoAsync(id, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, default, _clientId).GetAwaiter().GetResult()).Select(ConvertBoardInfo).ToList();
            });
        }

        /// <summary>
        /// Gets detailed status information for a given board by its ID, including StatusId for note status updates
        /// </summary>
        /// <param name="boardId">The connectwise board ID</param>
        /// <returns>List of detailed board statuses, ordered by sort order</returns>
        public List<ConnectWiseApiBoardStatus> GetBoardStatusesDetailed(int boardId)
        {
            // This is not cached, unlike GetBoardStatuses. The server sorts by sortOrder
            // ascending, and statuses without a name are dropped after paging. Missing flags and
            // sort order become false and 0.
            return RequestHelper.GetAllPages((page, pageSize) =>
                    _connectwiseApi.GetServiceBoardsByParentIdStatusesAsync(boardId, string.Empty, string.Empty, string.Empty, "sortOrder asc", string.Empty, page, pageSize, default, _clientId).GetAwaiter().GetResult())
                .Where(s => !string.IsNullOrWhiteSpace(s.Name))
                .Select(s => new ConnectWiseApiBoardStatus()
            {
                Id = s.Id,
                Name = s.Name,
                ClosedStatus = s.ClosedStatus.GetValueOrDefault(),
                Inactive = s.Inactive.GetValueOrDefault(),
                CustomerPortalFlag = s.CustomerPortalFlag.GetValueOrDefault(),
                SortOrder = s.SortOrder.GetValueOrDefault()
            })
                .ToList();
        }

        /// <summary>
        /// Gets all service priorities from ConnectWise, ordered by ID
        /// </summary>
        /// <returns>List of service priorities</returns>
        public async Task<List<ConnectWiseApiServicePriority>> GetServicePrioritiesDetailedAsync()
        {
            // This is a single request with default paging, so only the first page of priorities
            // the API returns is considered.
            var priorities = await _connectwiseApi.GetServicePrioritiesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, default, default, default, _clientId);

            // A null response gives an empty list. Nameless priorities are dropped, and the rest
            // are sorted by Id, not by SortOrder.
            return priorities?
                .Where(p => !string.IsNullOrWhiteSpace(p.Name))
                .OrderBy(p => p.Id)
                .Select(p => new ConnectWiseApiServicePriority
                {
                    Id = p.Id,
                    Name = p.Name,
                    SortOrder = p.SortOrder.GetValueOrDefault()
                })
                .ToList() ?? new List<ConnectWiseApiServicePriority>();
        }

        /// <summary>
        /// Gets the status information for a given status ID and board ID
        /// </summary>
        /// <param name="statusId">The connectwise status ID</param>
        /// <param name="boardId">The connectwise board ID</param>
        /// <returns>Status information if found</returns>
        public ConnectWiseApiBoardStatusInfo GetBoardStatus(int statusId, int boardId)
        {
            // The cache key is (statusId, boardId). The endpoint takes the status id first and the
            // board id second, as its parent (service/boards/{boardId}/statuses/{statusId}). A
            // null response is cached as null too, so it is not retried.
            return _boardStatusCache.GetOrAdd((statusId, boardId), key =>
                ConvertBoardStatus(Task.Run(async () => await _connectwiseApi.GetServiceBoardsByParentIdStatusesByIdAsync(key.Item1, key.Item2, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 1, 1, default, _clientId)).Result));
        }

        /// <summary>
        /// Gets the type/subtype/item associations for a given board
        /// </summary>
        /// <param name="boardId">The connectwise board ID</param>
        public IEnumerable<ConnectWiseApiBoardTypeSubTypeItemAssociations> GetBoardTypeSubTypeItemAssociations(int boardId)
        {
            // Each page is awaited on a thread-pool task and blocked on through Result. Failures
            // therefore surface as AggregateException rather than the original exception.
            return RequestHelper.GetAllPages((page, pageSize) =>
                Task.Run(async () => await _connectwiseApi.GetServiceBoardsByParentIdTypeSubTypeItemAssociationsAsync(boardId, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, page, pageSize, default, _clientId)).Result).Select(ConvertBoardTypeSubTypeItemAssociation).ToList();
        }

        private static ConnectWiseApiBoardInfo ConvertBoardInfo(BoardInfo boardInfo)
        {
            if (boardInfo is null) return null;
            return new()
            {
                Id = boardInfo.Id,
                Name = boardInfo.Name,
                IsProjectBoard = boardInfo.ProjectFlag.GetValueOrDefault()
            };
        }

        /// <summary>
        /// A board reference without an Id converts to null instead of a board with Id 0.
        /// </summary>
        private static ConnectWiseApiBoardInfo ConvertBoardInfo(BoardReference boardInfo)
        {
            if (boardInfo is null || !boardInfo.Id.HasValue) return null;
            return new()
            {
                Id = boardInfo.Id.Value,
                Name = boardInfo.Name
            };
        }

        private static ConnectWiseApiBoardStatusInfo ConvertBoardInfo(BoardStatusInfo statusInfo)
        {
            if (statusInfo is null) return null;

            return new ConnectWiseApiBoardStatusInfo()
            {
                Id = statusInfo.Id,
                Name = statusInfo.Name,
                ClosedStatus = statusInfo.ClosedFlag.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Converts a ConnectWise BoardStatus to ConnectWiseApiBoardStatusInfo
        /// </summary>
        /// <param name="status">The ConnectWise board status</param>
        /// <returns>Converted status info</returns>
        private static ConnectWiseApiBoardStatusInfo ConvertBoardStatus(BoardStatus status)
        {
            if (status is null) return null;

            // Any escalation value not listed, including null, maps to an empty string.
            string escalationStatus = status.EscalationStatus switch
            {
                BoardStatusEscalationStatus.WeAreWaitingDoNotEscalate => "We are waiting (do not escalate).",
                BoardStatusEscalationStatus.WeDoNotRespond => "We have NOT responded.",
                BoardStatusEscalationStatus.WeHaveCreatedAPlan => "We have created a plan.",
                BoardStatusEscalationStatus.WeHaveResolved => "We have resolved the issue.",
                BoardStatusEscalationStatus.WeHaveResponded => "We have responded.",
                _ => ""
            };

            return new()
            {
                Id = status.Id,
                Name = status.Name,
                ClosedStatus = status.ClosedStatus.GetValueOrDefault(),
                EscalationStatus = escalationStatus
            };
        }

        private static ConnectWiseApiBoardTypeSubTypeItemAssociations ConvertBoardTypeSubTypeItemAssociation(BoardTypeSubTypeItemAssociation association)
        {
            if (association is null) return null;

            // A missing type, subtype or item becomes Id 0 with a null name. Callers cannot tell
            // "absent" apart from a real Id of 0.
            return new ConnectWiseApiBoardTypeSubTypeItemAssociations()
            {
                TypeId = association.Type?.Id ?? 0,
                TypeName = association.Type?.Name,
                SubTypeId = association.SubType?.Id ?? 0,
                SubTypeName = association.SubType?.Name,
                ItemId = association.Item?.Id ?? 0,
                ItemName = association.Item?.Name,
            };
        }

        /// <summary>
        /// Creates a new board type for a given board
        /// </summary>
        /// <param name="boardId">The connectwise board ID</param>
        /// <param name="name">The name of the new type</param>
        /// <returns>The created board type information</returns>
        public ConnectWiseApiBoardType CreateBoardType(int boardId, string name)
        {
            // Only the name is sent, and the board comes from boardId in the route. A null
            // response from the API yields null.
            var connectWiseBoardType = new BoardType { Name = name };

            return ConvertBoardType(Task.Run(async () =>
                await _connectwiseApi.PostServiceBoardsByParentIdTypesAsync(
                    boardId,
                    _clientId,
                    connectWiseBoardType)).Result);
        }

        /// <summary>
        /// Creates a new board subtype for a given board
        /// </summary>
        /// <param name="boardId">The connectwise board ID</param>
        /// <param name="name">The name of the new subtype</param>
        /// <param name="typeAssociationIds">The IDs of type associations to link this subtype to</param>
        /// <returns>The created board subtype information</returns>
        public ConnectWiseApiBoardSubType CreateBoardSubType(int boardId, string name, IEnumerable<int> typeAssociationIds)
        {
            // typeAssociationIds is enumerated once here. Passing null throws before any request
            // is sent.
            var connectWiseBoardSubType = new BoardSubType 
            { 
                Name = name,
                TypeAssociationIds = typeAssociationIds.ToArray()
            };

            return ConvertBoardSubType(Task.Run(async () =>
                await _connectwiseApi.PostServiceBoardsByParentIdSubtypesAsync(
                    boardId,
                    _clientId,
                    connectWiseBoardSubType)).Result);
        }

        /// <summary>
        /// Creates a new board item for a given board
        /// </summary>
        /// <param name="boardId">The connectwise board ID</param>
        /// <param name="name">The name of the new item</param>
        /// <returns>The created board item information</returns>
        public ConnectWiseApiBoardItem CreateBoardItem(int boardId, string name)
        {
            var connectWiseBoardItem = new BoardItem { Name = name };

            return ConvertBoardItem(Task.Run(async () =>
                await _connectwiseApi.PostServiceBoardsByParentIdItemsAsync(
                    boardId,
                    _clientId,
                    connectWiseBoardItem)).Result);
        }

        private static ConnectWiseApiBoardType ConvertBoardType(BoardType boardType)
        {
            if (boardType is null) return null;
            
            return new ConnectWiseApiBoardType
            {
                Id = boardType.Id,
                Name = boardType.Name,
                Board = ConvertBoardInfo(boardType.Board)
            };
        }

        /// <summary>
        /// Returned association IDs are copied into a new array. If the response has none, the
        /// result is null rather than an empty array.
        /// </summary>
        private static ConnectWiseApiBoardSubType ConvertBoardSubType(BoardSubType boardSubType)
        {
            if (boardSubType is null) return null;
            
            return new ConnectWiseApiBoardSubType
            {
                Id = boardSubType.Id,
                Name = boardSubType.Name,
                Board = ConvertBoardInfo(boardSubType.Board),
                TypeAssociationIds = boardSubType.TypeAssociationIds?.ToArray()
            };
        }

        private static ConnectWiseApiBoardItem ConvertBoardItem(BoardItem boardItem)
        {
            if (boardItem is null) return null;
            
            return new ConnectWiseApiBoardItem
            {
                Id = boardItem.Id,
                Name = boardItem.Name,
                Board = ConvertBoardInfo(boardItem.Board)
            };
        }
    }
}
