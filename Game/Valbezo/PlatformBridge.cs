using UnityEngine;

namespace Valbezo
{
	public class PlatformBridge
	{
		
		#region Singleton
		private static PlatformBridge _instance = null;
		public static PlatformBridge Instance
		{
			get
			{
				return _instance == null ? _instance = new PlatformBridge() : _instance;
			}
		}
		#endregion
		
		#region Members
		// our implementation
		private IPlatformBridge _driver;
		#endregion
		
		#region Constructor
		public PlatformBridge()
		{
			_driver = new PlatformBridgeAndroid();
		}
		#endregion
		
		
		#region IPlatformBridge methods
		public bool IsPluginEnabled(string sPluginName)
		{
			if( _driver != null )
			{
				return _driver.IsPluginEnabled(sPluginName);
			}
			
			return false;
		}
		
		/// <summary>
		/// Gets the build config variable.
		/// </summary>
		/// <returns>The build config variable.</returns>
		/// <param name="variableName">Variable name.</param>
		public string GetBuildConfigVariable(string variableName)
		{
			if( _driver != null )
			{
				return _driver.GetBuildConfigVariable(variableName);
			}
			
			return null;
		}
		
		/// <summary>
		/// Whether the key is present
		/// </summary>
		/// <param name="variableName">Variable name.</param>
		public bool ContainsBuildConfigVariable(string variableName)
		{
			if( _driver != null )
			{
				return _driver.ContainsBuildConfigVariable(variableName);
			}			
			return false;
		}
		
		/// <summary>
		/// Gets the local country.
		/// </summary>
		/// <returns>The local country.</returns>
		public string GetLocalCountry()
		{
			if( _driver != null )
			{
				string sCountry = _driver.GetLocalCountry();
				Debug.Log( "(Config] _driver.GetLocalCountry() "+sCountry );
				return sCountry;
			}
		   return string.Empty;
		}

		public string QualityConfigPath 
		{
			get
			{
				if( _driver != null )
				{
					return _driver.GetGraphicConfigPath();
				}
				return null;
			}
		}
		#endregion
	}
}
