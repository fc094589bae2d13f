using System;
using UnityEngine;

namespace Valbezo
{
    public class LoaderGooglePlay : ILoaderDriver
    {    
        #region Members
        private WWW       _download       = null;
        private Action    _resumeCallback = null;
        #endregion

        #region Public Members
        public LoaderGooglePlay()
        {
        }

        public AssetBundleInfo GetAssetBundleInfo( string sAssetBundleName, int iAssetBundleVersion )
        {
            // Init struct
            AssetBundleInfo abi = new AssetBundleInfo();

            AndroidJavaObject jniDLPluginFacade;
            using( 			AndroidJavaClass jniBehaviour = new AndroidJavaClass("com.valbezo.google.downloader.GoogleDownloaderPlugin") )
            {
                jniDLPluginFacade = jniBehaviour.CallStatic<AndroidJavaObject>("instance");
            }
            ValbezoDebug.Log( "[LoaderGooglePlay] JNI call getLocalPathToExpansionFile" );
            using( jniDLPluginFacade )
            // get the path
            abi.sUrl   		= jniDLPluginFacade.Call<string>("getLocalPathToExpansionFile", sAssetBundleName);
            abi.isDistant 	= true;
            
            return abi;
        }

        public bool Retry( Action completionCallback )
        {
            // Keep a reference on the completion
            _resumeCallback = completionCallback;

            // Clean Unity's cache
            Caching.CleanCache();

            AndroidJavaObject jniDLPluginFacade;
            using( AndroidJavaClass jniBehaviour = new AndroidJavaClass("com.valbezo.google.downloader.GoogleDownloaderPlugin") )
            {
                jniDLPluginFacade = jniBehaviour.CallStatic<AndroidJavaObject>("instance");
            }
            ValbezoDebug.Log( "[LoaderGooglePlay] JNI call retryDownload" );
            using( jniDLPluginFacade )
            jniDLPluginFacade.Call( "retryDownload" ); 

            // Every thing is driver managed, nothing to do here
            return true;
        }
        #endregion

        #region private Members

        // Application pause/resume hook (a plain class gets no engine callback: the Loader hands it on)
        internal void OnApplicationPause(bool bPause)
        {
            if( !bPause && _resumeCallback != null )
            {
                _resumeCallback();
                // Avoid multiple calls due to the complex life cycle of Android applications
                _resumeCallback = null;
            }
        }
        #endregion
    }
}
