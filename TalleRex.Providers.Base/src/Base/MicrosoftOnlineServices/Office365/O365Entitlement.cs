/*
 * Entitlement record: a name, a product URI, a nullable GUID id, an integer quantity and a state
 * held as free text.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    public class O365Entitlement {

        public string Name { get; set; }

        public string ProductUri { get; set; }

        public System.Nullable<Guid> Id { get; set; }

        public int Quantity { get; set; }

        public string State { get; set; }
    }
}
