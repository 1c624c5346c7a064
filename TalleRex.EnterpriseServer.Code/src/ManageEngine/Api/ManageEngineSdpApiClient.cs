/*
 * Wraps the Service Desk Plus v3 request endpoints in synchronous methods. Each public method
 * builds an API model, encodes it with the base class helper, and sends it with the base class's
 * async GET, PUT, POST or DELETE helper inside a thread-pool task, blocking until the result
 * arrives. Listing pages through a search filtered by technician email and in-progress flag,
 * gathers every page, and only then maps the API models to ManageEngineSdpRequest objects; reading
 * a single request maps a wider set of fields. Writes turn the domain model back into API models
 * and drop blank picklist values. Beyond the constant path templates, the class keeps no state of
 * its own.
 */
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api
{
    /// <summary>
    /// Client responsible to perform requests to ManageEngine Service Desk Plus API.
    /// </summary>
    public class ManageEngineSdpApiClient : ManageEngineSdpApiClientBase
    {
        /// <summary>
        /// The templates are filled with string.Format under the invariant culture. The get and
        /// update request templates are identical, as are the note update and remove templates, so
        /// for those pairs only the HTTP helper called tells the operations apart.
        /// </summary>
        private const string GetRequestsApiPath = "/api/v3/requests/";
        private const string GetRequestApiPath = "/api/v3/requests/{0}";
        private const string UpdateRequestApiPath = "/api/v3/requests/{0}";
        private const string AddRequestNoteApiPath = "/api/v3/requests/{0}/notes";
        private const string UpdateRequestNoteApiPath = "/api/v3/requests/{0}/notes/{1}";
        private const string RemoveRequestNoteApiPath = "/api/v3/requests/{0}/notes/{1}";

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageEngineSdpApiClient"/> class.
        /// </summary>
        /// <param name="manageEngineSdpApiOAuthCachedService">The ManageEngine Service Desk plus API OAuth2 cached service.</param>
        /// <param name="apiDomainUrl">The ManageEngine SDP API domain url.</param>
        /// <param name="accountsServerUrl">The ManageEngine SDP accounts server url.</param>
        /// <param name="refreshToken">The ManageEngine SDP refresh token.</param>
        /// <param name="clientId">The ManageEngine SDP client id.</param>
        /// <param name="clientSecret">The ManageEngine SDP client secret token.</param>
        /// <param name="portalUrlName">The ManageEngine Portal Url Name.</param>
        public ManageEngineSdpApiClient(IManageEngineSdpApiOAuthCachedService manageEngineSdpApiOAuthCachedService, string apiDomainUrl, string accountsServerUrl, string refreshToken, string clientId, string clientSecret, string portalUrlName)
            : base(manageEngineSdpApiOAuthCachedService, apiDomainUrl, accountsServerUrl, refreshToken, clientId, clientSecret, portalUrlName)
        {
        }

        /// <summary>
        /// Gets all requests.
        /// </summary>
        /// <param name="request">The request to be executed.</param>
        /// <returns>
        /// The requests.
        /// </returns>
        public IEnumerable<ManageEngineSdpRequest> GetRequests(ManageEngineSdpGetRequestsModel request)
        {
            // Rows from all pages pile up here before any mapping happens, so the full result set
            // sits in memory at once.
            List<ManageEngineSdpApiRequest> requests = [];
            var page = 1;

            // Paging starts at page 1 with 100 rows per page, as set in BuildGetRequestsListInfo.
            // For example, 250 matching requests need pages 1, 2 and 3, and the loop stops at the
            // first response whose ListInfo.HasMoreRows is false.
            while (true)
            {
                ManageEngineSdpApiListInfoRequest listInfoRequest = BuildGetRequestsListInfo(request, page);

                var encodedContent = BuildEncodedRequestContent(listInfoRequest);

                // The async helper runs on a thread-pool thread while this method blocks for its
                // result, so the continuation does not try to resume on the caller's
                // synchronization context.
                var response = Task.Run(async () => await GetAsync<ManageEngineSdpApiGetRequestsResponse>(GetRequestsApiPath, encodedContent)).GetAwaiter().GetResult();
                requests.AddRange(response.Requests);

                // Only HasMoreRows ends the loop; the row count of a page plays no part.
                if (!response.ListInfo.HasMoreRows)
                    break;

                page++;
            }

            // Select is lazy, so this mapping runs each time the caller enumerates the result and
            // builds new objects every time. The list form fills fewer fields than GetRequest; for
            // example, it leaves out Description, Priority and Resolution.
            return requests.Select(x => new ManageEngineSdpRequest()
            {
                Id = x.Id,
                Subject = x.Subject,
                DueByTime = ConvertTimestamp(x.DueByTime),
                Status = x.Status?.Name,
                Requester = ConvertRequestUser(x.Requester),
                Group = x.Group?.Name,
                Technician = ConvertRequestUser(x.Technician),
                HasNotes = x.HasNotes,
                CreatedTime = ConvertTimestamp(x.CreatedTime),
                DisplayId = x.DisplayId
            });
        }

        /// <summary>
        /// Gets the request.
        /// </summary>
        /// <param name="requestId">The request identifier.</param>
        /// <returns>
        /// The request.
        /// </returns>
        public ManageEngineSdpRequest GetRequest(long requestId)
        {
            // requestId is placed into the path with invariant-culture formatting, so the URL does
            // not depend on the thread's culture.
            var response = Task.Run(async () => await GetAsync<ManageEngineSdpApiGetRequestResponse>(string.Format(CultureInfo.InvariantCulture, GetRequestApiPath, requestId))).GetAwaiter().GetResult();

            // A missing response, or a response without a request body, returns null instead of
            // throwing, so callers must check the result for null.
            if (response == null || response.Request == null)
                return null;

            // Picklist-style fields are reduced to their Name, the resolution to its Content, and
            // users go through ConvertRequestUser. Each ?. turns an absent nested object into a
            // null property instead of an exception.
            return new ManageEngineSdpRequest()
            {
                Id = response.Request.Id,
                Subject = response.Request.Subject,
                Description = response.Request.Description,
                DueByTime = ConvertTimestamp(response.Request.DueByTime),
                Status = response.Request.Status?.Name,
                Requester = ConvertRequestUser(response.Request.Requester),
                Site = response.Request.Site?.Name,
                ServiceCategory = response.Request.ServiceCategory?.Name,
                Category = response.Request.Category?.Name,
                SubCategory = response.Request.SubCategory?.Name,
                Group = response.Request.Group?.Name,
                Technician = ConvertRequestUser(response.Request.Technician),
                ImpactDetails = response.Request.ImpactDetails,
                Priority = response.Request.Priority?.Name,
                Item = response.Request.Item?.Name,
                EmailIdsToNotify = response.Request.EmailIdsToNotify,
                UpdateReason = response.Request.UpdateReason,
                Urgency = response.Request.Urgency?.Name,
                HasNotes = response.Request.HasNotes,
                Resolution = response.Request.Resolution?.Content,
                CreatedTime = ConvertTimestamp(response.Request.CreatedTime),
                LastUpdatedTime = ConvertTimestamp(response.Request.LastUpdatedTime),
                DisplayId = response.Request.DisplayId
            };
        }

        /// <summary>
        /// Updates the request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void UpdateRequest(ManageEngineSdpRequest request)
        {
            // Each picklist value is sent only when its name is not null or whitespace; otherwise
            // it is null. SubCategory also needs Category, and Item needs both Category and
            // SubCategory. With Category "Hardware", a blank SubCategory and Item "Printer", both
            // SubCategory and Item come out null.
            var requestApi = new ManageEngineSdpApiUpdateRequest()
            {
                Request = new ManageEngineSdpApiUpdateRequestItem()
                {
                    Id = request.Id,
                    Subject = request.Subject,
                    Description = request.Description,
                    DueByTime = ConvertDateTimeToTimestamp(request.DueByTime),
                    Urgency = string.IsNullOrWhiteSpace(request.Urgency) ? null : new()
                    {
                        Name = request.Urgency
                    },
                    Status = string.IsNullOrWhiteSpace(request.Status) ? null : new()
                    {
                        Name = request.Status
                    },
                    Category = string.IsNullOrWhiteSpace(request.Category) ? null : new()
                    {
                        Name = request.Category
                    },
                    SubCategory = string.IsNullOrWhiteSpace(request.Category) || string.IsNullOrWhiteSpace(request.SubCategory) ? null : new()
                    {
                        Name = request.SubCategory
                    },
                    Item = string.IsNullOrWhiteSpace(request.Category) || string.IsNullOrWhiteSpace(request.SubCategory) || string.IsNullOrWhiteSpace(request.Item) ? null : new()
                    {
                        Name = request.Item
                    },
                    Priority = string.IsNullOrWhiteSpace(request.Priority) ? null : new()
                    {
                        Name = request.Priority
                    }
                }
            };

            // This is the only call in this class that passes nullValueIgnore, here set to false.
            // Because blank fields become null just above, the way the encoder treats nulls
            // decides what the server receives for them.
            var encodedContent = BuildEncodedRequestContent(requestApi, nullValueIgnore: false);
            // The PUT targets the path of requestApi.Request.Id. The typed response is awaited
            // only so the call completes, and it is then discarded.
            Task.Run(async () => await PutAsync<ManageEngineSdpApiGetRequestResponse>(string.Format(CultureInfo.InvariantCulture, UpdateRequestApiPath, requestApi.Request.Id.ToString(CultureInfo.InvariantCulture)), encodedContent)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Adds the request note.
        /// </summary>
        /// <param name="note">The note.</param>
        /// <returns>
        /// The ID of the added request note.
        /// </returns>
        public long AddRequestNote(ManageEngineSdpRequestNote note)
        {
            // The note text and the three notification and visibility flags are copied unchanged.
            // The target request is chosen only through note.RequestId in the path; note.Id is
            // ignored when adding.
            var addRequestNote = new ManageEngineSdpApiAddRequestNote()
            {
                RequestNote = new ManageEngineSdpApiRequestNote()
                {
                    Description = note.Description,
                    AddToLinkedRequests = note.AddToLinkedRequests,
                    NotifyTechnician = note.NotifyTechnician,
                    ShowToRequester = note.ShowToRequester
                }
            };

            var encodedContent = BuildEncodedRequestContent(addRequestNote);
            var response = Task.Run(async () => await PostAsync<ManageEngineSdpApiGetRequestNoteResponse>(string.Format(CultureInfo.InvariantCulture, AddRequestNoteApiPath, note.RequestId), encodedContent)).GetAwaiter().GetResult();

            // The new note's id is read from the response body, so a response without RequestNote
            // would throw a NullReferenceException here.
            return response.RequestNote.Id;
        }

        /// <summary>
        /// Updates the request note.
        /// </summary>
        /// <param name="note">The note.</param>
        public void UpdateRequestNote(ManageEngineSdpRequestNote note)
        {
            // The body has the same shape as in AddRequestNote, but this time the path uses both
            // note.RequestId and note.Id to find the existing note.
            var updateRequestNote = new ManageEngineSdpApiUpdateRequestNote()
            {
                RequestNote = new ManageEngineSdpApiRequestNote()
                {
                    Description = note.Description,
                    AddToLinkedRequests = note.AddToLinkedRequests,
                    NotifyTechnician = note.NotifyTechnician,
                    ShowToRequester = note.ShowToRequester
                }
            };

            var encodedContent = BuildEncodedRequestContent(updateRequestNote);
            Task.Run(async () => await PutAsync<ManageEngineSdpApiGetRequestNoteResponse>(string.Format(CultureInfo.InvariantCulture, UpdateRequestNoteApiPath, note.RequestId, note.Id), encodedContent)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Removes the request note.
        /// </summary>
        /// <param name="note">The note.</param>
        public void RemoveRequestNote(ManageEngineSdpRequestNote note)
        {
            // No body is sent. Only the note's RequestId and Id are used, to build the path.
            Task.Run(async () => await DeleteAsync<ManageEngineSdpApiGetRequestNoteResponse>(string.Format(CultureInfo.InvariantCulture, RemoveRequestNoteApiPath, note.RequestId, note.Id))).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Returns null when there is no model or the technician email is blank. Otherwise it
        /// builds two search criteria joined by AND: technician.email_id equals the given email,
        /// and status.in_progress equals StatusInProgress turned into text with the current
        /// culture. The page size is fixed at 100.
        /// </summary>
        private static ManageEngineSdpApiListInfoRequest BuildGetRequestsListInfo(ManageEngineSdpGetRequestsModel request, int? page)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.TechnicianEmailId))
                return null;

            return new ManageEngineSdpApiListInfoRequest()
            {
                ListInfo = new ManageEngineSdpApiListInfoRequestItem()
                {
                    RowCount = 100,
                    Page = page,
                    SearchCriteria =
                    [
                        new ManageEngineSdpApiListInfoRequestSearchCriterion()
                        {
                            Condition = ManageEngineSdpApiConstants.ConditionOperator.Equals,
                            Field = "technician.email_id",
                            Values =
                            [
                                request.TechnicianEmailId
                            ]
                        },
                        new ManageEngineSdpApiListInfoRequestSearchCriterion()
                        {
                            Condition = ManageEngineSdpApiConstants.ConditionOperator.Equals,
                            Field = "status.in_progress",
                            LogicalOperator = ManageEngineSdpApiConstants.LogicalOperator.And,
                            Values =
                            [
                                request.StatusInProgress.ToString(CultureInfo.CurrentCulture)
                            ]
                        }
                    ]
                }
            };
        }

        /// <summary>
        /// A null user maps to null. Otherwise only Id, EmailId, FirstName and LastName are copied.
        /// </summary>
        private static ManageEngineSdpRequestUser ConvertRequestUser(ManageEngineSdpApiRequestUser user)
        {
            if (user == null)
                return null;

            return new ManageEngineSdpRequestUser()
            {
                Id = user.Id,
                EmailId = user.EmailId,
                FirstName = user.FirstName,
                LastName = user.LastName
            };
        }
    }
}
