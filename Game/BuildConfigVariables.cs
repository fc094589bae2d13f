using System.Linq;
using UnityEngine;
using Valbezo;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// This class will temporarilly override the variables inside the BuildConfig.config
/// (used to override the config from the menu)
/// </summary>
public class BuildConfigVariables
{
    private Dictionary<string, string> _overridedDictionnary = new Dictionary<string, string>();

    private BuildConfigVariables()
    {
    }

    private static BuildConfigVariables _instance = null;

    public static BuildConfigVariables Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BuildConfigVariables();
            }
            return _instance;
        }
    }

    public string this[string variableName]
    {
        get
        {
            return GetVariable(variableName);
        }
        set
        {
            SetOverrideVariable(variableName, value);
        }
    }

    public void SetOverrideVariable(string variableName, string variableValue)
    {
        if (_overridedDictionnary.ContainsKey(variableName))
        {
            _overridedDictionnary[variableName] = variableValue;
        }
        else
        {
            _overridedDictionnary.Add(variableName, variableValue);
        }
    }

    public string GetVariable(string variableName)
    {
        if (_overridedDictionnary.ContainsKey(variableName))
        {
            return _overridedDictionnary[variableName];
        }
        return PlatformBridge.Instance.GetBuildConfigVariable(variableName);
    }

    /// <summary>
    /// Return true if the build config or the variable override dictionnary constains the variable.
    /// </summary>
    /// <param name="variableName"></param>
    /// <returns></returns>
    public bool ContainsVariable(string variableName)
    {
        if (_overridedDictionnary.ContainsKey(variableName))
        {
            return true;
        }
        return PlatformBridge.Instance.ContainsBuildConfigVariable(variableName);
    }

    /// <summary>
    /// Return iDefault if the variable doesn't exists inside the build config and logs a warning.
    /// </summary>
    public int GetVariableAsInteger(string sVariableName, int iDefault)
    {
        string result = GetVariable(sVariableName);
        int value;
        if (!int.TryParse(result, out value))
        {
            ValbezoDebug.LogWarning("Could not find build config variable: " + sVariableName + ". Defaulting to " + iDefault);
            value = iDefault;
        }

        return value;
    }

    /// <summary>
    /// Return fDefault if the variable doesn't exists inside the build config and logs a warning.
    /// </summary>
    public float GetVariableAsFloat(string sVariableName, float fDefault)
    {
        string result = GetVariable(sVariableName);
        float value;
        if (!float.TryParse(result, NumberStyles.Any,
                NumberFormatInfo.InvariantInfo, out value))
        {
            ValbezoDebug.LogWarning("Could not find build config variable: " + sVariableName + ". Defaulting to " + fDefault);
            value = fDefault;
        }

        return value;
    }
    
    /// <summary>
    /// Returns true if the value of the named variable is "true"
    /// </summary>
    /// <param name="sVariableName"></param>
    public bool GetVariableAsBool(string sVariableName)
    {
        string value = GetVariable(sVariableName);

        return value == "true";
    }
}
