/*
 * Builds the remote download address of a versioned asset bundle from build config variables, and
 * retries by clearing Unity's cache and resuming at once.
 */
using System;
using UnityEngine;

namespace Valbezo
{
    public class LoaderAma : ILoaderDriver
    {    
        #region Members
        private WWW       _download       = null;
        #endregion

        #region Public Members
        public LoaderAma()
        {
        }

        public AssetBundleInfo GetAssetBundleInfo( string sAssetBundleName, int iAssetBundleVersion )
        {
            // Init struct
            AssetBundleInfo abi = new AssetBundleInfo();

            // AMA variables
            string sAMAKeyVar;
            // The enabled flag only chooses which config key supplies the base URL; the rest of
            // the address is built the same way either way.
            if( ! BuildConfigVariables.Instance.GetVariableAsBool("valbezo.downloader.ama.dorlato.enabled") )
            {
                sAMAKeyVar = "valbezo.downloader.ama.base.url";
            }
            else
            {
                // DORLATO Specific
                sAMAKeyVar = "valbezo.downloader.ama.dorlato.base.url";
            }                        
            string sAMAUrl = BuildConfigVariables.Instance.GetVariable(sAMAKeyVar);
            
            // A missing base URL or app key is logged and replaced by a placeholder string, so the
            // method still returns a URL instead of failing.
            if( string.IsNullOrEmpty(sAMAUrl) )
            {
                ValbezoDebug.LogError( "[Downloader] Could not use AMA downloader because '"+sAMAKeyVar+"' is not defined!" );
                sAMAUrl = "INVALID_BASE_URL";
            }
            string sAMAAppKey = BuildConfigVariables.Instance.GetVariable("valbezo.downloader.ama.appkey");
            if( string.IsNullOrEmpty(sAMAAppKey) )
            {
                ValbezoDebug.LogError( "[Downloader] Could not use AMA downloader because 'valbezo.downloader.ama.appkey' is not defined!" );
                sAMAAppKey = "INVALID_KEY";
            }
            
            // For version 3 and bundle name "levels" the file parameter is "v3levels".
            string sAmaFile = "v" + iAssetBundleVersion + sAssetBundleName;
            abi.sUrl = sAMAUrl + "/index.php?key=" + sAMAAppKey + "&file=" + sAmaFile;
            abi.isDistant = true;
            
            return abi;
        }

        /// <summary>
        /// Calls the callback synchronously before returning, so the caller resumes within this
        /// call; always returns true.
        /// </summary>
        public bool Retry( Action completionCallback )
        {
            // Clean Unity's cache
            Caching.CleanCache();

            // Resume process
            completionCallback();

            // Everything is driver managed, nothing to do here
            return true;
        }
        #endregion
    }
}
