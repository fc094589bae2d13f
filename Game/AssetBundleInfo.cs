/*
 * Pairs an asset bundle's location string with a remote flag; ILoaderDriver returns it.
 */
using UnityEngine;
using Valbezo.Game;

//Allows us to easily find our asset bundle independently of its different name depending on the available plaftorm
//It also allows us to know whether the asset bundle is local or distant and load it accordingly
public struct AssetBundleInfo
{
	public string sUrl;
	public bool	 isDistant;
}
