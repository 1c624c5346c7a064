/*
 * Records one share of a password: who shared it, when, the share's expiration date and the
 * recipient email address.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords;

public class PasswordShareHistory
{
    public int Id { get; set; }
    public int PasswordId { get; set; }
    public string Username { get; set; }
    public DateTime Date { get; set; }
    public DateTime ExpirationDate { get; set; }
    public string SentToEmail { get; set; }
}
