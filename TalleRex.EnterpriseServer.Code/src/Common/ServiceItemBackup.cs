using System;
using System.Xml;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// The XML form in which the on-premises service controllers (statistics, SharePoint, operating system, databases,
/// mail, web) write a service item into a backup and read it back on restore: the item's own type serialized as a
/// child element of the item node.
/// </summary>
internal static class ServiceItemBackup
{
	public static void Write(XmlWriter writer, object item)
	{
		new XmlSerializer(item.GetType()).Serialize(writer, item);
	}

	/// <summary>
	/// The item of the given type that <see cref="Write"/> put under itemNode, or null when the node holds none.
	/// </summary>
	public static T Read<T>(XmlNode itemNode) where T : class
	{
		var node = itemNode.LocalName == typeof(T).Name ? itemNode : itemNode.SelectSingleNode(typeof(T).Name);

		if (node == null)
		{
			return null;
		}

		using var reader = new XmlNodeReader(node);
		return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
	}
}
