/*
 * Shows the second shop popup, passing the same third argument true as the first shop popup, and
 * reports completion as soon as the popup is closed.
 */
using Valbezo;
using UnityEngine;

public class TutorialShop2 : AbstractTuto
{
  private AbstractTuto.TutoEnded  _endCallback;
  
  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;    
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("23b-Shop2", PopupClosed, true);
  }

  public override void PopupClosed()
  { 
    if (_endCallback != null)
    {
      _endCallback(this);
    }
  }

}
