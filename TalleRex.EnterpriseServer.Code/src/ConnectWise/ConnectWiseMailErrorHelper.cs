using System;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

/// <summary>
/// Helper class for handling ConnectWise ticket save operations that may result in email notification failures.
/// 
/// BACKGROUND:
/// ConnectWise internally attempts to send email notifications when tickets are created or updated.
/// If the mail server is unavailable, misconfigured, or rejecting emails, ConnectWise will return
/// an error: "An error occurred after the ticket was saved -- Failure sending mail."
/// 
/// The ticket operation (create/update) succeeds, but ConnectWise reports it as a failure.
/// 
/// SOLUTION:
/// This helper detects mail errors so callers can treat them as warnings rather than failures.
/// </summary>
public static class ConnectWiseMailErrorHelper
{
	/// <summary>
	/// The specific error message ConnectWise returns when a mail notification fails.
	/// </summary>
	private const string MAIL_ERROR_MESSAGE = "An error occurred after the ticket was saved -- Failure sending mail.";
	/// <summary>
	/// Shorter fragment, so a reworded or truncated prefix from ConnectWise still matches; it also
	/// covers the full message.
	/// </summary>
	private const string MAIL_ERROR_MESSAGE_ALT = "Failure sending mail";

	/// <summary>
	/// Checks if an exception is a ConnectWise mail notification failure.
	/// </summary>
	/// <param name="ex">The exception to check</param>
	/// <returns>True if this is a mail error, false otherwise</returns>
	public static bool IsConnectWiseMailError(Exception ex)
	{
		if (ex == null)
			return false;

		// Message is coalesced so Contains never runs on null.
		var message = ex.Message ?? string.Empty;
		// Only one inner level is checked; a mail error wrapped two levels deep is not detected.
		var innerMessage = ex.InnerException?.Message ?? string.Empty;

		// Case-insensitive substring match, so extra text around the ConnectWise message still
		// counts as a mail error.
		return (message.Contains(MAIL_ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase) ||
			message.Contains(MAIL_ERROR_MESSAGE_ALT, StringComparison.OrdinalIgnoreCase) ||
			innerMessage.Contains(MAIL_ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase) ||
			innerMessage.Contains(MAIL_ERROR_MESSAGE_ALT, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Gets a warning message for a failed ticket operation that includes the mail error.
	/// </summary>
	/// <param name="operationType">The type of operation that failed (e.g., "created", "updated")</param>
	/// <param name="ticketIdentifier">The ticket identifier (e.g., ticket ID or summary)</param>
	/// <returns>A warning message suitable for logging</returns>
	public static string GetWarningMessage(string operationType, string ticketIdentifier)
	{
		// Only text is built here; the caller decides whether to log it as a warning instead of
		// rethrowing.
		return $"ConnectWise ticket {operationType} successfully (ID/Summary: {ticketIdentifier}), " +
				$"but email notification failed. This is a ConnectWise mail server issue and does not " +
				$"affect the ticket operation.";
	}
}
