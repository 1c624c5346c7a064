/*
 * Declares storage and lookup of public links whose payload type TData is chosen per call and must
 * be a reference type. Links are found by link string together with an IP address, by id, by user
 * and type, or by type with a predicate. DeletePublicLink is the only asynchronous member.
 */
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Code.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.PublicLinks
{
    public interface IPublicLinksController
    {
        int CreatePublicLink<TData>(PublicLink<TData> publicLink) where TData : class;
        void UpdatePublicLink<TData>(PublicLink<TData> publicLink) where TData : class;
        PublicLink<TData> GetPublicLinkDataByLink<TData>(string link, string ipAddress) where TData : class;
        PublicLink<TData> GetPublicLinkDataById<TData>(int id) where TData : class;
        /// <summary>
        /// includeExpired defaults to false when called through this interface.
        /// </summary>
        List<PublicLink<TData>> GetPublicLinksDataByType<TData>(int userId, PublicLinkType linkType, bool includeExpired = false) where TData : class;
        /// <summary>
        /// Filters payloads with a Func&lt;TData, bool&gt; and takes no user id, unlike
        /// GetPublicLinksDataByType.
        /// </summary>
        List<PublicLink<TData>> GetActivePublicLinksDataByType<TData>(PublicLinkType linkType, Func<TData, bool> match) where TData : class;
        Task DeletePublicLink(string link);
        void DeleteAllUserPublicLinks(int userId);
        /// <summary>
        /// Takes the same link and ipAddress pair as GetPublicLinkDataByLink, but needs no TData.
        /// </summary>
        PublicLinkTypeResponse GetPublicLinkType(string link, string ipAddress);
    }
}
