/*
 * A documents exception whose parameterless constructor is protected, so code outside derived
 * types must supply a message.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Documentation.Documents;

public class DocumentsException : Exception
{
	protected DocumentsException()
		: base() { }
    
	public DocumentsException(string message)
		: base(message) { }

	public DocumentsException(string message, Exception innerException)
		: base(message, innerException) { }
}
