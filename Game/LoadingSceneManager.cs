using UnityEngine;

/// <summary>
/// Loads the game's scenes: StartLoadingLevel starts loading a scene in the background
/// (Application.LoadLevelAsync), shows the loading screen (LoadingScreenController) with the
/// progress of the load and hides it once the scene is loaded. CurrentLevelName names the scene
/// being played (the one last asked for, else the one the game started in).
/// </summary>
public class LoadingSceneManager : MonoBehaviour
{
    private static LoadingSceneManager _instance = null;
    private static string _currentLevelName = null;

    private AsyncOperation _loading = null;
    private LoadingScreenController _loadingScreen = null;

    public static string CurrentLevelName
    {
        get
        {
            if (_currentLevelName == null)
            {
                _currentLevelName = Application.loadedLevelName;
            }
            return _currentLevelName;
        }
    }

    public static void StartLoadingLevel(string levelName)
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("LoadingSceneManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<LoadingSceneManager>();
        }
        _instance.LoadLevel(levelName);
    }

    private void LoadLevel(string levelName)
    {
        ValbezoDebug.Log("[LoadingSceneManager] Loading level " + levelName);
        _currentLevelName = levelName;

        _loadingScreen = (LoadingScreenController)FindObjectOfType(typeof(LoadingScreenController));
        if (_loadingScreen != null)
        {
            _loadingScreen.Progress = 0.0f;
            _loadingScreen.Enable = true;
        }

        _loading = Application.LoadLevelAsync(levelName);
    }

    private void Update()
    {
        if (_loading == null)
        {
            return;
        }

        if (_loadingScreen != null)
        {
            _loadingScreen.Progress = _loading.progress;
        }

        if (_loading.isDone)
        {
            ValbezoDebug.Log("[LoadingSceneManager] Level " + _currentLevelName + " loaded");
            _loading = null;
            if (_loadingScreen != null)
            {
                _loadingScreen.Enable = false;
            }
            _loadingScreen = null;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
