/*
 * Keeps a downloaded, encrypted data file in step with a server and falls back to a bundled
 * resource. RefreshFileAndCheckForDownload fetches the remote version file at most once per
 * SAVE_DAYS. DownloadVersionCallback compares that version with the local one and either marks the
 * data as disabled by a negative version or fetches the data file. DownloadFileCallback has the
 * data file checked by the owner's callback, then writes the data before the version.
 * GetVersionedFileContent returns the downloaded copy unless a negative version or the debug build
 * variable selects the bundled one.
 */
using UnityEngine;
using System;
using Valbezo.Game;
using System.IO;

public class VersionedFileManager
{
	public VersionedFileManager(Func<string, bool> callbackIsOk, Func<bool> callbackDownloaded, string serverUrl, string fileNameIdentifier, string typeName)
	{
		_coroutineDownloaderGameObject = new GameObject("DistantDownloaderCoroutineForShop");
		_coroutineDownloaderGameObject.AddComponent<CoroutineDownloader>();
		
		_serverUrl = serverUrl;
		_fileNameIdentifier = fileNameIdentifier;
		_saveFileName = _fileNameIdentifier + typeName + "downloaded.xml";
		_versionFileName = _fileNameIdentifier + typeName +"version";
		
		// Path under a Resources folder, e.g. identifier "Shop" and type "Items" give
		// "Shop/ShopItems".
		_rootXmlResourcePath = fileNameIdentifier + "/" + fileNameIdentifier + typeName;
		_envValueName = "nextSaveTime" + _fileNameIdentifier;
		
		_callbackIsOk = callbackIsOk;
		_callbackDownloaded = callbackDownloaded;
		_localFolder = Application.persistentDataPath + "/";
		
		string envValue;
		// The next download time is stored as a FileTime string; a missing key becomes 0, the
		// earliest FileTime, so the first refresh always downloads.
		bool isKeyExisting = UserSettings.Instance.GetStoredValue(EEnvDict.Shop, _envValueName, out envValue);
		if(!isKeyExisting)
			envValue = "0";
		
		_nextDownloadDate = DateTime.FromFileTime(long.Parse(envValue));
		
		// A negative local version means the server disabled the downloaded file, so that file is
		// ignored until a positive version is saved.
		if(GetVersionFromLocalFile() < 0)
		{
			_isVersionNegative = true;
		}
	}
	
	public void RefreshFileAndCheckForDownload()
	{
		DateTime currentTime = DateTime.Now;
		if(currentTime > _nextDownloadDate)
		{
			ValbezoDebug.Log("[VersionedFileManager] Refreshing " + _fileNameIdentifier + " ! Downloading distant version : " + _versionFileName);
			// The next allowed time is saved before the download starts, so a failed download
			// still waits another SAVE_DAYS.
			UserSettings.Instance.SetStoredValue(EEnvDict.Shop, _envValueName, currentTime.AddDays(SAVE_DAYS).ToFileTime().ToString());
			_nextDownloadDate = currentTime.AddDays(SAVE_DAYS);
			
			DownloadVersion();
		}
	}
	
