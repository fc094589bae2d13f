/*
 * Android platform queries. The build config is the Resources text asset "buildConfigSettings"
 * (<Settings><Entry name=".." value=".."/>...</Settings>), read once, on the first query, with
 * SimpleBuildConfigXmlParser. A plugin is enabled when the build config holds an entry named by the
 * plugin (e.g. "com.valbezo.chartboost") whose value is "true". The country is the device's locale
 * in the "language_COUNTRY" form (e.g. "en_US"). The graphic config path points at a
 * graphic_config_properties.xml file left in the application's data folder, if there is one.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Valbezo.Utils;

namespace Valbezo
{
	public class PlatformBridgeAndroid : IPlatformBridge
	{
		private const string BuildConfigResourceName = "buildConfigSettings";
		private const string GraphicConfigFileName = "graphic_config_properties.xml";

		private SimpleBuildConfigXmlParser _buildConfig = null;

		public PlatformBridgeAndroid()
		{
		}

		/// <summary>
		/// Parsed on first use, not in the constructor: parsing logs through ValbezoDebug, which
		/// reads the build config through PlatformBridge.Instance. The parser is kept before it is
		/// filled, so such a nested read gets the entries already read instead of a second parse.
		/// </summary>
		private SimpleBuildConfigXmlParser BuildConfig
		{
			get
			{
				if (_buildConfig == null)
				{
					_buildConfig = new SimpleBuildConfigXmlParser();
					_buildConfig.Parse(BuildConfigResourceName);
				}
				return _buildConfig;
			}
		}

		#region IPlatformBridge methods
		public bool IsPluginEnabled(string sPluginName)
		{
			return BuildConfig.GetBuildConfigVariable(sPluginName) == "true";
		}

		public string GetBuildConfigVariable(string sVariableName)
		{
			return BuildConfig.GetBuildConfigVariable(sVariableName);
		}

		public bool ContainsBuildConfigVariable(string sVariableName)
		{
			return BuildConfig.ContainsBuildConfigVariable(sVariableName);
		}

		/// <summary>
		/// A URL for WWW, or null when no such file is there (the bundled resource is then used).
		/// </summary>
		public string GetGraphicConfigPath()
		{
			string sPath = Path.Combine(Application.persistentDataPath, GraphicConfigFileName);
			if (File.Exists(sPath))
			{
				return "file://" + sPath;
			}
			return null;
		}

		/// <summary>
		/// Empty when the device has no locale set, the language alone when the locale names no
		/// country.
		/// </summary>
		public string GetLocalCountry()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (string.IsNullOrEmpty(culture.Name))
			{
				return string.Empty;
			}

			string sLanguage = culture.TwoLetterISOLanguageName;
			if (culture.IsNeutralCulture)
			{
				return sLanguage;
			}

			try
			{
				return sLanguage + "_" + new RegionInfo(culture.Name).TwoLetterISORegionName;
			}
			catch (System.ArgumentException)
			{
				return sLanguage;
			}
		}
		#endregion
	}
}
