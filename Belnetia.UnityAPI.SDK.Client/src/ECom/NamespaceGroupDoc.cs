/*
 * Declares another empty class with no members in the ECom namespace.
 */
using System.Dynamic;

namespace Belnetia.UnityAPI.SDK.Client.ECom
{
	class NamespaceGroupDoc
	{
	}
}
