using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// An approved entry of the multiple-approval letter.
    /// </summary>
    public class ApprovedEntry
    {
    }
}
