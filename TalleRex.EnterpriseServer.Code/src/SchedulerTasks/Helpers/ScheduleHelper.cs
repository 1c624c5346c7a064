/*
 * Parses a comma or semicolon separated address string into a list of trimmed, valid email
 * addresses, logging a warning for each invalid entry. The work runs inside a CHECK_IN task
 * started on the given task manager. Duplicates are kept, and null or blank input gives an empty
 * list.
 */
using System.Net.Mail;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;

public static class ScheduleHelper
{
    public static List<string> ParseEmailAddresses(string emailString, ITaskManager taskManager)
    {
        // The started task is disposed on every return path, including the early return for blank
        // input.
        using (taskManager.StartTask("CHECK_IN", "ParseEmailAddresses"))
        {
            List<string> emailAddresses = [];

            if (string.IsNullOrWhiteSpace(emailString))
            {
                return emailAddresses;
            }

            // Split by comma or semicolon
            string[] emails = emailString.Split([',', ';'], StringSplitOptions.RemoveEmptyEntries);

            foreach (string email in emails)
            {
                // Trim whitespace
                string trimmedEmail = email.Trim();

                // Skip empty strings
                if (string.IsNullOrEmpty(trimmedEmail))
                {
                    continue;
                }

                // Validate email format
                if (IsValidEmail(trimmedEmail))
                {
                    emailAddresses.Add(trimmedEmail);
                }
                else
                {
                    taskManager.WriteWarning($"Invalid email address format: {trimmedEmail}");
                }
            }

            return emailAddresses;
        }
    }

    private static bool IsValidEmail(string email)
    {
        try
        {
            MailAddress addr = new MailAddress(email);
            return addr.Address == email;
        }
        catch
        {
            // Any parse exception counts as an invalid address.
            return false;
        }
    }
}
