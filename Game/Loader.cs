using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valbezo;

/// <summary>
/// The "Loader" scene's boot object (COPPAManager goes to that scene when the game uses asset
/// bundles). It fetches the asset bundles listed in the inspector where its loader driver finds
/// them, and once they are there and ValbezoGame tells it that the game's start is done
/// (ValbezoGameInitIsDone), it loads the game's first scene (build variable
/// "valbezo.game.firstScene").
/// The driver follows the build config: the Google Play expansion-file plugin when it is enabled,
/// else the AMA server when its key is set, else the plain server when its base URL is set (or in
/// the editor), else the bundles packed in the APK.
/// </summary>
public class Loader : MonoBehaviour
{
    [SerializeField]
    private string[] _assetBundleNames = new string[0];
    [SerializeField]
    private int _assetBundleVersion = 1;
    [SerializeField]
    private float _retryDelay = 5.0f;

    private ILoaderDriver _driver = null;
    private List<WWW> _downloads = new List<WWW>();
    private bool _assetBundlesAreReady = false;
    private bool _gameInitIsDone = false;
    private bool _nextLevelLaunched = false;

    private void Awake()
    {
        _driver = CreateDriver();
    }

    private void Start()
    {
        StartDownloads();
    }

    /// <summary>
    /// Called by ValbezoGame once its initialisation is over.
    /// </summary>
    public void ValbezoGameInitIsDone()
    {
        ValbezoDebug.Log("[Loader] ValbezoGame init is done");
        _gameInitIsDone = true;
        LaunchNextLevelIfReady();
    }

    // The Google Play driver's retry goes on when the app comes back from the plugin's download.
    private void OnApplicationPause(bool pause)
    {
        LoaderGooglePlay googlePlayDriver = _driver as LoaderGooglePlay;
        if (googlePlayDriver != null)
        {
            googlePlayDriver.OnApplicationPause(pause);
        }
    }

    private static ILoaderDriver CreateDriver()
    {
        if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.google.downloader"))
        {
            ValbezoDebug.Log("[Loader] Using LoaderGooglePlay");
            return new LoaderGooglePlay();
        }
        if (BuildConfigVariables.Instance.ContainsVariable("valbezo.downloader.ama.appkey"))
        {
            ValbezoDebug.Log("[Loader] Using LoaderAma");
            return new LoaderAma();
        }
        if (!string.IsNullOrEmpty(BuildConfigVariables.Instance.GetVariable("valbezo.downloader.simple.base.url")) || Application.isEditor)
        {
            ValbezoDebug.Log("[Loader] Using LoaderDefault");
            return new LoaderDefault();
        }
        ValbezoDebug.Log("[Loader] Using LoaderApkReader");
        return new LoaderApkReader();
    }

    private void StartDownloads()
    {
        StartCoroutine(DownloadAssetBundles());
    }

    private IEnumerator DownloadAssetBundles()
    {
        foreach (WWW done in _downloads)
        {
            done.Dispose();
        }
        _downloads.Clear();

        foreach (string assetBundleName in _assetBundleNames)
        {
            AssetBundleInfo info = _driver.GetAssetBundleInfo(assetBundleName, _assetBundleVersion);
            ValbezoDebug.Log("[Loader] Fetching " + assetBundleName + " from " + info.sUrl + (info.isDistant ? " (distant)" : " (local)"));

            WWW download = new WWW(info.sUrl);
            while (!download.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(download.error))
            {
                ValbezoDebug.LogError("[Loader] Could not fetch " + assetBundleName + ": " + download.error);
                download.Dispose();
                yield return new WaitForSeconds(_retryDelay);
                if (!_driver.Retry(StartDownloads))
                {
                    ValbezoDebug.LogError("[Loader] This loader cannot retry, the game cannot go on.");
                }
                yield break;
            }
            _downloads.Add(download);
        }

        _assetBundlesAreReady = true;
        LaunchNextLevelIfReady();
    }

    private void LaunchNextLevelIfReady()
    {
        if (!_assetBundlesAreReady || !_gameInitIsDone || _nextLevelLaunched)
        {
            return;
        }
        _nextLevelLaunched = true;

        string firstScene = BuildConfigVariables.Instance.GetVariable("valbezo.game.firstScene");
        if (string.IsNullOrEmpty(firstScene))
        {
            ValbezoDebug.LogError("[Loader] valbezo.game.firstScene is not registered! Will be stuck in that scene...");
            return;
        }
        LoadingSceneManager.StartLoadingLevel(firstScene);
    }
}
