/*
 * Plays music on this object's AudioSource plus random ambiance sounds, and registers itself as
 * CavemenSingleton.MusicManagerInstance. Menu state changes from CavemenMenuFlow pick menu music,
 * in-game music or silence through ChangeMusic. The in-game track does not loop: when it ends,
 * Update stops everything. While in game or tutorial, the next frame restarts the track,
 * alternating between a version with ambiance, a lowered target volume and bee and dino timers,
 * and a plain version. FadeIn and FadeOut move the volume toward that target each frame.
 */
using UnityEngine;
using System;
using Valbezo.Game;
using Valbezo;

public class MusicManager : MonoBehaviour 
{
	public AudioClip menuMusic;
	public AudioClip inGameMusic;

	public SimpleFx _ambiance = null;
	public SimpleFx _ambBees = null;
	public SimpleFx _ambDino = null;


	// Random sound timers
	private GameplayTimer _timerBees,_timerDino;
	/// <summary>
	/// Bounds for the random timer durations; Random.Next treats the max as exclusive and throws
	/// when min exceeds max.
	/// </summary>
	[SerializeField] private int _minTimerBees,_maxTimerBees,_minTimerDino,_maxTimerDino;

	private enum MusicPlaying
	{
		NonePlaying,
		MenuPlaying,
		InGamePlaying
	}

	/// <summary>
	/// Keeps the Play methods from restarting a track already on; NonePlaying is what Update waits
	/// for before starting the next in-game track.
	/// </summary>
	private MusicPlaying _currentMusicPlaying = MusicPlaying.MenuPlaying;

	/// <summary>
	/// Percentage of the stored music volume kept as the target while ambiance plays.
	/// </summary>
	[SerializeField] private int _percentageVolumeWithAmb;
	/// <summary>
	/// Which in-game variant Update started last; Update flips it on each start, and the fades read
	/// it.
	/// </summary>
	private bool _ambIsPlaying;
	/// <summary>
	/// Target volume for the fades, reloaded from settings by each Play method.
	/// </summary>
	private float _volume;

	private int songPlaying;

	private void OnDestroy()
	{
		CavemenSingleton.MusicManagerInstance = null;
	}

	private void Awake ()
	{
		CavemenSingleton.MusicManagerInstance = this;

		System.Random rand = new System.Random ();

		// Set random timer for Bees Sounds 
		_timerBees = new GameplayTimer ();
		// Timers get a first duration and their callbacks here but stay stopped until
		// PlayMusicWithAmb starts them.
		_timerBees.TimerDuration = rand.Next(_minTimerBees,_maxTimerBees);
		_timerBees.timerEndedEvent += PlayAmbBees;
		_timerBees.Stop();
		
		// Set random timer for Dino Sounds
		_timerDino = new GameplayTimer ();
		_timerDino.TimerDuration = rand.Next(_minTimerDino,_maxTimerDino);
		_timerDino.timerEndedEvent += PlayAmbDino;
		_timerDino.Stop();

	}

	public static MusicManager Instance
	{
		get { return CavemenSingleton.MusicManagerInstance; }
	}

	private void Start ()
	{
		bool volume = UserSettings.Instance.GetStoredValue (EEnvDict.Options, "MusicVolume", out _volume);

		if (!volume) _volume = 1.0f;
		
		// A missing stored volume means full volume here.
		audio.volume = _volume;
		audio.clip = menuMusic;
		audio.Play ();

		_currentMusicPlaying = MusicPlaying.MenuPlaying;

		CavemenSingleton.MenuFlow.switchingStateEvent += ChangeMusic;
	}

	private void Update()
	{
		// Update random sound timers while they are running
		if (_timerBees.inTimer)
		{
			_timerBees.Update ();
		}
		if (_timerDino.inTimer)
		{
			_timerDino.Update ();
		}

		// Stop music if no music playing (InGame)
		if (_currentMusicPlaying == MusicPlaying.InGamePlaying && audio.isPlaying == false)
		{
			// A finished non-looping in-game track resets the state to NonePlaying.
			StopMusic();
		}

		// Ambiance Playing
		if (CavemenSingleton.InGameFlow.InGame || CavemenSingleton.InGameFlow.InTuto)
		{
			// With _ambIsPlaying false, the ambiance variant starts and sets it true; with it
			// true, the plain track starts and clears it.
			if (_currentMusicPlaying == MusicPlaying.NonePlaying)
			{
				if (_ambIsPlaying == false)
				{
					PlayMusicWithAmb ();
					_ambIsPlaying = true;
				}
				else
				{
					PlayMusicInGame ();
					_ambIsPlaying = false;
				}
			}
		}
	

		// Volume Fade
		FadeIn ();
		FadeOut ();
	}

	// Function for PlayMusicMenu
	public void PlayMusicMenu()
	{
		// Returns early when menu music is already on, so repeated IN_MENU states don't restart
		// it.
		if (_currentMusicPlaying == MusicPlaying.MenuPlaying)
			return;

		bool volume = UserSettings.Instance.GetStoredValue (EEnvDict.Options, "MusicVolume", out _volume);
		if(!volume)_volume = 1.0f;

		audio.volume = _volume;
		audio.loop = true;
		audio.clip = menuMusic;
		audio.Play();

		_currentMusicPlaying = MusicPlaying.MenuPlaying;
	}

