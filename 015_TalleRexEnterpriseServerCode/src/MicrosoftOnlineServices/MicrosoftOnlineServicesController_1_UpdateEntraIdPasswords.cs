using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Mailboxes;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using OpenAI.Chat;
using System.Collections.Frozen;
using System.Net.Mail;
using Message = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Outlook.Message;
using TalleRex.EnterpriseServer.Code.SchedulerNm;
using TalleRex.EnterpriseServer.Code.SchedulerNm.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Outlook;
using TalleRex.EnterpriseServer.Code.ExchangeNm;
using TalleRex.EnterpriseServer.Code.Tasks;
using System.Net;
using Microsoft.Azure.Amqp;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.Command;
using System.Security.Principal;
using TalleRex.BravoNex;
using TalleRex.EnterpriseServer.Code.Security;
using TalleRex.EnterpriseServer.Code.ServerNm;
using TalleRex.EnterpriseServer.Code.Logging;
using Azure.Storage.Blobs;
using DocumentFormat.OpenXml.Office2021.Excel.NamedSheetViews;
using NodaTime;
using TalleRex.EnterpriseServer.Code.SharePointNm;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using System.Runtime.CompilerServices;
using TalleRex.Core.Server.Client;
using MapsterMapper;
using TalleRex.EnterpriseServer.Code.OrganizationNm;
using System.Threading.RateLimiting;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Directories;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.RemoteDesktopServices;
using TalleRex.Providers.Base.MicrosoftGraph;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using Newtonsoft.Json.Linq;
using TalleRex.Templates.Contracts;
using System.Net.Http;
using System.Text.Json;
using TalleRex.Base.BaseProxy;
using TalleRex.EnterpriseServer.Code.Directories.ActiveDirectory;
using TalleRex.Providers.Base.DNS;
using TalleRex.EnterpriseServer.Code.Trillian;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.Usage;
using Microsoft.Graph.Models;
using Microsoft.Graph.Me;
using TalleRex.EnterpriseServer.RemoteDesktopServices.Module;
using IPAddress = System.Net.IPAddress;
using Microsoft.Graph;
using OpenQA.Selenium.DevTools;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
	}
}
