using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System;


namespace Valbezo.Game
{
	public class UserSettingsSerialization
	{
		private const float DELAY_WARNING = 5.0f;
		private static float _lastSaveTime = -1.0f;
		private static float _lastloadTime = -1.0f;
		
		/// <summary>
		/// Should we use PlayerPref or System stream
		/// By default we always use PlayerPref with the mobile games.
		/// </summary>
		private static bool bUsePlayerPref 
		{ 
			get
			{
				// whispersync game
				if ( PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true" )
					return false;

				// debug public access to save
				if( PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.public.save") == "true" )
					return false;
						
				return true; 
			} 
		}
		
		/// <summary>
		/// If we use file, determine the path where the file is saved, regarding the fact whereas we use whispersync or not
		/// </summary>
		private static string currentFilePath 
		{ 
			get
			{	
				// whispersync game
				if ( PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true" )
					return string.Format("/data/data/{0}/SaveData.mdo", PlatformBridge.Instance.GetBuildConfigVariable("valbezo.application.bundleid") );
				
				// debug public access to save
				if( PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.public.save") == "true" )
					return "/storage/emulated/0/media/SaveData.mdo";
					
				return Application.persistentDataPath + "/SaveData.mdo"; 		
			}	
		}
        
        /// <summary>
        /// Static property to determine if the save file exists
        /// </summary>
        public static bool DoesFileExist 
		{   
			get
			{
				return File.Exists(currentFilePath); 
			}  
		}
		
		private static string GetSavePlayerPrefName(int iPlayerPrefKey )
		{
			// look for pref name index 0
			string sSavePlayerPrefName = "MainSave"; // Force immediate backward save compatibility of huge saves
			if( iPlayerPrefKey > 0 )
			{
				sSavePlayerPrefName += iPlayerPrefKey;
			}
			return sSavePlayerPrefName;
		}		

        /// <summary>
        /// Writes the serialized object to the stream
        /// </summary>
        public static void WriteObject<T>(Stream stream, T data)
        {
            BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new VersionDeserializationBinder(); 
            formatter.Serialize(stream, data);
        }
        
        /// <summary>
        /// Reads stream to the deserialize object
        /// </summary>
        public static void ReadObject<T>(ref T data, Stream stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new VersionDeserializationBinder(); 
            data = (T)formatter.Deserialize(stream);
            stream.Close();
        }
		
		/// <summary>
		/// Performs the saving
		/// </summary>
		public static ESaveValbezoError Save<T>(T data)
		{
			string path = currentFilePath;			

			// Warning after several call if there is lot of save
			if( _lastSaveTime != -1.0f )
			{
				if( Time.time - _lastSaveTime < DELAY_WARNING )
				{
					ValbezoDebug.LogWarning("[Save] Last Save occured in the last " + DELAY_WARNING + " sec");
				}
			}
			_lastSaveTime = Time.time;
			Stream stream = null;

			
			try
			{	           
				// Open a file
				if( bUsePlayerPref )
				{
					stream = new MemoryStream();
				}
				else
				{
					stream = File.Open(path, FileMode.Create);
				}

				// Serialize the object into the stream
				WriteObject<T>(stream, data);
				
				// Take into account File size limitation
				if( bUsePlayerPref )
				{
					using( BinaryReader r = new BinaryReader(stream) )
					{
						// Get stream as a huge byte array -- additional redundant copy, but quick to write
						int ARRAY_MAX_SIZE = 450;
						int cpt = 0;
						r.BaseStream.Position = 0;
						while( r.BaseStream.Position < r.BaseStream.Length )
						{
							byte[] dataArray = new byte[ARRAY_MAX_SIZE];
							dataArray = r.ReadBytes(ARRAY_MAX_SIZE);
							
							// Save the array in PlayerPrefs based on 64 data type
							string sData = System.Convert.ToBase64String(dataArray);
							PlayerPrefs.SetString( GetSavePlayerPrefName(cpt),sData);
							cpt++;
						}
						PlayerPrefs.DeleteKey( GetSavePlayerPrefName(cpt) );
					}
					
					PlayerPrefs.Save();
				}
				
				// Close the stream
				stream.Close();
			}
			catch (Exception e)
			{
                ValbezoDebug.LogError("[Save] An exception has occurred while saving data: " + e.Message);
				if( stream != null )
					stream.Close();
				return ESaveValbezoError.UnknowError;
			}
            ValbezoDebug.Log("[Save] Successfully saved data.");
			return ESaveValbezoError.NoError;
		}
		
		/// <summary>
		/// Performs the loading
		/// </summary>
		public static ESaveValbezoError Load<T>(ref T loadedData)
		{
			string path = currentFilePath;
			bool hasLoaded = true;
			
			// Warning after several call if there is lot of save
			if( _lastloadTime != -1.0f )
			{
				if( Time.time - _lastloadTime < DELAY_WARNING )
				{
					ValbezoDebug.LogWarning("[Save] Last Load occured in the last " + DELAY_WARNING + " sec");
				}
			}
			_lastloadTime = Time.time;
			Stream myFileStream = null;
			
			// Initialize return data
			T dataRetrieved = default(T);
			
			try
			{
				// Open the file
				
				if( bUsePlayerPref)
				{
					List<byte[]> dataArrayList = new List<byte[]>();
				
					// look for pref name index 0
                    int iSavePrefKey = 0;
					do
					{
                        string savePrefKey = GetSavePlayerPrefName( iSavePrefKey );
						if( PlayerPrefs.HasKey(savePrefKey) )
						{ 
                            string myData = PlayerPrefs.GetString(savePrefKey);
							byte[] myBinaryData = System.Convert.FromBase64String(myData);
                            dataArrayList.Add(myBinaryData);
                            iSavePrefKey++;
						}
						else
						{	
							// No save found
							break;
						}
					}
					while( true );
					
					// Return if lost is not found
					if( dataArrayList.Count == 0 )
					{
						return ESaveValbezoError.FileNotExist;
					}
					
					ValbezoDebug.Log("[Save] Found " + dataArrayList.Count + " save arrays");
					
					// fill the stream with the binaries
					int iTotalSize = 0;
					foreach( byte[] dataArray in dataArrayList )
					{
						iTotalSize += dataArray.Length;
					}
					ValbezoDebug.Log("[Save] Total length = " + iTotalSize);
					
					byte[] myOctet = new byte[iTotalSize];
					int iOffset = 0;
					foreach(byte[] dataArray in dataArrayList )
					{
						dataArray.CopyTo(myOctet,iOffset);
						iOffset += dataArray.Length;
					}
					ValbezoDebug.Log("[Save] Arrays concatenated");
					myFileStream = new MemoryStream(myOctet);
				}
				else
				{
					if( File.Exists(path) )
					{
						// Open the file for reading
						myFileStream = File.Open(path, FileMode.Open);
					}
					else
					{
						return ESaveValbezoError.FileNotExist;
					}
				}

				// Serialize the object from the stream
				ReadObject<T>(ref dataRetrieved, myFileStream);
			}
			catch( Exception e)
			{
                ValbezoDebug.LogError("[Save] An exception occurred while loading data: " + e.Message );
				if( myFileStream != null )
					myFileStream.Close();
				hasLoaded = false;
			}			
			
			if (hasLoaded && dataRetrieved != null)
			{
                ValbezoDebug.Log("[Save] Successfully loaded save data.");
				
				// Return data on success
				loadedData = dataRetrieved;
				return ESaveValbezoError.NoError;
			}
			else
			{
                ValbezoDebug.LogError("[Save] Could not load data." );
				return ESaveValbezoError.FileNotExist;
			}
		}
		
		/// <summary>
		/// Clean save
		/// </summary>
		public static ESaveValbezoError CleanSave()
		{
			if( ! bUsePlayerPref)
			{
				// Delete file
				File.Delete(currentFilePath);
			}
			else
			{
				// Overwrite the first save entry with an empty value
				PlayerPrefs.SetString( GetSavePlayerPrefName(0), string.Empty );
				PlayerPrefs.Save();
			}

			return ESaveValbezoError.NoError;
		}
	}
	/// <summary>
	/// Because we want to load saves made from old .Net environment, we must add this
	/// class to the Binary formatter to be able to find the assembly for the types (it
	/// will not be the correct version"
	/// </summary>
	public sealed class VersionDeserializationBinder : System.Runtime.Serialization.SerializationBinder 
	{ 
			public override Type BindToType( string assemblyName, string typeName )
			{ 
					if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) )
					{ 
							Type typeToDeserialize = null; 

							assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName; 
					 
							// The following line of code returns the type. 
							typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName, assemblyName ) ); 
							
							return typeToDeserialize; 
					} 
					 
					return null; 
			} 
	}
}
