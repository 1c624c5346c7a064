using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using OpenAI.Chat;
using System.Collections.Frozen;
using System.Net.Mail;
using TalleRex.Providers.Base.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Net;
using Microsoft.Azure.Amqp;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using System.Security.Principal;
using Azure.Storage.Blobs;
using DocumentFormat.OpenXml.Office2021.Excel.NamedSheetViews;
using NodaTime;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using System.Runtime.CompilerServices;
using TalleRex.Core.Server.Client;
using MapsterMapper;
using System.Threading.RateLimiting;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text.Json;
using TalleRex.Base.BaseProxy;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base;
using Microsoft.Graph.Models;
using Microsoft.Graph.Me;
using IPAddress = System.Net.IPAddress;
using Microsoft.Graph;
using OpenQA.Selenium.DevTools;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
