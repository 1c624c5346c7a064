using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The check-in of an approval request letter.
    /// </summary>
    public class ApprovalCheckInModel
    {
    }
}
