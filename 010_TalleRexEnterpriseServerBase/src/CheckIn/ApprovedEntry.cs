using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An approved entry of the multiple-approval letter; no caller reads or sets a member yet.
    /// </summary>
    public class ApprovedEntry
    {
    }
}
