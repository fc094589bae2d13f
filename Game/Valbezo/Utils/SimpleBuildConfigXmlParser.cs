/*
 * Loads name/value build settings from an XML text asset in Resources into a dictionary for lookup
 * by name. Parse reads the asset, builds a node tree with XMLParser and keeps each child element
 * named Entry that has both a name and a value attribute. For example, <Entry name="A" value="1"/>
 * makes GetBuildConfigVariable("A") return "1". Other nodes and incomplete entries are skipped
 * with a warning.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo.Utils
{
    using System.Diagnostics;

    public class SimpleBuildConfigXmlParser
    {

        private Dictionary<string, string> _settingsDict = new Dictionary<string, string>();

        /// <summary>
        /// Parse never stores a null value, so null here always means the name is absent.
        /// </summary>
        public string GetBuildConfigVariable(string variableName)
        {
            if (_settingsDict.ContainsKey(variableName))
            {
                return _settingsDict[variableName];
            }
            return null;
        }

        public bool ContainsBuildConfigVariable(string variableName)
        {
            return _settingsDict.ContainsKey(variableName);
        }

        /// <summary>
        /// The dictionary is never cleared, so calling Parse again with another resource adds to
        /// the settings already loaded; the name follows Resources.Load rules, relative to a
        /// Resources folder and without an extension.
        /// </summary>
        public void Parse(string sXmlResourceName)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            TextAsset settingsXml = (TextAsset)Resources.Load(sXmlResourceName);
            if (settingsXml == null)
            {
                ValbezoDebug.LogError("Could not find xml resource file '" + sXmlResourceName + "'. Aborting now.");
                return;
            }
            XMLParser settingsParser = new XMLParser(settingsXml.text);
            XMLElement settings = settingsParser.Parse();

            if (settings == null)
            {
                ValbezoDebug.LogError("Unable to find the \"Settings\" tag in the buildConfigSettings xml file!");
                return;
            }

            foreach (IXMLNode xmlChild in settings.Children)
            {
                if (xmlChild.type != XMLNodeType.Element || !xmlChild.value.Equals("Entry"))
                {
                    ValbezoDebug.LogWarning("[BuildConfig] Unexpected NodeType for Entry: " + xmlChild);
                    continue;
                }

                string name = null;
                string value = null;
                // Attribute names match case-sensitively, other attributes are ignored, and a
                // repeated one takes its last occurrence.
                foreach (XMLAttribute attr in xmlChild.Attributes)
                {
                    if (attr.name.Equals("name"))
                    {
                        name = attr.value;
                    }
                    else if (attr.name.Equals("value"))
                    {
                        value = attr.value;
                    }
                }

                if (name == null || value == null)
                {
                    ValbezoDebug.LogWarning("[BuildConfig] Invalid entry. Could not find 'name' or 'value' attributes for entry: " + xmlChild.value);

                    continue;
                }

                if (!_settingsDict.ContainsKey(name))
                {
                    _settingsDict.Add(name, value);
                }
                else
                {
                    ValbezoDebug.LogWarning("There is already a settings entry with the name \"" + name + "\" and value \"" + _settingsDict[name] + "\". Replacing the value by \"" + value + "\".");
                }
            }
            // Only a parse that reaches the end logs its time; the early returns skip it.
            ValbezoDebug.Log("[BuildConfig] load time xml " + stopWatch.ElapsedMilliseconds + " ms");
        }
    }


}
