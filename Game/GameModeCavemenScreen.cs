/*
 * Runs the difficulty selection screen. When the screen becomes the middle panel, it restores the
 * last chosen mode from stored settings, highlights its button, shows its map and fills the three
 * high-score labels. When _lockLevel is set, it also locks medium and hard until they are
 * unlocked. Choosing a mode swaps the shown level ground, stores the choice and moves the camera,
 * using limits taken per mode from the four limit arrays. After the switch animation ends, Update
 * averages a few frames of FPS into MenuFlow, and OnPlay hands over to the loading panel.
 */
using UnityEngine;
using System.Linq;
using Valbezo.Game;

public class GameModeCavemenScreen : MonoBehaviour 
{
	#region MEMBERS
	[SerializeField]
	private UIPanel _mainMenu;
	[SerializeField]
	private UIPanel _loadingPanel;

	[SerializeField]
	private UIButton[] _buttons = new UIButton[3];

	[SerializeField]
	private UILabel[] _labels = new UILabel[3];

	[SerializeField]
	private UILabel[] _labelsAvailable = new UILabel[2];

	private UIButton _currentButton;
	private bool _hardAvailable = true;
	private bool _normalAvailable = true;

	private string _currentlySelected = string.Empty;

	/// <summary>
	/// Number of frames averaged for the FPS figure.
	/// </summary>
	const int _sample = 5;
	bool _shouldRecordFPS = false;
	private int _currentlySample = 0;
	private float _fps = 0;

	[SerializeField]
	private bool _lockLevel = true;

	/// <summary>
	/// Camera bounds per mode, indexed by EMode value 0 to 2, so each array needs three entries.
	/// </summary>
	[SerializeField]
	float[] leftLimit = new float[3];
	[SerializeField]
	float[] rightLimit = new float[3];
	[SerializeField]
	float[] topLimit = new float[3];
	[SerializeField]
	float[] botLimit = new float[3];
	[SerializeField]
	private SimpleFx _soundStartGame = null;

	private enum EMode
	{
		Easy = 0,
		Medium = 1,
		Hard = 2,
	}

	#endregion //MEMBERS


