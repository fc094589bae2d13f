/*
 * Shows the area-attack popup and ends the step as soon as the player closes it.
 */
using UnityEngine;

public class TutorialAreaAttack : AbstractTuto
{
    private AbstractTuto.TutoEnded _endCallback;

    public override void Init()
    {

    }

    public override void StartTuto(AbstractTuto.TutoEnded callback)
    {
        _endCallback = callback;
        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("13-AreaAttack", PopupClosed);
    }

    public override void PopupClosed()
    {
        if (_endCallback != null)
        {
            _endCallback(this);
        }
    }
}