	/// <summary>
	/// Gets the file that we can use in the game :
	/// if the file exists (and is correct) : return it
	/// if file don't exist or is corrupted : return root file
	/// </summary>
	public string GetVersionedFileContent()
	{	
		string content = null;
		// The build variable must equal "true" exactly to force the bundled resource.
		if(BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.DeactivateDistantShop") && 
			BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateDistantShop"].Equals("true"))
		{
			content = GetRootFileContent();
		}
		else
		{
			if(!_isVersionNegative)
			{
				content = GetDownloadedFileContent();
			}
			
			if(content == null)
				content = GetRootFileContent();
		}
		return content;
	}
	
	private string GetDownloadedFileContent()
	{
		if(!File.Exists(_localFolder + _saveFileName))
		{
			return null;
		}
		
		ValbezoDebug.Log("[VersionedFileManager] GetVersionedFileContent() returned Downloaded file content : " + _localFolder + _saveFileName);
		// The stored text is kept encrypted and is decrypted on every read.
		return EncryptorDecryptor.Instance.DecryptAndBase64(File.ReadAllText(_localFolder + _saveFileName), null);
	}
	
	private string GetRootFileContent()
	{
		ValbezoDebug.Log("[VersionedFileManager] GetVersionedFileContent() returned Root file content : " + _rootXmlResourcePath);
		
		UnityEngine.Object rootObject = Resources.Load(_rootXmlResourcePath);
		return rootObject == null ? null : rootObject.ToString();
	}
	
	#region Callbacks
	private void DownloadVersionCallback(WWW downloadedVersion)
	{
		if(downloadedVersion.error == null)
		{
			if(downloadedVersion.text != null)
			{
				int localVersion = GetVersionFromLocalFile();
				
				int distantVersion = 0;
				try
				{
					// ConvertStringToInt32 already returns 0 on failure, so 0 stands for both an
					// unparsable and a zero version, and either one stops here with nothing
					// changed.
					distantVersion = ConvertStringToInt32(downloadedVersion.text);
				}
				catch (Exception e)
				{
					ValbezoDebug.LogWarning("[VersionedFileManager] Parsing Error : " + e);	
				}
				if(distantVersion != 0)
				{
					//Download new file, except if we have the same one
					if(localVersion != distantVersion)
					{
						// For a negative version, only the version file is written and the owner
						// notified, with no data download; e.g. local 3 and remote -1 writes "-1"
						// and sets the flag.
						if(distantVersion < 0)
						{
							WriteInFile(downloadedVersion.text, _localFolder + _versionFileName);
							_isVersionNegative = true;
							_callbackDownloaded();
						}
						else
						{
							// The version text is held until the data file passes the check, so a
							// rejected or failed data download leaves the old version on disk and
							// a later refresh compares again.
							_pendingVersionText = downloadedVersion.text;
							DistantDownloader distantDownloader = new DistantDownloader(DownloadFileCallback);
							distantDownloader.Download(_serverUrl + _saveFileName);
						}
					}
					else if(distantVersion < 0)//No distant version but old negative, don't try to download Save
					{
						// The remote version matches a negative local one, so the flag is raised
						// again and the owner notified without writing anything.
						_isVersionNegative = true;
						_callbackDownloaded();
					}
				}
			}
			else
			{
				ValbezoDebug.LogWarning("[VersionedFileManager] Empty Version File !");
			}
		}
		else
		{
			ValbezoDebug.LogWarning("[VersionedFileManager] Error = " + downloadedVersion.error);
		}
	}
	
	private void DownloadFileCallback(WWW downloadedFile)
	{
		if(downloadedFile.error == null)
		{
			// Only content accepted by the owner's check is saved: data file first, then the
			// pending version.
			if(downloadedFile.text != null && CheckDownloadedSave(downloadedFile.text))
			{
				ValbezoDebug.Log("[VersionedFileManager] New Downloaded File OK");
				WriteInFile(downloadedFile.text, _localFolder + _saveFileName);
				if(_pendingVersionText != null)
				{
					WriteInFile(_pendingVersionText, _localFolder + _versionFileName);
					_pendingVersionText = null;
				}
				_isVersionNegative = false;
				
				_callbackDownloaded();
			}
		}
		else
		{
			ValbezoDebug.LogWarning("[VersionedFileManager] Error = " + downloadedFile.error);
		}
	}
	#endregion
	
	/// <summary>
	/// Returns 0 when there is no version file or it cannot be parsed, so no parsing error escapes.
	/// </summary>
	private int GetVersionFromLocalFile()
	{
		string tmpVersion = null;
		if(File.Exists(_localFolder + _versionFileName))
		{
			//Retrieve local version
			tmpVersion = File.ReadAllText(_localFolder + _versionFileName);
		}
		else
		{
			//No local version yet
			return 0;
		}
		
		int localVersion = 0;
		try
		{
			localVersion = ConvertStringToInt32(tmpVersion);
		}
		catch (Exception e)
		{
			ValbezoDebug.LogWarning("[VersionedFileManager] Parsing Error : " + e);	
			return 0;
		}
		return localVersion;
	}
	
	private int ConvertStringToInt32(string intAsString)
	{
		int value;
		try
		{
			value = Convert.ToInt32(intAsString);
		}
		catch (Exception)
		{
			ValbezoDebug.LogWarning("[VersionedFileManager] Parsing Error ! Trying to parse = " + intAsString);
			return 0;
		}
		return value;
	}
	
	private void DownloadVersion()
	{
		DistantDownloader distantDownloader = new DistantDownloader(DownloadVersionCallback);
		distantDownloader.Download(_serverUrl + _versionFileName);
	}
	
	/// <summary>
	/// Replaces the whole file at filePath with the given text.
	/// </summary>
	private void WriteInFile(string dataToSave, string filePath)
	{
		//Realtime write
		StreamWriter tmpWFS = new StreamWriter(filePath);
		ValbezoDebug.Log("[VersionedFileManager] Flush ok in " + filePath);
		tmpWFS.Write(dataToSave);
		tmpWFS.Close();
	}
	
	/// <summary>
	/// Decrypts the download and leaves the accept-or-reject decision entirely to the callback
	/// given to the constructor.
	/// </summary>
	private bool CheckDownloadedSave(string downloadedSave)
	{
		string decryptedXML = null;
		
		decryptedXML = EncryptorDecryptor.Instance.DecryptAndBase64(downloadedSave, null);
		
		return _callbackIsOk(decryptedXML);
	}
	
	//////////////////////////////////////////////////////////////////////////
	
	private string _serverUrl; //Base URL of the distant files
	
	private string _saveFileName; //Name of the downloaded data file
	private string _versionFileName; //Name of the version file
	
	private string _rootXmlResourcePath; //Resource file to be loaded as is
	
	private string _fileNameIdentifier; //Identifier
	
	// TIME INTERVALS //
	private const double SAVE_DAYS = 1;
	
	// ACCESSORS //
	private Func<string, bool> _callbackIsOk = null;
	private Func<bool> _callbackDownloaded = null;
	
	// VERSIONING VARIABLES //	
	private string _envValueName; //Used to store the download timer
	private string _localFolder; //To know where to find local data
	
	private DateTime _nextDownloadDate;
	
	private GameObject _coroutineDownloaderGameObject;
	
	/// <summary>
	/// True while the current version is negative; it makes GetVersionedFileContent skip the
	/// downloaded file.
	/// </summary>
	private bool _isVersionNegative = false;
	
	/// <summary>
	/// Set only between a positive version being seen and its data file being accepted.
	/// </summary>
	private string _pendingVersionText = null; //Version text to store once its data file is saved
}
