using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// A board's type, sub-type and item combination.
    /// </summary>
    public class ConnectWiseApiBoardTypeSubTypeItemAssociations
    {
        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public int SubTypeId { get; set; }
        public string SubTypeName { get; set; }
        public int ItemId { get; set; }
        public string ItemName { get; set; }
    }
}
