/*
 * Reads typed values from named attributes of an XML node. Each method returns false and leaves
 * its out value at the type's default when the node is null, the attribute is absent, or the text
 * will not parse.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Ice.Lib
{
	public static class XmlHelper
	{
		public static bool TryGetBooleanSetting(XmlNode node, string attributeName, out bool value)
		{
			value = false;
			if (node == null)
			{
				return false;
			}
			XmlAttribute attr = node.Attributes[attributeName];
			if (attr == null)
			{
				return false;
			}
			// Boolean.TryParse accepts "true" or "false" in any case, but not "1" or "0".
			return Boolean.TryParse(attr.Value, out value) == true;
		}
		
		public static bool TryGetEnumSetting<TEnum>(XmlNode node, string attributeName, out TEnum value)
		{
			value = default(TEnum);
			
			if (node == null)
			{
				return false;
			}
			XmlAttribute attr = node.Attributes[attributeName];
			if (attr == null)
			{
				return false;
			}
			
			try
			{
				// Parsing ignores case, and a numeric string such as "3" also parses, even if no
				// member has that value.
				value = (TEnum) Enum.Parse(typeof(TEnum), attr.Value, true);
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		public static bool TryGetInt32Setting(XmlNode node, string attributeName, out int value)
		{
			value = 0;

			if (node == null)
			{
				return false;
			}
			XmlAttribute attr = node.Attributes[attributeName];
			if (attr == null)
			{
				return false;
			}
			
			try
			{
				// Any format or overflow error, such as "3000000000", is caught, so the method
				// returns false and value stays 0.
				value = Int32.Parse(attr.Value, CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		public static bool TryGetStringSetting(XmlNode node, string attributeName, out String value)
		{
			value = null;
			
			if (node == null)
			{
				return false;
			}
			XmlAttribute attr = node.Attributes[attributeName];
			if (attr == null)
			{
				return false;
			}
			
			// An empty attribute still succeeds and gives "" rather than null.
			value = attr.Value;
			
			return true;
		}
	}
}
