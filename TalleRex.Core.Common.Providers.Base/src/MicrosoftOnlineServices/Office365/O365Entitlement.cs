/*
 * Data contract for an entitlement: name, product URI, nullable id, quantity and a state string.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365Entitlement
    {
        public string Name { get; set; }
        public string ProductUri { get; set; }

        public Guid? Id { get; set; }
        public int Quantity { get; set; }

        public string State { get; set; }
    }
}
