/*
 * Client-side wrappers that post ticket, task, schedule, template and index operations to routes
 * under "esBotService/" and return the server's payload or nothing. Every operation except
 * GetTicketAuditTrailAsync and GetNextFreeScheduleIntervals comes as a pair. The blocking member
 * runs the request through AsyncHelpers.RunSync, and the awaitable member awaits the same call
 * with the same route and body. Arguments are sent as a bare value, as an anonymous object built
 * from the parameters, or as an empty anonymous object when there are no parameters. Each method
 * checks IsSuccess before touching Data and throws the exception from GetException on failure.
 * Routes are resolved through the inherited EnviromentHelper, and this part of the class keeps no
 * state of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api.TypeHierarchy;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esBotService : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Async only, with no blocking twin here. The bare ticketId is the request body, typed int
        /// in the generic arguments, and the deserialized audit entries come back as Data.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseApiTicketAuditEntry>> GetTicketAuditTrailAsync(int ticketId)
        {
            var response = await base.SendPostRequestAsync<IEnumerable<ConnectWiseApiTicketAuditEntry>, int>(base.EnviromentHelper.GetUri("esBotService/GetTicketAuditTrail"), ticketId, true, default);
            
            // On an unsuccessful response the exception from GetException is thrown and Data is
            // never read, so a caller sees an exception and never a default or partial result.
            // Every method below ends with this same check.
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
            
            return response.Data;
        }

        /// <summary>
        /// Blocking form. RunSync wraps the lambda so the caller waits for the post to complete,
        /// and failures surface as the thrown exception. No value is returned. The anonymous body
        /// takes its member names from the parameter names, so renaming ticketId or noteText
        /// changes the names sent to the route. This holds for every anonymous body in the file.
        /// </summary>
        public void AddResolutionNote(int ticketId, string noteText)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddResolutionNote"), new {
                    ticketId,
                    noteText
                }, true, default));
                
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Awaitable twin of AddResolutionNote. The two methods are separate copies of the route
        /// string and body shape, so a change made to one has to be repeated in the other.
        /// </summary>
        public async Task AddResolutionNoteAsync(int ticketId, string noteText)
        {
            // The non-generic SendPostRequestAsync overload is used because nothing is read back;
            // only IsSuccess decides the outcome.
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddResolutionNote"), new { 
                ticketId,
                noteText
            }, true, default);
            
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Blocking form that returns the int Data declared as the first generic argument. The body
        /// type is declared dynamic, which lets an anonymous object be passed without naming a
        /// type.
        /// </summary>
        public int AddTicketTask(int ticketId, string text)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<int, dynamic>(base.EnviromentHelper.GetUri("esBotService/AddTicketTask"), 
                new
                {
                    ticketId,
                    text,
                }, true, default));
                
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
            
            return response.Data;
        }
        
        /// <summary>
        /// Awaitable twin of AddTicketTask with the same route and body. It returns the same int
        /// Data, which is 0 only if the server sends 0, because a failed call throws instead of
        /// returning.
        /// </summary>
        public async Task<int> AddTicketTaskAsync(int ticketId, string text)
        {
            var response = await base.SendPostRequestAsync<int, dynamic>(base.EnviromentHelper.GetUri("esBotService/AddTicketTask"), new
            {
                ticketId,
                text,
            }, true, default);
            
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
            
            return response.Data;
        }


        /// <summary>
        /// Posts both ids in one body. Nothing here checks that they differ or are positive, so a
        /// call such as (5, 5) reaches the service unchanged.
        /// </summary>
        public void CreateParentChildRelationship(int parentTicketId, int childTicketId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/CreateParentChildRelationship"), new
                {
                    parentTicketId,
                    childTicketId
                }, true, default));
                
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of CreateParentChildRelationship. The argument order decides which id is
        /// sent as parentTicketId and which as childTicketId.
        /// </summary>
        public async Task CreateParentChildRelationshipAsync(int parentTicketId, int childTicketId)
        {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/CreateParentChildRelationship"), new
            {
                parentTicketId,
                childTicketId
            }, true, default);
            
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The roles are carried by the member names primaryTicketId and secondaryTicketId.
        /// Swapping the arguments at a call site swaps which ticket is sent under each name.
        /// </summary>
        public void MergeTickets(int primaryTicketId, int secondaryTicketId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/MergeTickets"), new
                {
                    primaryTicketId,
                    secondaryTicketId
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of MergeTickets, posting the same two named members to the same route.
        /// </summary>
        public async Task MergeTicketsAsync(int primaryTicketId, int secondaryTicketId)
        {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/MergeTickets"), new
            {
                primaryTicketId,
                secondaryTicketId
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// type defaults to null but is still a member of the anonymous body with a null value.
        /// Callers that omit it therefore build the same body shape as callers that pass it. The
        /// int result is read from Data.
        /// </summary>
        public int AddTicketOpportunity(int ticketId, string text, string status, string stage, string type = null)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<int, dynamic>(base.EnviromentHelper.GetUri("esBotService/AddTicketOpportunity"), 
                new
                {
                    ticketId,
                    text,
                    status,
                    stage,
                    type
                }, true, default));
                
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
            
            return response.Data;
        }
        
        /// <summary>
        /// Awaitable twin of AddTicketOpportunity with the same five members and the same null
        /// default for type.
        /// </summary>
        public async Task<int> AddTicketOpportunityAsync(int ticketId, string text, string status, string stage, string type = null)
        {
            var response = await base.SendPostRequestAsync<int, dynamic>(
                base.EnviromentHelper.GetUri("esBotService/AddTicketOpportunity"), 
                new
                {
                    ticketId,
                    text,
                    status,
                    stage,
                    type
                }, true, default
            );
            
            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
            
            return response.Data;
        }
        
        /// <summary>
        /// Parameterless queries post an empty anonymous object instead of omitting the body,
        /// keeping the same generic call shape as the other requests. Data is returned as given, as
        /// a string array.
        /// </summary>
        public string[] GetOpportunityTypes()
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<string[], dynamic>(base.EnviromentHelper.GetUri("esBotService/GetOpportunityTypes"), new { }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }
        
        /// <summary>
        /// Awaitable twin of GetOpportunityTypes, sending the same empty body to the same route.
        /// </summary>
        public async Task<string[]> GetOpportunityTypesAsync()
        {
            var response = await base.SendPostRequestAsync<string[], dynamic>(base.EnviromentHelper.GetUri("esBotService/GetOpportunityTypes"), new { }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Same empty-body pattern as GetOpportunityTypes. The payload is deserialized into a
        /// BoardTypeHierarchy array.
        /// </summary>
        public BoardTypeHierarchy[] GetTicketTypes()
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<BoardTypeHierarchy[], dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketTypes"), new { }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetTicketTypes.
        /// </summary>
        public async Task<BoardTypeHierarchy[]> GetTicketTypesAsync()
        {
            var response = await base.SendPostRequestAsync<BoardTypeHierarchy[], dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketTypes"), new { }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The body type is declared dynamic here while the awaitable twin declares int. Both pass
        /// the bare ticketId rather than wrapping it in an object.
        /// </summary>
        public ConnectWiseApiBoardStatusInfo GetTicketStatus(int ticketId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<ConnectWiseApiBoardStatusInfo, dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketStatus"), ticketId, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetTicketStatus. Its body is typed int and carries the bare ticketId.
        /// </summary>
        public async Task<ConnectWiseApiBoardStatusInfo> GetTicketStatusAsync(int ticketId)
        {
            var response = await base.SendPostRequestAsync<ConnectWiseApiBoardStatusInfo, int>(base.EnviromentHelper.GetUri("esBotService/GetTicketStatus"), ticketId, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Unlike GetTicketStatus, this looks up a status by statusId and boardId together, wrapped
        /// in one anonymous body. It returns the same ConnectWiseApiBoardStatusInfo type.
        /// </summary>
        public ConnectWiseApiBoardStatusInfo GetStatus(int statusId, int boardId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<ConnectWiseApiBoardStatusInfo, dynamic>(base.EnviromentHelper.GetUri("esBotService/GetStatus"), new
                {
                    statusId,
                    boardId
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetStatus with the same two-member body.
        /// </summary>
        public async Task<ConnectWiseApiBoardStatusInfo> GetStatusAsync(int statusId, int boardId)
        {
            var response = await base.SendPostRequestAsync<ConnectWiseApiBoardStatusInfo, dynamic>(base.EnviromentHelper.GetUri("esBotService/GetStatus"), new
            {
                statusId,
                boardId
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// ticketId is a string here, unlike the int used by most ticket methods in this file. It
        /// is posted bare as the body, and no result is read.
        /// </summary>
        public void ReVectorizeTicket(string ticketId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/ReVectorizeTicket"), ticketId, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of ReVectorizeTicket, also taking the id as a string.
        /// </summary>
        public async Task ReVectorizeTicketAsync(string ticketId)
        {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/ReVectorizeTicket"), ticketId, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Posts boardName and companyIdentifier as given, with no null or empty check on the
        /// client. The templates come back as an array in Data.
        /// </summary>
        public ConnectWiseApiTemplate[] GetTicketTemplates(string boardName, string companyIdentifier)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<ConnectWiseApiTemplate[], dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketTemplates"), new
                {
                    boardName,
                    companyIdentifier
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetTicketTemplates.
        /// </summary>
        public async Task<ConnectWiseApiTemplate[]> GetTicketTemplatesAsync(string boardName, string companyIdentifier)
        {
            var response = await base.SendPostRequestAsync<ConnectWiseApiTemplate[], dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketTemplates"), new
            {
                boardName,
                companyIdentifier
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }
        
        /// <summary>
        /// Takes an int id and posts it bare, in contrast to UpdateTicketTemplateNameInIndex below,
        /// which takes the id as a string inside an object.
        /// </summary>
        public void RefreshTicketInIndex(int ticketId)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/RefreshTicketInIndex"), ticketId, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// Awaitable twin of RefreshTicketInIndex.
        /// </summary>
        public async Task RefreshTicketInIndexAsync(int ticketId)
        {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/RefreshTicketInIndex"), ticketId, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// ticketId is a string here and travels inside an anonymous body together with
        /// planTemplateName.
        /// </summary>
        public void UpdateTicketTemplateNameInIndex(string ticketId, string planTemplateName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/UpdateTicketTemplateNameInIndex"), new
                {
                    ticketId,
                    planTemplateName
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of UpdateTicketTemplateNameInIndex with the same string id and body.
        /// </summary>
        public async Task UpdateTicketTemplateNameInIndexAsync(string ticketId, string planTemplateName)
        {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/UpdateTicketTemplateNameInIndex"), new
            {
                ticketId,
                planTemplateName
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Parameterless dashboard query that uses the empty-body pattern. The whole dashboard
        /// payload is returned as one ConnectWiseTicketDashboardData object.
        /// </summary>
        public ConnectWiseTicketDashboardData GetTicketDashboardData()
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync<ConnectWiseTicketDashboardData, dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketDashboardData"), new { }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetTicketDashboardData.
        /// </summary>
        public async Task<ConnectWiseTicketDashboardData> GetTicketDashboardDataAsync()
        {
            var response = await base.SendPostRequestAsync<ConnectWiseTicketDashboardData, dynamic>(base.EnviromentHelper.GetUri("esBotService/GetTicketDashboardData"), new { }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// The externalIps array is placed in the body as given, alongside itemId. The client
        /// applies no null, empty or format check, so an empty array or a null reference is passed
        /// on to the service. The result is an IpGeoData array.
        /// </summary>
        public IpGeoData[] GetIpsData(int itemId, string[] externalIps)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<IpGeoData[], dynamic>(EnviromentHelper.GetUri("esBotService/GetIpsData"), new
                {
                    itemId,
                    externalIps
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Awaitable twin of GetIpsData with the same two members.
        /// </summary>
        public async Task<IpGeoData[]> GetIpsDataAsync(int itemId, string[] externalIps)
        {
            var response = await SendPostRequestAsync<IpGeoData[], dynamic>(EnviromentHelper.GetUri("esBotService/GetIpsData"), new
            {
                itemId,
                externalIps
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Identifies the person by contactEmail and the resource by name, and posts no time range.
        /// Compare AddScheduleToTicketByMemberIdentifier, which adds explicit start and end values.
        /// </summary>
        public void AddScheduleToTicket(int ticketId, string contactEmail, string resourceName)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddScheduleToTicket"), new
                {
                    ticketId,
                    contactEmail,
                    resourceName
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of AddScheduleToTicket.
        /// </summary>
        public async Task AddScheduleToTicketAsync(int ticketId, string contactEmail, string resourceName)
        {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddScheduleToTicket"), new
            {
                ticketId,
                contactEmail,
                resourceName
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// startDate and endDate are DateTimeOffset values, so each carries its own offset into the
        /// body. The client does not check that startDate comes before endDate.
        /// </summary>
        public void AddScheduleToTicketByMemberIdentifier(int ticketId, string memberIdentifier, string resourceName, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddScheduleToTicketByMemberIdentifier"), new
                {
                    ticketId,
                    memberIdentifier,
                    resourceName,
                    startDate,
                    endDate
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Awaitable twin of AddScheduleToTicketByMemberIdentifier with the same five members.
        /// </summary>
        public async Task AddScheduleToTicketByMemberIdentifierAsync(int ticketId, string memberIdentifier, string resourceName, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var response = await SendPostRequestAsync(base.EnviromentHelper.GetUri("esBotService/AddScheduleToTicketByMemberIdentifier"), new
            {
                ticketId,
                memberIdentifier,
                resourceName,
                startDate,
                endDate
            }, true, default);

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Blocking only, with no awaitable twin here. The optional defaults (120, 15, 14, 20, 0,
        /// 0) are compiled into each calling site by C#, so editing them here affects a caller only
        /// after that caller is rebuilt. The parameter name userIdentidfier becomes the body member
        /// name exactly as spelled.
        /// </summary>
        public IEnumerable<CwScheduleEntry> GetNextFreeScheduleIntervals(string userIdentidfier, int bufferTimeBetweenAppointments = 120, int sizeOfAppointmentSlots = 15, int maxDaysToSchedule = 14, int count = 20, int maxAppointmentsPerDayPercent = 0, int blockLengthMinutes = 0)
        {
            // All seven parameters are forwarded without a range check. For example, count 0 or a
            // negative maxDaysToSchedule reaches the service as is, and a call that omits them
            // sends 120, 15, 14, 20, 0 and 0.
            var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(
                () => SendPostRequestAsync<IEnumerable<CwScheduleEntry>, dynamic>(EnviromentHelper.GetUri("esBotService/GetNextFreeScheduleIntervals"), new
                {
                    userIdentidfier,
                    bufferTimeBetweenAppointments,
                    sizeOfAppointmentSlots,
                    maxDaysToSchedule,
                    count,
                    maxAppointmentsPerDayPercent,
                    blockLengthMinutes
                }, true, default)
            );

            if (!(response.IsSuccess))
            {
                throw response.GetException();
            }

            // Returns the schedule entries from Data as an IEnumerable. The element type is
            // CwScheduleEntry, which is not the ConnectWiseApi type family used by the other
            // methods.
            return response.Data;
        }
    }
}
