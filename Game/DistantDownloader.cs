/*
 * Starts a WWW request for a URL and calls the callback given at construction when the request
 * finishes. Coroutines need a MonoBehaviour, so the constructor creates a new GameObject with an
 * empty CoroutineDownloader to run them on.
 */
using System;
using System.Collections;
using UnityEngine;

public class DistantDownloader
{
    private GameObject _coroutineDownloaderGameObject;
    private System.Action<WWW> _callback;
    private int _pendingRequests;

    public DistantDownloader(System.Action<WWW> callback)
    {
        _callback = callback;
    }

    public void Download(string fileURL)
    {
        if (_coroutineDownloaderGameObject == null)
        {
            _coroutineDownloaderGameObject = new GameObject("DistantDownloaderCoroutine");
            _coroutineDownloaderGameObject.AddComponent<CoroutineDownloader>();
        }
        _pendingRequests++;
        WWW www = new WWW(fileURL);
        _coroutineDownloaderGameObject.GetComponent<CoroutineDownloader>().StartCoroutine(WaitForRequest(www));
    }

    private IEnumerator WaitForRequest(WWW www)
    {
        // Yielding the WWW resumes once the request ends, whether it succeeded or failed. The
        // callback gets the WWW and must check its outcome.
        yield return www;
        try
        {
            _callback(www);
        }
        finally
        {
            _pendingRequests--;
            if (_pendingRequests == 0)
            {
                GameObject.Destroy(_coroutineDownloaderGameObject);
                _coroutineDownloaderGameObject = null;
            }
        }
    }
}
public class CoroutineDownloader : MonoBehaviour { }
