/*
 * Queries the build and platform: enabled plugins, build config variables, graphic config path,
 * local country.
 */
using UnityEngine;

namespace Valbezo
{
	public interface IPlatformBridge
	{	
		bool IsPluginEnabled(string sPluginName);	
		string GetBuildConfigVariable(string sVariableName);
		bool ContainsBuildConfigVariable(string sVariableName);
		
		string GetGraphicConfigPath() ;
		string GetLocalCountry() ;
	}
}
