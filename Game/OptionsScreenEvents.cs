/*
 * Drives the options menu. It covers music and sound volume sliders with mute toggles and
 * plus/minus steps, a quality slider mapped onto the QualityConfig values, the left/right HUD side
 * setting, and buttons that switch to the main, credits and help panels. onSwitchMiddle loads the
 * stored volumes and HUD side into the controls. Each volume change ends in Refresh, which syncs
 * the mute sprites and the quality slider with the current configuration. Stored settings are
 * flushed when the component is disabled.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class OptionsScreenEvents : MonoBehaviour
{
	[SerializeField]
	private UIPanel _panelHelp;
	[SerializeField]
	private UIPanel _mainMenu;
    [SerializeField]
    private UIPanel _creditsMenu;
	[SerializeField]
	private UIPanel _optionsMenu;

	[SerializeField]
	private UISlider MusicSlide;

	[SerializeField]
	private UISlider SoundSlide;

	[SerializeField]
	private UISlider _QualitySlide;
	
	[SerializeField]
	private Color disabledColor;
	
	[SerializeField]
	private UILabel HUDOrientControlText;

	[SerializeField]
	private UILabel _QualityText;

	[SerializeField]
	private GameObject _sliderContainerQuality;

	[SerializeField]
	private UISprite _musicOffSprite;

	[SerializeField]
	private UISprite _soundOffSprite;

	[SerializeField]
	private float _plusMinusDelta = 0.05f;

	void Start()
	{
		if (!QualityConfigSystem.Instance.ShowInSettings)
		{
			_sliderContainerQuality.SetActive(false);
		}
	}

	private void ToggleSound(UISlider slider)
	{
		// Muting sets the slider to 0, and a muted slider comes back at 0.5 rather than at its
		// earlier value.
		if (slider.sliderValue.Equals(0f))
			slider.sliderValue = 0.5f;
		else
			slider.sliderValue = 0f;

		Refresh();
	}

	private void OnMusicOffClick()
	{
		ToggleSound(MusicSlide);
	}

	private void OnMusicMinusClick()
	{
		MusicSlide.sliderValue = MusicSlide.sliderValue - _plusMinusDelta;
		Refresh();
	}
	
	private void OnMusicPlusClick()
	{
		MusicSlide.sliderValue = MusicSlide.sliderValue + _plusMinusDelta;
		Refresh();
	}
	
	private void OnSoundOffClick()
	{
		ToggleSound(SoundSlide);
	}
	
	private void OnSoundPlusClick()
	{
		SoundSlide.sliderValue = SoundSlide.sliderValue + _plusMinusDelta;
		Refresh();
	}
	
	private void OnSoundMinusClick()
	{
		SoundSlide.sliderValue = SoundSlide.sliderValue - _plusMinusDelta;
		Refresh();
	}

	private void OnQualityPlusClick()
	{
		int numberEnumValue = System.Enum.GetValues(typeof(QualityConfig)).Length;
		// One step is 1 divided by the number of QualityConfig values, for example 0.25 with four
		// values.
		_QualitySlide.sliderValue = _QualitySlide.sliderValue + 1.0f / numberEnumValue;
	}

	private void OnQualityMinusClick()
	{
		int numberEnumValue = System.Enum.GetValues(typeof(QualityConfig)).Length;
		_QualitySlide.sliderValue = _QualitySlide.sliderValue - 1.0f / numberEnumValue;
	}

	private void OnSliderSoundChange(float newval)
	{
		// While a panel switch is in progress, the slider value is not applied to the audio and is
		// only reflected in the sprites.
		if (!NavigationManager.IsSwitching)
		{
			AudioManager.SetVolume(newval);
		}
		Refresh();
	}

	private void OnSliderMusicChange(float newval)
	{
		if (!NavigationManager.IsSwitching)
			MusicManager.Instance.SetVolume(newval);
		Refresh();
	}



	private void OnSliderQualityChange(float newval)
	{
		// The slider value is mapped to an enum index by truncation. With four values, 0 gives 0,
		// 1/3 gives 0.3332 * 4 = 1.33, so 1, and 2/3 gives 2. The 0.0001 keeps 1.0 at index 3
		// instead of 4.
		int enumvalue = (int)((newval - 0.0001) * _QualitySlide.numberOfSteps);
		QualityConfig qualityValue = (QualityConfig)System.Enum.GetValues(typeof(QualityConfig)).GetValue(enumvalue);
		QualityConfigSystem.Instance.CurrentConfig = qualityValue;
		// Label keys are 1-based, so index 0 shows OptionsMenu_Quality_1.
		_QualityText.GetComponent<UILabelValbezo>().KeyLoc = "OptionsMenu_Quality_" + (enumvalue + 1);
	}

	private void OnBack()
	{
		NavigationManager.LaunchSwitchStatic(_optionsMenu, _mainMenu, ETransitionType.FromBottom);
	}

    private void OnCredits()
    {
        NavigationManager.LaunchSwitchStatic(_optionsMenu, _creditsMenu, ETransitionType.FromBottom);
    }

	private void OnHelp()
	{
		NavigationManager.LaunchSwitchStatic(_optionsMenu, _panelHelp, ETransitionType.FromRight);
	}
	
	private void onSwitchMiddle()
	{
		float volume;
		bool valueIsStored;
		
		valueIsStored = UserSettings.Instance.GetStoredValue(EEnvDict.Options, "SoundVolume", out volume);
		// A missing stored volume defaults to 0.5, and the sound value is also written straight
		// into NGUI's own sound volume.
		if (valueIsStored == false) volume = 0.5f; 
		SoundSlide.sliderValue = volume;
		NGUITools.soundVolume = volume;
		
		valueIsStored = UserSettings.Instance.GetStoredValue(EEnvDict.Options, "MusicVolume", out volume);
		if (valueIsStored == false) volume = 0.5f; 
		MusicSlide.sliderValue = volume;

		string HudOrientation;
		valueIsStored = UserSettings.Instance.GetStoredValue(EEnvDict.Options, "ScreenControl", out HudOrientation);
		// A missing HUD side is written back as Left, so later toggles find a stored value.
		if (valueIsStored == false)
		{
			HudOrientation = "Left";
			UserSettings.Instance.SetStoredValue(EEnvDict.Options, "ScreenControl", HudOrientation);
		}
		UpdateScreenControlsprite(HudOrientation);

		Refresh();
	}
	
	private void Refresh()
	{
		// The off sprites appear only when a slider sits at exactly 0.
		_soundOffSprite.enabled = SoundSlide.sliderValue == 0f;
		_musicOffSprite.enabled = MusicSlide.sliderValue == 0f;

		int numberEnumValue = System.Enum.GetValues(typeof(QualityConfig)).Length;
		_QualitySlide.numberOfSteps = numberEnumValue;
		// This places the slider inside the current config's band. Config 2 of four gives (0.49 +
		// 2) / 4 = 0.6225, which the change handler maps back to index 2.
		if (QualityConfigSystem.Instance.ShowInSettings)
			_QualitySlide.sliderValue = (0.49f + (int)QualityConfigSystem.Instance.CurrentConfig) / numberEnumValue;
	}

	private void onSwitchFinished()
	{
	}

	private void OnDisable()
	{
		UserSettings.Instance.Synchronize();
	}
	
	private void onClickHudControl()
	{
		string HudOrientation;
		bool valueIsStored;
		
		valueIsStored = UserSettings.Instance.GetStoredValue(EEnvDict.Options, "ScreenControl", out HudOrientation);
		if (valueIsStored)
		{
			// Only "Left" switches to Right; any other stored string switches to Left.
			if (HudOrientation == "Left")
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.Options, "ScreenControl", "Right");
				UpdateScreenControlsprite("Right");
			}
			else
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.Options, "ScreenControl", "Left");
				UpdateScreenControlsprite("Left");
			}
		}
		else
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.Options, "ScreenControl", "Left");
			UpdateScreenControlsprite("Left");
		}
	}
	
	private void UpdateScreenControlsprite(string newvalue)
	{
		if (HUDOrientControlText != null)
		{
			if (newvalue == "Right")
			{
				HUDOrientControlText.GetComponent<UILabelValbezo>().KeyLoc = "OptionsMenu_InterfacePosition_Right";
			}
			else
			{
				HUDOrientControlText.GetComponent<UILabelValbezo>().KeyLoc = "OptionsMenu_InterfacePosition_Left";
			}
		}
	}

	void OnSupportGARTAROClick()
	{
		Application.OpenURL ("mailto:support@publisher.example?subject=Caveman%20Wars%20Android");
	}
}
