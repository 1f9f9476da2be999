using System;
using System.Globalization;
using System.Xml;

namespace Ice.Lib
{
    /// <summary>
    /// Each Try method returns false, with the default value, when the node is null or does not
    /// have the attribute, so callers can pass an indexer result that might be missing without
    /// checking it first.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Gets a boolean setting from an XmlNode
        /// </summary>
        /// <param name="node">The node containing the setting</param>
        /// <param name="attributeName">The name of the atribute containing the setting</param>
        /// <param name="value">The value out of the attribute</param>
        /// <returns>true if the value was found, false otherwise</returns>
        public static bool TryGetBooleanSetting(XmlNode node, string attributeName, out bool value)
        {
            value = false;
            if (node == null)
            {
                return false;
            }

            XmlAttribute attribute = node.Attributes[attributeName];
            if (attribute == null)
            {
                return false;
            }

            // bool.TryParse accepts only "true" or "false" in any case, with surrounding
            // whitespace allowed; "1" or "yes" fail and yield false.
            return bool.TryParse(attribute.Value, out value);
        }

        /// <summary>
        /// Gets an enum setting from an XmlNode
        /// </summary>
        /// <param name="node">The node containing the setting</param>
        /// <param name="attributeName">The name of the atribute containing the setting</param>
        /// <param name="value">The value out of the attribute</param>
        /// <returns>true if the value was found, false otherwise</returns>
        public static bool TryGetEnumSetting<TEnum>(XmlNode node, string attributeName, out TEnum value)
        {
            value = default(TEnum);
            if (node == null)
            {
                return false;
            }

            XmlAttribute attribute = node.Attributes[attributeName];
            if (attribute == null)
            {
                return false;
            }

            try
            {
                // Case-insensitive. Enum.Parse also accepts numeric strings, so "5" succeeds even
                // though no member has that value.
                value = (TEnum)Enum.Parse(typeof(TEnum), attribute.Value, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an integer setting from an XmlNode
        /// </summary>
        /// <param name="node">The node containing the setting</param>
        /// <param name="attributeName">The name of the atribute containing the setting</param>
        /// <param name="value">The value out of the attribute</param>
        /// <returns>true if the value was found, false otherwise</returns>
        public static bool TryGetInt32Setting(XmlNode node, string attributeName, out int value)
        {
            value = 0;

            if (node == null)
            {
                return false;
            }

            XmlAttribute attribute = node.Attributes[attributeName];
            if (attribute == null)
            {
                return false;
            }

            try
            {
                // Invariant culture keeps parsing the same on every machine. Overflow and format
                // errors are caught, giving 0 and false.
                value = int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a string setting from an XmlNode
        /// </summary>
        /// <param name="node">The node containing the setting</param>
        /// <param name="attributeName">The name of the atribute containing the setting</param>
        /// <param name="value">The value out of the attribute</param>
        /// <returns>true if the value was found, false otherwise</returns>
        public static bool TryGetStringSetting(XmlNode node, string attributeName, out string value)
        {
            value = null;

            if (node == null)
            {
                return false;
            }

            XmlAttribute attribute = node.Attributes[attributeName];
            if (attribute == null)
            {
                return false;
            }

            // The raw value is returned without trimming; an attribute that is present but empty
            // still returns true, with an empty string.
            value = attribute.Value;
            return true;
        }
    }
}
