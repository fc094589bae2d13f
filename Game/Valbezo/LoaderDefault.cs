/*
 * Builds an asset bundle URL from a configured base URL, falling back to a local project folder
 * when running in the editor.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class LoaderDefault : ILoaderDriver
	{
		#region Members
		private WWW                                      _download        = null;	                              // The download Object
		#endregion
		
		#region Public Members
		public LoaderDefault ()
		{
		}
		
		public AssetBundleInfo GetAssetBundleInfo( string sAssetBundleName, int iAssetBundleVersion )
		{
			// Init struct
			AssetBundleInfo abi = new AssetBundleInfo();
			string sSimpleBaseUrl = BuildConfigVariables.Instance.GetVariable("valbezo.downloader.simple.base.url");
			// With no base URL configured, only the editor gets a local path and isDistant false;
			// on a device the base stays empty, giving a URL like "/name" marked distant.
			if( string.IsNullOrEmpty(sSimpleBaseUrl) )
			{
				// Use local depending on platform
				if( Application.platform == RuntimePlatform.OSXEditor
				   ||
				    Application.platform == RuntimePlatform.WindowsEditor )
				{
					abi.isDistant = false;
					sSimpleBaseUrl = "file://"  + Application.dataPath + "/../../Make/Android/Project/Authoring/DownloadableAssets/";
				}
				else
				{
					abi.isDistant = true;
				}
			}		
			else
			{
				abi.isDistant = true;
			}
			abi.sUrl = sSimpleBaseUrl + "/" + sAssetBundleName;
			return abi;
		}
		
		/// <summary>
		/// Resumes synchronously and always reports success.
		/// </summary>
		public bool Retry( Action completionCallback )
		{
			// Resume process
			completionCallback();
			
			// Everything should be driver managed, nothing to do here
			return true;
		}
		#endregion
	}
}
