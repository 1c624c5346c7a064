using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// The check-in of an approval request letter; no caller reads or sets a member yet.
    /// </summary>
    public class ApprovalCheckInModel
    {
    }
}
