using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// The user's custom attributes: no agent call sets them and no TalleRex.EnterpriseServer.DataBase column holds them, so the update throws.
/// </summary>
public partial class OrganizationController
{

    public void UpdateUserCustomData(int itemId, int accountId, string custom1, string custom2, string custom3, string custom4, string custom5, string custom6, string custom7, string custom8, string custom9, string custom10)
        => throw new NotSupportedException("The user's custom attributes cannot be set: the Organizations proxy has no call for them.");
}
