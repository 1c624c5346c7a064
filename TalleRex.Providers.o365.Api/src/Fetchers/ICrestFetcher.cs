/*
 * Generic fetcher contract for types deriving from CrestBaseObject: fetch a whole collection, or
 * one item by Guid or link.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;

namespace TalleRex.Providers.o365.Api.Fetchers
{
    public interface ICrestFetcher<T> where T : CrestBaseObject
    {
        Task<CrestCollection<T>> ExecuteAsync();
        Task<T> GetById(Guid id);
        Task<T> GetByLink(CrestLinks link);
    }
}
