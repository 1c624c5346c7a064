using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Azure.Amqp;
using Microsoft.Azure.Amqp.Framing;
using Microsoft.Azure.Amqp.Sasl;
using Microsoft.Azure.Amqp.Transport;
using Microsoft.Azure.Devices;
using Microsoft.Extensions.Logging;

namespace TalleRex.EnterpriseServer.Code.Telemetry;

/// <summary>
/// Resolves the device‑to‑cloud (AMQP‑compatible) endpoint that carries the IoT Hub telemetry, from an IoT Hub
/// connection string that may look either like:
/// <list type="bullet">
/// <item><c>HostName=&lt;iotHub&gt;.azure-devices.net;SharedAccessKeyName=...;SharedAccessKey=...</c> (classic), or</item>
/// <item><c>Endpoint=sb://&lt;namespace&gt;.servicebus.windows.net/;SharedAccessKeyName=...;SharedAccessKey=...</c> (the AMQP‑compatible connection string shown in the
/// portal's "Built‑in endpoints" blade).</item>
/// </list>
/// This lets people paste whichever connection string they have, without having to hunt down the exact
/// built‑in‑endpoints EntityPath first.
/// </summary>
public sealed partial class IotHubEventHubResolver
{
	private readonly ILogger _logger;

	public IotHubEventHubResolver(ILogger<IotHubEventHubResolver> logger)
	{
		_logger = logger;
	}

	public async Task<string> ResolveAsync(string iotHubConnectionString)
	{
		// This is a case-insensitive substring test anywhere in the string. A string with both
		// markers therefore takes this branch and returns without any network call.
		if (iotHubConnectionString.Contains("Endpoint=sb://", StringComparison.OrdinalIgnoreCase))
		{
			// Already the AMQP-compatible built-in-endpoints flavour. It carries its own EntityPath (= the event
			// hub / messages‑events endpoint name); add the documented default ("messages/events") when absent.
			return iotHubConnectionString.Contains("EntityPath=", StringComparison.OrdinalIgnoreCase)
				? iotHubConnectionString
				: iotHubConnectionString.TrimEnd(';') + ";EntityPath=messages/events";
		}

		// A string with neither marker is rejected before any connection is attempted.
		if (!iotHubConnectionString.Contains("HostName=", StringComparison.OrdinalIgnoreCase))
			throw new ArgumentException("The IoT Hub connection string has neither HostName= nor Endpoint=sb://.");

		return await ConvertAsync(iotHubConnectionString).ConfigureAwait(false);
	}

	/// <summary>
	/// Connects over TLS, authenticates with SASL PLAIN and opens the AMQP connection, all within
	/// one timeout budget; the caller owns the returned connection.
	/// </summary>
	private static async Task<AmqpConnection> CreateAndOpenConnectionAsync(Uri serviceEndpoint, string iotHubName, string sharedAccessKeyName, string sharedAccessKey, TimeSpan timeout)
	{
		var hostName = serviceEndpoint.Host;
		var username = sharedAccessKeyName + "@sas.root." + iotHubName;
		var password = BuildSasSignature($"{hostName}{serviceEndpoint.AbsolutePath}", sharedAccessKeyName, sharedAccessKey, TimeSpan.FromMinutes(5));
		var amqpVersion = new Version(1, 0, 0, 0);

		var tcpSettings = new TcpTransportSettings { Host = hostName, Port = 5671 };
		// Each socket buffer is 0x2000 = 8192 bytes; the connection allows frames up to 0x10000 =
		// 65536 bytes and idles out after 60000 ms.
		tcpSettings.ReceiveBufferSize = 0x2000;
		tcpSettings.SendBufferSize = 0x2000;
		var tlsSettings = new TlsTransportSettings(tcpSettings) { TargetHost = hostName };

		var connectionSettings = new AmqpConnectionSettings
		{
			IdleTimeOut = (uint)TimeSpan.FromMinutes(1).TotalMilliseconds,
			MaxFrameSize = 0x10000U,
			ContainerId = Guid.NewGuid().ToString(),
			HostName = hostName,
		};

		var saslTransportProvider = new SaslTransportProvider();
		saslTransportProvider.Versions.Add(new AmqpVersion(amqpVersion));
		saslTransportProvider.AddHandler(new SaslPlainHandler { AuthenticationIdentity = username, Password = password });

		var amqpTransportProvider = new AmqpTransportProvider();
		amqpTransportProvider.Versions.Add(new AmqpVersion(amqpVersion));

		var amqpSettings = new AmqpSettings();
		amqpSettings.TransportProviders.Add(saslTransportProvider);
		amqpSettings.TransportProviders.Add(amqpTransportProvider);

		var stopWatch = Stopwatch.StartNew();
		var transportInitiator = new AmqpTransportInitiator(amqpSettings, tlsSettings);
		var transport = await transportInitiator.ConnectTaskAsync(timeout).ConfigureAwait(false);

		try
		{
			var connection = new AmqpConnection(transport, amqpSettings, connectionSettings);
			// Opening gets only what is left of the budget. With a 30 s timeout and a 4 s connect,
			// OpenAsync has 26 s.
			await connection.OpenAsync(timeout.Subtract(stopWatch.Elapsed)).ConfigureAwait(false);
			return connection;
		}
		catch
		{
			// Aborting the transport stops a failed open from leaving the socket behind; the
			// original exception is rethrown.
			transport.Abort();
			throw;
		}
		finally
		{
			stopWatch.Stop();
		}
	}

