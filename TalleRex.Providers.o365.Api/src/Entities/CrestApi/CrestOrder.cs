/*
 * Order request and response body: a recipient customer id plus numbered line items. The items are
 * held in a private list that Newtonsoft still writes as line_items because of its JsonProperty
 * attribute.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalleRex.Providers.o365.Api.Entities.CrestApi.Links;

namespace TalleRex.Providers.o365.Api.Entities.CrestApi
{
    public class CrestOrder : CrestBaseObject
    {
        [JsonProperty("line_items")]
        private List<CrestOrderItem> _items;

        [JsonProperty("recipient_customer_id")]
        public Guid RecipientCustomerId;

        public void AddOrderItem(CrestOrderItem item)
        {
            // Items are numbered from zero in the order they are added, so three adds give 0, 1
            // and 2; after ClearOrderItems the numbering restarts at 0.
            item.Index = _items.Count;
            _items.Add(item);
        }

        public IReadOnlyCollection<CrestOrderItem> GetOrderItems()
        {
            return _items;
        }

        public void ClearOrderItems()
        {
            _items.Clear();
        }

        [JsonProperty("links")]
        public CrestOrderlinks Links { get; set; }

        

        /// <summary>
        /// this() creates the item list, and AddOrderItem depends on that list.
        /// </summary>
        public CrestOrder(Guid recipientCustomerId) : this()
        {
            RecipientCustomerId = recipientCustomerId;
        }

        public CrestOrder()
        {
            _items = new List<CrestOrderItem>();
            ObjectType = "Order";
        }
    }
}