	// Function for PlayMusicInGame
	public void PlayMusicInGame()
	{
		if (_currentMusicPlaying == MusicPlaying.InGamePlaying)
			return;

		bool volume = UserSettings.Instance.GetStoredValue (EEnvDict.Options, "MusicVolume", out _volume);
		if(!volume)_volume = 1.0f;

		// audio.volume is left as it was; FadeIn raises it toward _volume at 0.1 per second when
		// it is lower.
		audio.loop = false;
		audio.clip = inGameMusic;
		audio.Play();

		_currentMusicPlaying = MusicPlaying.InGamePlaying;
	}

	// Function to PlayMusicInGame with Ambiance
	public void PlayMusicWithAmb()
	{
		if (_currentMusicPlaying == MusicPlaying.InGamePlaying)
			return;
		
		bool volume = UserSettings.Instance.GetStoredValue (EEnvDict.Options, "MusicVolume", out _volume);
		if(!volume) _volume = 1.0f;

		// For example, a stored volume of 0.8 at 50 percent gives a target of 0.4, which FadeOut
		// reaches from 0.8 in about four seconds.
		_volume = _volume * _percentageVolumeWithAmb / 100;

		audio.loop = false;
		audio.clip = inGameMusic;
		audio.Play();

		// Start Ambience
		if (_ambiance != null)
		{
			_ambiance.StartFx ();
		}

		_currentMusicPlaying = MusicPlaying.InGamePlaying;

		// Set Timer Bees and Dino
		System.Random rand = new System.Random ();

		_timerBees.Stop();
		_timerBees.TimerDuration = rand.Next(_minTimerBees,_maxTimerBees);
		_timerBees.StartTimer();

		_timerDino.Stop();
		_timerDino.TimerDuration = rand.Next(_minTimerDino,_maxTimerDino);
		_timerDino.StartTimer();
	}

	public void StopMusic()
	{
		audio.Stop();
		if (_ambiance != null)
		{
			if (_ambiance.Playing)
			{
				_ambiance.StopFx();
			}
		}
		_currentMusicPlaying = MusicPlaying.NonePlaying;

		_timerBees.Stop();
		_timerDino.Stop();
	}

	/// <summary>
	/// Persists and applies the volume at once but leaves _volume unchanged, so fades keep their
	/// target until the next Play call reloads it.
	/// </summary>
	public void SetVolume(float newVolume)
	{
		UserSettings.Instance.SetStoredValue (EEnvDict.Options, "MusicVolume", newVolume);
		audio.volume = newVolume;
	}
	
	private void ChangeMusic(CavemenMenuFlow.EMenuState prevState, CavemenMenuFlow.EMenuState newState)
    {
        // Loading and waiting states silence the music; IN_MENU and IN_GAME start their tracks;
        // other states leave playback alone.
        switch (newState)
        {
		 
		 case CavemenMenuFlow.EMenuState.LOADING_IN_GAME :
				StopMusic ();
				break;
		case CavemenMenuFlow.EMenuState.WAITING_LOADING:
				StopMusic ();
                break;
        
        case CavemenMenuFlow.EMenuState.WAITING_UNLOADING:
                StopMusic ();
                break;

		case CavemenMenuFlow.EMenuState.IN_MENU :
				PlayMusicMenu();
				break;

		case CavemenMenuFlow.EMenuState.IN_GAME :
				PlayMusicInGame();
				break;

        }
    }

	/// <summary>
	/// Timer callback: plays the bee sound and rearms the timer with a new random duration, so the
	/// sound repeats until StopMusic stops the timer; PlayAmbDino does the same for dinos.
	/// </summary>
	private void PlayAmbBees()
	{
		if (_ambBees != null) 
		{
			_ambBees.StartFx (); // StartFx
		}

		// Set Timer Sound
		_timerBees.Stop();

		System.Random rand = new System.Random ();
		_timerBees.TimerDuration = rand.Next(_minTimerBees,_maxTimerBees);

		// Start
		_timerBees.StartTimer();

	}

	private void PlayAmbDino()
	{
		if (_ambDino != null)
		{
			_ambDino.StartFx (); // StartFx
		}
		
		// Set Timer Sound
		_timerDino.Stop();
		
		System.Random rand = new System.Random ();
		_timerDino.TimerDuration = rand.Next(_minTimerDino,_maxTimerDino);

		// Start
		_timerDino.StartTimer();
	}

	// Function to fade out the Music volume down to the ambiance level
	private void FadeOut()
	{
		// Applies only in game, not in the tutorial; lowers the volume by 0.1 per second toward
		// the target and can step slightly below it on the last frame.
		if (CavemenSingleton.InGameFlow.InGame)
		{
			if (_ambIsPlaying)
			{
				if (audio.volume > _volume)
				{
					audio.volume -= 0.1f * Time.deltaTime;
				}
			}
		}
	}

	// Function to fade in the Music volume
	private void FadeIn()
	{
		if (CavemenSingleton.InGameFlow.InGame)
		{
			if (_ambIsPlaying == false)
			{
				if (audio.volume < _volume)
				{
					audio.volume += 0.1f * Time.deltaTime;
				}
			}
		}
	}

}
