/*
 * Maps a bundle name and version to its AssetBundleInfo; Retry takes a callback.
 */
using System;

using UnityEngine;

public interface ILoaderDriver
{
	AssetBundleInfo GetAssetBundleInfo(string sAssetBundleName, int iAssetBundleVersion);
	bool Retry(Action completionCallback);
}
