/*
 * Static helpers that read a named attribute from an XMLElement and convert it to int, float, bool
 * or string, or cast a node to an element. On a missing attribute or a failed conversion, each
 * helper writes the caller's default to the out parameter. The numeric and boolean helpers let the
 * caller decide whether a missing attribute counts as success.
 */
using System.Globalization;
using Valbezo.Utils;
namespace Valbezo
{
	public class XMLHelper
	{
		#region public functions
		public static XMLAttribute? GetAttributeFromName(XMLElement elementWithAttribute, string attributeName)
		{
			XMLAttribute? attributeResult = null;

			foreach (XMLAttribute attribute in elementWithAttribute.Attributes)
			{
				// Exact, case-sensitive name comparison. The first matching attribute wins, and
				// null is returned when none matches.
				if (attribute.name == attributeName)
				{
					attributeResult = attribute;
					break;
				}
			}
			return attributeResult;
		}

		public static bool IntegerAttribute(XMLElement elementWithAttribute, string attributeName, out int attributeValue, int defaultValue, bool returnFalseIfNotFound)
		{
			XMLAttribute? attribute = GetAttributeFromName(elementWithAttribute, attributeName);

			if (!attribute.HasValue)
			{
				attributeValue = defaultValue;
				// With returnFalseIfNotFound false, a missing attribute still returns true and
				// yields the default.
				return (!returnFalseIfNotFound); //If not found, we return a default value and consider that everything is fine
			}

			// A value that is present but unparsable always returns false with the default.
			// int.TryParse uses the current culture.
			if (!int.TryParse(attribute.Value.value, out attributeValue))
			{
				attributeValue = defaultValue;
				return false;
			}
			return true;
		}

		public static bool FloatAttribute(XMLElement elementWithAttribute, string attributeName, out float attributeValue, float defaultValue, bool returnFalseIfNotFound)
		{
			XMLAttribute? attribute = GetAttributeFromName(elementWithAttribute, attributeName);

			if (!attribute.HasValue)
			{
				attributeValue = defaultValue;
				return (!returnFalseIfNotFound); //If not found, we return a default value and consider that everything is fine
			}

			// float.TryParse uses the invariant culture, so the decimal separator it accepts does
			// not depend on the device settings.
			if (!float.TryParse(attribute.Value.value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out attributeValue))
			{
				attributeValue = defaultValue;
				return false;
			}
			return true;
		}

        public static bool BooleanAttribute(XMLElement elementWithAttribute, string attributeName, out bool attributeValue, bool defaultValue, bool returnFalseIfNotFound = false)
		{
			XMLAttribute? attribute = GetAttributeFromName(elementWithAttribute, attributeName);

			if (!attribute.HasValue)
			{
				attributeValue = defaultValue;
				return (!returnFalseIfNotFound); //If not found, we return a default value and consider that everything is fine
			}

			// bool.TryParse accepts only "true" or "false" in any letter case. Other text such as
			// "1" returns false with the default.
			if (!bool.TryParse(attribute.Value.value, out attributeValue))
			{
				attributeValue = defaultValue;
				return false;
			}

			return true;
		}

		public static bool StringAttribute(XMLElement elementWithAttribute, string attributeName, out string attributeValue, string defaultValue = "")
		{
			XMLAttribute? attribute = GetAttributeFromName(elementWithAttribute, attributeName);

			if (!attribute.HasValue)
			{
				attributeValue = defaultValue;
				// There is no returnFalseIfNotFound option here: a missing attribute always
				// returns false.
				return false;
			}

			attributeValue = attribute.Value.value;
			return true;
		}

		public static bool ElementFromNode(IXMLNode node, out XMLElement element, XMLElement defaultElement = null)
		{
			// A node of any other type yields defaultElement and false, and the cast is not
			// attempted.
			if (node.type != XMLNodeType.Element)
			{
				element = defaultElement;
				return false;
			}

			element = (XMLElement)node;

			if (element == null)
			{
				element = defaultElement;
				return false;
			}

			return true;
		}
		#endregion	//Public functions
	}


}
