using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// Id, identifier and name that refer to a company.
    /// </summary>
    public class ConnectWiseCompanyReference
    {
        public int Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
    }
}