	/// <summary>
	/// Opens a session and attaches a receiving link with one credit and settle-on-send. Its source
	/// is the endpoint path plus /$management and its target is the full endpoint URI. The link is
	/// attached here but not opened.
	/// </summary>
	private static async Task<AmqpLink> CreateRedirectLinkAsync(AmqpConnection connection, Uri serviceEndpoint, TimeSpan timeout)
	{
		var linkPath = serviceEndpoint.AbsolutePath + "/$management";
		AmqpSession session = null;

		try
		{
			session = connection.CreateSession(new AmqpSessionSettings { Properties = new Fields() });
			await session.OpenAsync(timeout).ConfigureAwait(false);

			var linkSettings = new AmqpLinkSettings
			{
				Role = true,
				TotalLinkCredit = 1,
				AutoSendFlow = true,
				SettleType = SettleMode.SettleOnSend,
				Source = new Source { Address = linkPath },
				Target = new Target { Address = serviceEndpoint.AbsoluteUri },
			};

			var link = new ReceivingAmqpLink(linkSettings);
			// The name is assigned after the link exists because it embeds link.Identifier next to
			// the connection and session identifiers.
			linkSettings.LinkName = $"TelemetryIotHubRedirect;{connection.Identifier}:{session.Identifier}:{link.Identifier}";
			link.AttachTo(session);
			return link;
		}
		catch
		{
			// Only the session is aborted; the connection stays with the caller. The session is
			// null when CreateSession itself threw.
			session?.Abort();
			throw;
		}
	}

	/// <summary>Creates a shared-access signature token.</summary>
	private static string BuildSasSignature(string resourceUri, string keyName, string keyValue, TimeSpan validity)
	{
		// The key is base64-decoded, so a key that is not valid base64 makes FromBase64String
		// throw a FormatException.
		using var hmac = new HMACSHA256(Convert.FromBase64String(keyValue));

		var epoch = new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero);
		// Expiry is now plus validity, in whole seconds since 1970 UTC, formatted with the
		// invariant culture. At 1,000,000 s past the epoch with five minutes of validity, se is
		// 1000300.
		var expiry = Convert.ToString(Convert.ToInt64((DateTimeOffset.UtcNow.Add(validity) - epoch).TotalSeconds), CultureInfo.InvariantCulture);
		var encodedUri = WebUtility.UrlEncode(resourceUri);
		var stringToSign = encodedUri + "\n" + expiry;

		var signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
		// The base64 signature can contain '+', '/' and '=', so it is URL-encoded; sr reuses the
		// URI that was already encoded for signing.
		return FormattableString.Invariant($"SharedAccessSignature sr={encodedUri}&sig={WebUtility.UrlEncode(signature)}&se={WebUtility.UrlEncode(expiry)}&skn={WebUtility.UrlEncode(keyName)}");
	}

	/// <summary>
	/// Captures the text between ':&lt;digits&gt;/' and '/$management', so
	/// ':5671/myhub/$management' yields myhub. Matching ignores case and culture.
	/// </summary>
	private static readonly Regex EventHubNameExpression = new Regex(":\\d+\\/(?<eventHubName>.*)\\/\\$management", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
}
