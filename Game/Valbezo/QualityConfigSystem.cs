/*
 * Chooses one QualityConfig value for the running device, keeps it in the user's save data, and
 * announces each change through OnQualityConfigUpdated. Initialize uses the first source that
 * gives an answer. That is a value already saved under Options/"QualitySettings", then an XML
 * table keyed by device model or by graphics processor name, then a level estimated from screen
 * size and graphics hardware figures. The XML comes from the platform path, or from a bundled
 * resource when that yields nothing, and it fills two lookup dictionaries before the lookup runs.
 * Nothing is chosen or stored while the build variable valbezo.quality.enabled is false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Valbezo.Game;
using Valbezo.Utils;

namespace Valbezo
{
    public class QualityConfigSystem
    {
        private static QualityConfigSystem _instance = null;
        public static event Action OnQualityConfigUpdated;

    	public static QualityConfigSystem Instance
    	{
    		get
			{
               	if(_instance == null)
              	{
                   	_instance = new QualityConfigSystem();
                }
                return _instance;
    		}
    	}

        /// <summary>
        /// Set at the start of Initialize, before any early return, so the CurrentConfig getter
        /// runs Initialize only the first time, even when the feature is disabled or no config is
        /// found.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Stays the returned value whenever the feature is disabled, because Initialize then
        /// returns early and SetConfig ignores every assignment.
        /// </summary>
        private QualityConfig _currentConfig = QualityConfig.UltraHighConfig; // start with high config as play in EditMode has no initialization phase
        public QualityConfig CurrentConfig
        {
            get {
                if (_initialized == false) // Warn about the cost of triggering the setting automatically (by-default initialization of Quality Config is not called!)
                {
                    ValbezoDebug.LogWarning("[QualityConfig] Automatic initialization on first call. You should consider call QualityConfigSystem.Init yourselves.");
                    Initialize();
                }
                return _currentConfig;
            }
            // The setter goes through SetConfig, so the change is ignored while the feature is
            // disabled even though the warning is still logged.
            set {
                ValbezoDebug.LogWarning("[QualityConfig] we force config change from "+_currentConfig + " to " + value);
                SetConfig(value);
            }
        }

        /// <summary>
        /// Filled by LoadEntries from the XML "devices" element and keyed by the exact
        /// SystemInfo.deviceModel string; GetGraphicConfig consults it before the processor table
        /// below.
        /// </summary>
        private Dictionary<string, QualityConfig> _settingsGraphConfigByDevice = new Dictionary<string, QualityConfig> ();
        private Dictionary<string, QualityConfig> _settingsGraphConfigByGraphicProc = new Dictionary<string, QualityConfig> ();

        public bool IsEnabled {
            get {
                return BuildConfigVariables.Instance.GetVariableAsBool("valbezo.quality.enabled");
            }
        }

        public bool ShowInSettings
        {
            get
            {
                return IsEnabled && BuildConfigVariables.Instance.GetVariableAsBool("valbezo.quality.showInSettings");
            }
        }

        public string DefaultConfig
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Acts only when enabled. It updates the current value, then writes the enum name to the
        /// Options group, which also marks the user settings as changed so the next
        /// UserSettings.Save persists it. Only after both steps does it raise the event.
        /// </summary>
        private void SetConfig(QualityConfig config)
        {
            if (IsEnabled)
            {
                _currentConfig = config;
                UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", config.ToString());
                if (OnQualityConfigUpdated != null)
                {
                    OnQualityConfigUpdated();
                }
            }
        }
        public QualityConfigSystem()
        {
        }
        /// <summary>
        /// Can be called more than once, and each call reruns the whole selection; once an earlier
        /// run has saved a value, the saved-value branch returns first.
        /// </summary>
        public void Initialize()
        {
            _initialized = true;

            if (!IsEnabled)
            {
                ValbezoDebug.LogWarning("[QualityConfig] Feature is disabled. Aborting intitialization.");
                return;
            }
            // Parse user settings
            string configstr;
            // The stored string must match an enum name exactly; an unknown name falls through to
            // the file and hardware checks instead of failing.
            if ( UserSettings.Instance.GetStoredValue(EEnvDict.Options, "QualitySettings", out configstr))
            {
                ValbezoDebug.Log("[QualityConfig] Found saved quality config: " + configstr);
                foreach (QualityConfig q in Enum.GetValues(typeof(QualityConfig)))
                {
                    if (configstr == q.ToString())
                    {
                        SetConfig(q);
                        return;
                    }
                }
            }

            // Times only the file-based and automatic paths, because the early returns above skip
            // the final log.
            Stopwatch stopwatch = Stopwatch.StartNew();

            string configFileString = string.Empty;

            // Parse config file
            string optionsResourceName = PlatformBridge.Instance.QualityConfigPath;
            
            if (optionsResourceName != null)
            {
                try
                {
                    // The loop spins until the request reports done, so the caller is blocked for
                    // the whole load. An exception here leaves the string empty and leads to the
                    // resource fallback below.
                    using (WWW wwwConf = new WWW(optionsResourceName))
                    {
                	while (wwwConf.isDone == false)
					{
						// wait
					}
                    configFileString = wwwConf.text;
                    }
                }
                catch (Exception)
                {
                    ValbezoDebug.LogError("[QualityConfig] Could not load graphic configuration file: " + optionsResourceName);
                }
            }

            // If build config as been removed, we need to use reference from resource folder
            if (string.IsNullOrEmpty(configFileString))
            {
                // Reached when no path was given, the load threw, or it returned empty text. If
                // this bundled resource is missing too, no config is chosen and the current value
                // stays unchanged.
                TextAsset ta = (TextAsset)Resources.Load("graphic_config_properties");
                if (ta != null)
                {
                    configFileString = ta.text;
                }
                else
                {
                    ValbezoDebug.LogError("[QualityConfig] Can't load build config file");
                }
            }


            if (string.IsNullOrEmpty(configFileString) == false)
            {
				XMLParser optionsParser = new XMLParser(configFileString);
				XMLElement rootElement = optionsParser.Parse();
	
				XMLElement xmlEntriesAndroid = null;
				// Only element children of the root matter: one named "devices" fills the model
				// table and one named "graphicprocessor" fills the processor table. Any other
				// element is skipped, and repeated elements add to the same table.
				foreach (IXMLNode child in rootElement.Children)
				{
					if(child.type == XMLNodeType.Element)
					{
						xmlEntriesAndroid = child as XMLElement;
						if(child.value == "devices")
						{
							LoadEntries(xmlEntriesAndroid, _settingsGraphConfigByDevice);
						}
						else if(child.value == "graphicprocessor")
                        {
							LoadEntries(xmlEntriesAndroid, _settingsGraphConfigByGraphicProc);
						}
					}
				}
				
				// try to find it from graph config
				QualityConfig? config = GetGraphicConfig();
                // The automatic level is computed and logged even when the table lookup succeeds;
                // it is used only as the fallback.
                int canditateLevel = ComputeQualityConfigAuto();
                if (config != null && config.HasValue && config.HasValue)
                {
                    ValbezoDebug.Log("[QualityConfig] Setting quality from config file. Config: " + config);
                    SetConfig(config.Value);
                }
                else
                {
                    ValbezoDebug.Log("[QualityConfig] Setting quality from auto level. Level: " + canditateLevel);
                    // The level is a position in the enum's value list, so the enum needs more
                    // entries than the highest level ComputeQualityConfigAuto returns, which is 5.
                    SetConfig((QualityConfig)Enum.GetValues(typeof(QualityConfig)).GetValue(canditateLevel));
                }
            }
            else
            {
                ValbezoDebug.LogError("[QualityConfig] Could not load graph config.");
            }
            stopwatch.Stop();
            ValbezoDebug.Log("[QualityConfig] Initialization load time: " + stopwatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Returns an index from 1 to 5. The loop stops at the first level whose next threshold, a
        /// times targetFillrates[level+1], is at least the fillrate, or it stops at 5. The result
        /// is then raised by one unless it is already 5, so level 0 is never returned.
        /// </summary>
        private int ComputeQualityConfigAuto()
        {
            int shaderLevel = SystemInfo.graphicsShaderLevel;
            int fillrate = SystemInfo.graphicsPixelFillrate;
            int vram = SystemInfo.graphicsMemorySize;

            // Based on the data (manufacturer, shader level, etc..) (see SystemInfo)

            int cpucount = SystemInfo.processorCount;

            ValbezoDebug.Log("[QualityConfig] shaderLevel=" + shaderLevel + ", fillrate=" + fillrate + ", vram=" + vram + ", cpus=" + cpucount);

            // A negative reported fillrate is replaced by an estimate: a base from the shader
            // level, doubled or tripled by processor count, then doubled or halved by video
            // memory. Example: shader level 25 gives 2000, 4 processors make it 4000, and 1024 MB
            // of video memory makes it 8000.
            if (fillrate < 0)
            {
                if (shaderLevel < 10)
                {
                    fillrate = 1000;
                } 
                else if (shaderLevel < 20)
                {
                    fillrate = 1300;
                }
                else if (shaderLevel < 30)
                {
                    fillrate = 2000;
                }
                else
                {
                    fillrate = 3000;
                }
                if (cpucount >= 6)
                {
                    fillrate *= 3;
                }
                else if (cpucount >= 3)
                {
                    fillrate *= 2;
                }
                if (vram >= 512)
                {
                    fillrate *= 2;
                }
                else if (vram <= 128)
                {
                    fillrate /= 2;
                }
            }

            // Screen size is capped at 1280 by 720, so larger screens score the same as that size.
            int width = System.Math.Min(Screen.width, 1280);
            int height = System.Math.Min(Screen.height,720);

            // For a capped 1280x720 screen, a = (921600 + 120000) * 30 / 1000000 = 31.248, so the
            // thresholds are about 156, 937, 2500, 4062, 6250 and 9999. A fillrate of 8000 first
            // fits under 9999 at level 4 and returns 5; a fillrate of 2000 fits under 2500 at
            // level 1 and returns 2.
            double a = (width * height + 0.12 * 1000000) * 30 / 1000000.0;
            float[] targetFillrates = new float[] {5.0f, 30.0f, 80.0f, 130.0f, 200.0f, 320.0f};
            int selectedQualityLevel = 0;
            for (; selectedQualityLevel < targetFillrates.Length - 1; selectedQualityLevel++ )
            {
                if (fillrate <= a * targetFillrates[selectedQualityLevel + 1])
                {
                    break;
                }
            }
            if (selectedQualityLevel +1 < targetFillrates.Length)
            {
                selectedQualityLevel++;
            }

            ValbezoDebug.Log ("[QualityConfig] config found automatically: " + ((QualityConfig)Enum.GetValues(typeof (QualityConfig)).GetValue (selectedQualityLevel)) + " fillrate: " + fillrate);
            
            return selectedQualityLevel;
        }

        /// <summary>
        /// Looks up the exact device model first and only then the trimmed graphics device name,
        /// both as case-sensitive dictionary keys. Returns null when neither table has an entry,
        /// which sends Initialize to the automatic level.
        /// </summary>
        private QualityConfig? GetGraphicConfig()
        {
            QualityConfig? qualityConfig = null;

            string model = SystemInfo.deviceModel;
            string process = SystemInfo.graphicsDeviceName;
            process = process.Trim();

            // config by device
            QualityConfig confConfig;
            bool valIsFind = _settingsGraphConfigByDevice.TryGetValue(model, out confConfig);
            if ( valIsFind == false)
            {
                // config by graphics card
                valIsFind = _settingsGraphConfigByGraphicProc.TryGetValue(process, out confConfig);
            }
            if (valIsFind)
            {
                qualityConfig = confConfig;
            }

            ValbezoDebug.Log("[QualityConfig] Model: " + model + ", GPU: " + process + ", Config: " + qualityConfig);

            return qualityConfig;
        }

		/// <summary>
		/// Reads each "entry" element under the given node: its key attribute names the device or
		/// processor, and its first text child holds the level name. That name gets "Config"
		/// appended and must then equal an enum name, so the text "UltraHigh" maps to
		/// UltraHighConfig. Text with no matching enum is dropped without a message.
		/// </summary>
		private void LoadEntries(XMLElement xmlEntries, Dictionary<string, QualityConfig> dict)
		{
			if(xmlEntries == null)
			{
				UnityEngine.Debug.LogError("[GraphConfig] Unable to find the \"Settings\" tag in the buildConfigSettings xml file!");
				return;
			}
			
			foreach (IXMLNode child in xmlEntries.Children) 
            {
				// The name test comes before the type test, so nodes with another name are skipped
				// silently, and only nodes named "entry" that are not elements produce a warning.
				if(!child.value.Equals("entry"))
				{
					continue;
				}
				if(child.type != XMLNodeType.Element)
				{
					UnityEngine.Debug.LogWarning("[GraphConfig] Unexpected NodeType for Entry : " + child.type);
					continue;
				}

				string name = null;
				string config = null;
				foreach(XMLAttribute attr in child.Attributes)
				{
					if(attr.name.Equals("key"))
					{
						name = attr.value;
						break;
					}
				}
				foreach(IXMLNode node in child.Children)
				{
					if(node.type == XMLNodeType.Text)
					{
						config = node.value;
						break;
					}
				}
				if(name == null)
				{
					UnityEngine.Debug.LogWarning("[GraphConfig] Unable to retrieve the name attribute of an entry.");
				}
				else if(config == null)
				{
					UnityEngine.Debug.LogWarning("[GraphConfig] Unable to retrieve the configuration for device " + name);
				}
				else if( dict.ContainsKey(name) == false )
				{
					foreach(QualityConfig q in Enum.GetValues(typeof(QualityConfig)))
					{
                        if (q.ToString().Equals(config + "Config"))
						{
							dict.Add(name, q);
							break;
						}
					}
				}
				else
				{
					// When a key repeats, the first entry's value stays in the table and later
					// entries only produce this log line.
					UnityEngine.Debug.LogWarning("[GraphConfig] There is already a settings entry with the name \"" + name + "\" and value \"" + dict[name] + "\". Replacing the value by \"" + config + "\".");
				}
			}
		}

	}
}