	#region SIGNALS
	private void onSwitchMiddle()
	{
		string mode = string.Empty;
		if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "LevelToSelect", out mode ))
		{
			// Adding string.Empty turns the enum into its name, so the stored text is compared
			// against "Easy", "Medium" or "Hard"; a stored value matching none of them selects no
			// button or map.
			if(mode == EMode.Easy + string.Empty)
			{
				InitButtons(0);
				SelectNewMap(EMode.Easy);
			}
			else if(mode == EMode.Medium + string.Empty)
			{
				InitButtons(1);
				SelectNewMap(EMode.Medium);
			}
			else if(mode == EMode.Hard + string.Empty)
			{
				InitButtons(2);
				SelectNewMap(EMode.Hard);
			}
	
		}
		else
		{
			// With nothing stored, the screen falls back to Easy.
			InitButtons(0);
			SelectNewMap(EMode.Easy);
		}

		InitScore();

		if(_lockLevel)
		{
			CheckAvailability();
		}
	}

	private void InitScore()
	{
		_labels[0].text = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_EASY).ToString() ;
		_labels[1].text = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_NORMAL).ToString() ;
		_labels[2].text = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_HARD).ToString() ;
	}

	void onSwitchFinished()
	{
		_shouldRecordFPS = true;
	}

	void Update()
	{
		if(_shouldRecordFPS)
		{
			if(_currentlySample < _sample)
			{
				// Each frame adds its instantaneous FPS; with five frames of 0.02 s the sum is
				// 250, and the next frame writes 250 / 5 = 50 and stops sampling until the next
				// switch finishes.
				_fps += 1.0f / Time.deltaTime;
				_currentlySample ++;
			}
			else
			{
				CavemenSingleton.MenuFlow.FPS = _fps / _sample;
				_fps = 0;
				_currentlySample = 0;
				_shouldRecordFPS = false;
			}
		}
	}
	#endregion

	#region INTERACTION

	#region UI_MANAGEMENT
	private void InitButtons(int curr)
	{
		for(int i = 0; i < _buttons.Length; i++)
		{
			// Exactly one button, the one at curr, shows its on background; _currentButton is kept
			// for OnSwitchMode.
			EnableSpriteButton(_buttons[i], i == curr);
		}
		
		_currentButton = _buttons[curr];
	}

	private void EnableSpriteButton(UIButton button, bool stateOn)
	{
		// Each button needs child sprites named "Background_On" and "Background", since
		// FirstOrDefault yields null otherwise and the assignment throws.
		button.GetComponentsInChildren<UISprite>().FirstOrDefault(sprite => sprite.name.Equals("Background_On")).enabled = stateOn;
		button.GetComponentsInChildren<UISprite>().FirstOrDefault(sprite => sprite.name.Equals("Background")).enabled = !stateOn;

	}

	private void CheckAvailability()
	{

		// LevelManager checks missions first, then the unlock flags are read from settings keyed
		// by the difficulty name plus "Unlock".
		CavemenSingleton.LevelManager.CheckMissionAvailability();
		UserSettings.Instance.GetStoredValue(EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_NORMAL + "Unlock", out _normalAvailable);
		UserSettings.Instance.GetStoredValue(EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_HARD + "Unlock", out _hardAvailable);


		DisplayAvailability(1, _normalAvailable);
		DisplayAvailability(2, _hardAvailable);
	}

	private void DisplayAvailability(int nb, bool available)
	{
		// Index 1 is medium and 2 is hard. The "Availibility" child shows when locked and the
		// "Score" child when unlocked, and the collider is off while locked so the button ignores
		// clicks.
		NGUITools.SetActive(_buttons[nb].transform.parent.transform.Find("Availibility").gameObject, !available);
		string text = _labelsAvailable[nb-1].text;
		int scoreMedium = CavemenSingleton.LevelManager.ScoreToUnlockMedium;
		int scoreHard = CavemenSingleton.LevelManager.ScoreToUnlockHard;

		if(nb == 1)
	    {
			// Once "@Number@" is replaced the label text no longer holds it, so later calls leave
			// the first filled-in score in place.
			text = text.Replace("@Number@", scoreMedium.ToString());
		}
		else if(nb == 2)
		{
			text = text.Replace("@Number@", scoreHard.ToString());
		}

		_labelsAvailable[nb-1].text = text;
		NGUITools.SetActive(_buttons[nb].transform.parent.transform.Find("Score").gameObject, available);
		_buttons[nb].collider.enabled = available;
	}
	
	#endregion

	#region USER_INTERACTION
	private void OnBack()
	{
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _mainMenu, ETransitionType.FromBottom);
	}

	private void OnPlay()
	{
		NavigationManager.SetActiveState(GetComponent<UIPanel>().transform, false);
		NavigationManager.SetActiveState(_loadingPanel.transform, true);
		if (_soundStartGame != null)
		{
			_soundStartGame.StartFx ();
		}
		CavemenSingleton.MenuFlow.StartSelectedLevel();

	}

	private void OnEasyMode()
	{
		SelectNewMap(EMode.Easy);
		OnSwitchMode(_buttons[0]);
	}

	private void OnHardMode()
	{
		// The map changes even when hard is locked; only the button highlight waits for the unlock
		// flag.
		SelectNewMap(EMode.Hard);
		if(_hardAvailable)
			OnSwitchMode(_buttons[2]);
	}

	private void OnNormalMode()
	{
		SelectNewMap(EMode.Medium);
		if(_normalAvailable)
		 	OnSwitchMode(_buttons[1]);
	}

	private void SelectNewMap(EMode mode)
	{
		string title = mode + string.Empty;
		// Reselecting the current mode does nothing, so the ground, camera and settings change
		// only on a real switch.
		if(_currentlySelected != title)
		{
			_currentlySelected = title;


			LevelManager.MissionData mission = CavemenSingleton.LevelManager.GetSelectedMissionData();


			// The old ground is hidden before both settings keys are rewritten, and the mission
			// data is fetched again afterwards to show the new ground.
			mission.LevelGround.SetActive(false);
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", title);
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "LevelToSelect", title);
			mission = CavemenSingleton.LevelManager.GetSelectedMissionData();
			mission.LevelGround.SetActive(true);

		
			CavemenSingleton.CameraControllerInstance.MoveBaseCameraToHut(mission.LevelGround);
			InitCameraBorder((int)mode);
		}
	}

	private void InitCameraBorder(int index)
	{
		CavemenSingleton.CameraControllerInstance.leftLimit = leftLimit[index];
		CavemenSingleton.CameraControllerInstance.rightLimit = rightLimit[index];
		CavemenSingleton.CameraControllerInstance.topLimit = topLimit[index];
		CavemenSingleton.CameraControllerInstance.botLimit = botLimit[index];
	}

	private void OnSwitchMode(UIButton button)
	{
		if(button != _currentButton)
		{
			EnableSpriteButton(button, true);
			EnableSpriteButton(_currentButton, false);
			_currentButton = button;
		}
	}
	#endregion

	#endregion //SIGNALS

	void Start()
	{

		// Seeds the comparison in SelectNewMap with the stored selection.
		UserSettings.Instance.GetStoredValue(EEnvDict.Player, "SelectedLevel", out _currentlySelected);
	}
}
