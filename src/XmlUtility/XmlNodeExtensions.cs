/*
 * RequireChild takes the first child element of that name. StringAttribute tests through
 * CheckAttribute first, so a missing attribute throws an XmlException naming the node and
 * attribute instead of a NullReferenceException, and a node with no attribute collection counts as
 * lacking it.
 */
using System.Xml;

namespace XmlUtility
{
	///读XML的小工具：必需的子节点和属性缺了就抛异常
	public static class XmlNodeExtensions
	{
		public static XmlNode RequireChild( this XmlNode node, string name )
		{
			XmlNode child = node[ name ];
			if( child == null )
				throw new XmlException( string.Format( "<{0}> has no <{1}>", node.Name, name ) );
			return child;
		}

		public static bool CheckAttribute( this XmlNode node, string name )
		{
			return node.Attributes != null && node.Attributes[ name ] != null;
		}

		public static string StringAttribute( this XmlNode node, string name )
		{
			if( !node.CheckAttribute( name ) )
				throw new XmlException( string.Format( "<{0}> has no attribute {1}", node.Name, name ) );
			return node.Attributes[ name ].Value;
		}
	}
}
