/*
 * Reads XML text into the small node tree of XMLReader.cs. Parse returns the document element
 * (for example <Shop>, <Settings>), whose Children hold its child elements and text nodes in
 * document order. Attributes keep their document order. Text and CDATA become XMLText nodes with
 * entities decoded; whitespace-only text between elements, comments, processing instructions and
 * the declaration are dropped. Malformed text gives null.
 */
using System.IO;
using System.Xml;

namespace Valbezo.Utils
{
    public class XMLParser
    {
        private string _xmlText;
        private XMLElement _rootElement;

        public XMLParser(string xmlText)
        {
            _xmlText = xmlText;
        }

        /// <summary>
        /// The document element of the last Parse, or null before it or when it failed.
        /// </summary>
        public XMLElement XMLRootElement
        {
            get { return _rootElement; }
        }

        public XMLElement Parse()
        {
            _rootElement = null;

            if (string.IsNullOrEmpty(_xmlText))
            {
                // The engine's logger, not ValbezoDebug: ValbezoDebug itself loads its
                // categories through this parser.
                UnityEngine.Debug.LogError("[XMLParser] No XML text to parse.");
                return null;
            }

            // Text assets read from files may start with a byte order mark.
            string text = _xmlText.TrimStart('\uFEFF');

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;

            XMLElement root = null;
            XMLElement current = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                            {
                                XMLElement element = new XMLElement(reader.Name, current);
                                if (reader.HasAttributes)
                                {
                                    while (reader.MoveToNextAttribute())
                                    {
                                        element.Attributes.Add(new XMLAttribute(reader.Name, reader.Value));
                                    }
                                    reader.MoveToElement();
                                }
                                if (root == null)
                                {
                                    root = element;
                                }
                                if (!reader.IsEmptyElement)
                                {
                                    current = element;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement:
                            {
                                current = current.Parent as XMLElement;
                                break;
                            }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                            case XmlNodeType.SignificantWhitespace:
                            {
                                new XMLText(reader.Value, current);
                                break;
                            }
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                UnityEngine.Debug.LogError("[XMLParser] Unable to parse the XML text: " + e.Message);
                return null;
            }

            _rootElement = root;
            return _rootElement;
        }
    }
}
