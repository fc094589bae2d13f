/*
 * Starts the Amazon GameCircle client once for the whole game. Initialize asks the client for
 * leaderboards and achievements, and for Whispersync when the build config enables it; every
 * caller's callback is answered when the client reports: Success once the service is ready,
 * ErrorNotConnected when it is not (the player is not signed in). IsInitialized is true only
 * after the service has reported ready, and a later call is then answered at once.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class GameCircleSingleton
	{
		private static GameCircleSingleton _instance = null;

		private bool _isInitialized = false;
		private bool _isInitializing = false;
		private List<Action<EUserGameCenterResult>> _waitingCallbacks = new List<Action<EUserGameCenterResult>>();

		public static GameCircleSingleton Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameCircleSingleton();
				}
				return _instance;
			}
		}

		private GameCircleSingleton()
		{
		}

		public bool IsInitialized
		{
			get { return _isInitialized; }
		}

		public void Initialize(Action<EUserGameCenterResult> completionCallback)
		{
			if (_isInitialized)
			{
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.Success);
				}
				return;
			}

			if (completionCallback != null)
			{
				_waitingCallbacks.Add(completionCallback);
			}

			// One request to the client at a time; the callbacks given meanwhile wait for its answer.
			if (_isInitializing)
			{
				return;
			}
			_isInitializing = true;

			AGSClient.ServiceReadyEvent += OnServiceReady;
			AGSClient.ServiceNotReadyEvent += OnServiceNotReady;

			bool bUsesWhispersync = PlatformBridge.Instance.GetBuildConfigVariable("valbezo.gamecircle.whispersync.enable") == "true";
			ValbezoDebug.Log("[GameCircle] Initializing the GameCircle client.");
			AGSClient.Init(true, true, bUsesWhispersync);
		}

		private void OnServiceReady()
		{
			ValbezoDebug.Log("[GameCircle] Service ready.");
			_isInitialized = true;
			Answer(EUserGameCenterResult.Success);
		}

		private void OnServiceNotReady(string error)
		{
			ValbezoDebug.LogWarning("[GameCircle] Service not ready: " + error);
			Answer(EUserGameCenterResult.ErrorNotConnected);
		}

		private void Answer(EUserGameCenterResult result)
		{
			AGSClient.ServiceReadyEvent -= OnServiceReady;
			AGSClient.ServiceNotReadyEvent -= OnServiceNotReady;
			_isInitializing = false;

			List<Action<EUserGameCenterResult>> callbacks = _waitingCallbacks;
			_waitingCallbacks = new List<Action<EUserGameCenterResult>>();
			foreach (Action<EUserGameCenterResult> callback in callbacks)
			{
				callback(result);
			}
		}
	}
}
