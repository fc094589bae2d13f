using System;
using UnityEngine;

namespace Valbezo
{
	public class LoaderApkReader : ILoaderDriver
	{
		#region Members
		private WWW                                      _download        = null;	                              // The download Object
		#endregion
		
		#region Public Members
		public LoaderApkReader ()
		{
		}
		
		public AssetBundleInfo GetAssetBundleInfo( string sAssetBundleName, int iAssetBundleVersion )
		{
			// Init struct
			AssetBundleInfo abi = new AssetBundleInfo();
			abi.sUrl = "jar:file://" + Application.dataPath + "!/assets/" +sAssetBundleName;
			abi.isDistant = false;
			return abi;
		}
		
		public bool Retry( Action completionCallback )
		{
			// Apk reader cannot retry as he has no download callbacks
			return false;
		}
		#endregion
	}
}
