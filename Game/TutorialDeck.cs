/*
 * Shows a tutorial popup when the results screen raises its card popup event. It ends when the
 * notifications manager reports that all popups are finished: it marks the popup displayed,
 * invokes the end callback and detaches both static handlers.
 */
using UnityEngine;

public class TutorialDeck : AbstractTuto
{
  private AbstractTuto.TutoEnded  _endCallback;

  public override void Init() { }

  public override void StartTuto(TutoEnded callback)
  {
    _endCallback = callback;
    ResultsCavemenScreen.OnCardPopup += StartPopup;
    NotificationsManager.AllPopupAreFinished += EndTuto;    
  }

  public override void PopupClosed()
  { }

  public void StartPopup()
  {    
    CavemenSingleton.TutorielPopupManager.ShowPopupTuto("22-Deck", PopupClosed);
  }

  void EndTuto()
  {
    CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();

    if (_endCallback != null)
    {
      _endCallback(this);
    }

    NotificationsManager.AllPopupAreFinished -= EndTuto;
    ResultsCavemenScreen.OnCardPopup -= StartPopup;
  }
}
