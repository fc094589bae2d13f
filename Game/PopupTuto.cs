/*
 * Shows a tutorial popup from an IPopupTuto: it sets the title and description keys, may pick a
 * random large background, and shows the OK button only for blocking tutorials. InitPopup and
 * OnClickOK end with the virtual hooks ExtraInitPopup and ExtraOnFinish, which subclasses override
 * to add content and remove it again.
 */
using System;
using UnityEngine;

public class PopupTuto : MonoBehaviour 
{
    [SerializeField] private UILabelValbezo _title;
    [SerializeField] private UILabelValbezo _desc;
    [SerializeField] private UISprite     _background;
	[SerializeField] private UIButton	  _button;
    private Action _callback;

    private string[] _backgrounds = new string[3] {"HUD_GrandePopup_Tuto",
												   "HUD_GrandePopup_Tuto_2", 
												   "HUD_GrandePopup_Tuto_3" };
	
	public UISprite Background
	{
		get { return _background; }
	}
  
	public void InitPopup(IPopupTuto tuto, Action callback)
	{
		_title.KeyLoc = tuto.KeyLocTitle;
		// The "_Mouse" key variant is used only when the tutorial is marked for mouse input and
		// the current input is mouse.
		if (tuto.IsMouse && InputStateMachine.CurrentInputType == InputStateMachine.EInputType.MOUSE)
		{
			_desc.KeyLoc = tuto.KeyLocDesc + "_Mouse";
		}
		else
		{
			_desc.KeyLoc = tuto.KeyLocDesc;
		}
		_callback = callback;
		if (tuto.Big)
		{
			// The int Range overload excludes its upper bound, so this picks index 0, 1 or 2.
			int randomIndex = UnityEngine.Random.Range(0, _backgrounds.Length);
			_background.spriteName = _backgrounds[randomIndex];
		}
		if (_button != null)
		{
			if (!tuto.Block)
			{
				_button.gameObject.SetActive(false);
			}
			else
			{
				_button.gameObject.SetActive(true);
			}
		}
		ExtraInitPopup(tuto);
	}

    protected virtual void ExtraInitPopup(IPopupTuto tuto)
    {

    }


    /// <summary>
    /// The popup manager is notified first, then the subclass cleanup runs, and only then does the
    /// caller's callback run.
    /// </summary>
    void OnClickOK()
    {
        CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();
        ExtraOnFinish();
        if (_callback != null)
        {
            _callback();
        }
    }

    protected virtual void ExtraOnFinish()
    {

    }

}
