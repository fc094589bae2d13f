/*
 * Lazy singleton around GameCircleSingleton that starts its initialization on the first Load or
 * Save. Load only triggers initialization and always reports UnknowError. Save reports NoError
 * only when initialization has already completed, and UnknowError otherwise.
 */
using Valbezo;
using UnityEngine;

namespace Valbezo.Game
{
	/// <summary>
	/// UserSettingsSerialization utility class acts interface.
	/// Use Load to get the UserSettings
	/// Use Save after having change it
	/// Attempts to support multiple os.
	/// </summary>
	public class UserSettingsSerializationOnGameCircle
	{
		private UserSettingsSerializationOnGameCircle() //private constructor
		{
		}
		
		private static UserSettingsSerializationOnGameCircle _instance = null;

		private bool _isGameCircleCorrectlyInitialized ;

		/// <summary>
		/// The log runs before the flag is refreshed, so it shows the previous value. The
		/// Initialize callback is empty, so the flag becomes true only when a later Init call finds
		/// the singleton initialized.
		/// </summary>
		private void Init()
		{
			ValbezoDebug.Log("[UserSettingsSerializationOnGameCircle] Entering constructor.. is gameCircle initialized=" + _isGameCircleCorrectlyInitialized.ToString());
			_isGameCircleCorrectlyInitialized = GameCircleSingleton.Instance.IsInitialized;
			if(!_isGameCircleCorrectlyInitialized)
			{
				GameCircleSingleton.Instance.Initialize( (EUserGameCenterResult result) =>
               {
				} );
			}
		}

		public static UserSettingsSerializationOnGameCircle Instance
		{
			get
			{
				if( _instance == null)
				{
					_instance = new UserSettingsSerializationOnGameCircle();
				}

				return _instance;
			}
		}

		public ESaveValbezoError Load()
		{
			if(!_isGameCircleCorrectlyInitialized)
			{
				Init();
			}

			return ESaveValbezoError.UnknowError;
		}

		public ESaveValbezoError Save()
		{
			if(!_isGameCircleCorrectlyInitialized)
			{
				Init();
			}
			
			if(_isGameCircleCorrectlyInitialized)
			{				
				int indexPlayerLevel;
				UserSettings.Instance.GetStoredValue(EEnvDict.Player, "playerLevelIndex", out indexPlayerLevel);
				
				return ESaveValbezoError.NoError;
			}
			ValbezoDebug.LogError("[WhisperRestoreProgress] Not initialized properly");
			return ESaveValbezoError.UnknowError;
		}
	}
}
