/*
 * Pairs an Exchange Web Services folder with a total count, both set once by the constructor.
 */
using Microsoft.Exchange.WebServices.Data;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

public class FolderWithMessageCounter
{
	public Folder Folder { get; }

	public int TotalCount { get; }

	public FolderWithMessageCounter(Folder folder, int argTotalCount)
	{
		Folder = folder;
		TotalCount = argTotalCount;
	}
}
