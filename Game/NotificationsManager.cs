/*
 * Makes sure only one popup and one floating message are on screen at a time, using static state
 * shared by the whole game. AskForPopup shows a popup at once when none is up. Otherwise it queues
 * the popup, or with forcePriority it parks the current popup off-screen and shows the new one.
 * OnPopupFinished is the single point that moves things on: it restores parked popups first, then
 * shows queued ones, and only when both lists are empty does it clear the busy flag and raise the
 * completion events. Floating texts follow the same pattern with one FIFO queue that
 * OnFloatingTextFinished moves on.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationsManager
{

    /// <summary>
    /// A popup request held back while another is up; all of AskForPopup's inputs, including the
    /// dismissal callback, are kept for the later ShowPopup call.
    /// </summary>
    private struct WaitingPopup
    {
        public AbstractValbezoPopup popup;
        public Transform parent;
        public object[] args;
        public System.Action onFinishPopupAction;
    }

    private struct WaitingFloatingText
    {
        public SkippableFloatingText floatingText;
        public Transform parent;
        public object[] args;
    }

    private static AbstractValbezoPopup _CurrentPopup;

    /// <summary>
    /// FIFO of deferred requests, shown one per OnPopupFinished call and only after every parked
    /// popup in _activatedpopup has been restored.
    /// </summary>
    private static List<WaitingPopup> _waitingPopup = new List<WaitingPopup>();
    /// <summary>
    /// Popups pushed aside by forcePriority, still alive but moved off-screen; they are restored
    /// from the last index, so after two forced swaps the most recently parked popup comes back first.
    /// </summary>
    private static List<AbstractValbezoPopup> _activatedpopup = new List<AbstractValbezoPopup>();

    private static List<WaitingFloatingText> _waitingFloatingTexts = new List<WaitingFloatingText>();

    /// <summary>
    /// True from the first ShowPopup until OnPopupFinished finds both lists empty; while true, new
    /// requests are queued or forced instead of shown.
    /// </summary>
    private static bool _bDisplayingPopup = false;
    private static bool _bDisplayingFloatingText = false;

    public static System.Action<bool> PopupStatutChanged;
    public static System.Action AllPopupAreFinished;

    public static System.Action AllFloatingTextAreFinished;

    public static bool DisplayingPopup { get { return _bDisplayingPopup; } }
    public static bool DisplayingFloatingText { get { return _bDisplayingFloatingText; } }

    /// <summary>
    /// All overloads funnel into the five-argument version; an omitted parent becomes null and an
    /// omitted forcePriority becomes false.
    /// </summary>
    public static bool AskForPopup( AbstractValbezoPopup popup, object[] args, bool forcePriority)
    {
        return AskForPopup(popup, null, args, forcePriority);
    }
    public static bool AskForPopup( AbstractValbezoPopup popup)
    {
        return AskForPopup(popup, null, null);
    }
    public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent)
    {
        return AskForPopup(popup, parent, null);
    }
    public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent, object[] args)
    {
        return AskForPopup(popup, parent, args, false);
    }
    public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent, object[] args,bool forcePriority)
    {
        return AskForPopup(popup, parent, args, forcePriority, null);
    }

    /// <summary>
    /// Ask the notification manager to display a popup
    /// If the manager is already displaying a popup, the new popup will be shown once the other one is closed.
    /// However, forcePriority can be set to show the new popup immediately; the current one comes back once the new one is closed.
    /// The optional callback is called when the popup is dismissed.
    /// </summary>
    public static bool AskForPopup(AbstractValbezoPopup popup, Transform parent, object[] args, bool forcePriority, System.Action onPopupDismissed)
    {
        // A null parent is replaced by the scene's AnchorCenter transform, so such a scene must
        // contain an AnchorCenter.
        if (parent == null)
        {
            parent = ((AnchorCenter)Object.FindObjectOfType(typeof(AnchorCenter))).transform;
        }
        // The return value is true when the popup is on screen now, false when it was queued.
        if (_bDisplayingPopup == false)
        {
            ValbezoDebug.Log("[NotificationManager] Displaying popup " + popup.name + " right away");
            ShowPopup(popup, parent, args, onPopupDismissed);
            return true;
        }

        if (forcePriority == true)
        {
            ValbezoDebug.Log("[NotificationManager] Displaying popup " + popup.name + " because of forced priority. Previous popup was " + _CurrentPopup.name + ".");
            // The parked popup keeps its place in startPos and is moved two screen widths left,
            // e.g. x = -2160 on a 1080-pixel-wide screen, which hides it without deactivating or
            // destroying it.
            _CurrentPopup.startPos = _CurrentPopup.transform.localPosition;
            _CurrentPopup.transform.localPosition = new Vector3(-Screen.width*2, 0, 0);
            _activatedpopup.Add(_CurrentPopup);
            ShowPopup(popup, parent, args, onPopupDismissed);
            return true;
        }
        ValbezoDebug.Log("[NotificationManager] popup " + popup.name + " will be delayed since a popup is currently displayed " + _CurrentPopup.name + ".");
        WaitingPopup wPopup = new WaitingPopup();
        wPopup.parent = parent;
        wPopup.popup = popup;
        wPopup.args = args;
        wPopup.onFinishPopupAction = onPopupDismissed;
        _waitingPopup.Add(wPopup);
        return false;
    }

    /// <summary>
    /// With a parent, instantiates the prefab under it at z = -20, passes args and linkedPrefab,
    /// flags it to destroy itself on finish and adds a large trigger collider. Without a parent, it
    /// shows the given object in place. Either way it activates the object if needed, runs the
    /// object's ShowPopup(args) and hides the ad banner.
    /// </summary>
    private static void ShowPopup(AbstractValbezoPopup popup, Transform parent, object[] args,System.Action onPopupDismissed)
    {
        // Set first, so a popup requested from inside the new popup's own ShowPopup is queued
        // rather than shown at once.
        _bDisplayingPopup = true;
        if (PopupStatutChanged != null)
        {
            PopupStatutChanged(true);
        }
        AbstractValbezoPopup objPopup;
        if (parent != null)
        {
            _CurrentPopup = GameObject.Instantiate(popup) as AbstractValbezoPopup;

            _CurrentPopup.transform.parent = parent;

            _CurrentPopup.transform.localPosition = new Vector3(0, 0, -20);
			
			_CurrentPopup.args = args;
			_CurrentPopup.linkedPrefab = popup;

            if (onPopupDismissed != null)
            {
                _CurrentPopup.onFinishedPopup += onPopupDismissed;
            }

            if (_CurrentPopup)
            {
                objPopup = _CurrentPopup.GetComponent<AbstractValbezoPopup>();
                objPopup.bDestroyOnFinish = true;
                UIPanel uiPanel = _CurrentPopup.GetComponent<UIPanel>();
                if (uiPanel)
                {
                    uiPanel.transform.localScale = Vector3.one;
                }

                // Gives the popup a 4000 by 2000 hit area, 0.2 behind it on z; if AddComponent
                // yields nothing, the existing BoxCollider is reused.
                var col = _CurrentPopup.gameObject.AddComponent<BoxCollider>();
                if (col == null)
                {
                    col = _CurrentPopup.gameObject.GetComponent<BoxCollider>();

                }
                col.size = new Vector3(4000, 2000, 0);
                col.center = new Vector3(0, 0, 0.2f);
                col.isTrigger = true;
            }
            else
            {

                ValbezoDebug.LogError("[Popup] Error when instantiating popup");
                return;
            }
        }
        else
        {
            objPopup = popup;
        }

        if (!(objPopup.gameObject.activeInHierarchy))
        {
            NavigationManager.SetActiveState(objPopup.transform, true);
        }

        objPopup.ShowPopup(args);

        Valbezo.Ads.Instance.HideBanner();
    }

    private static List<Collider> _collidersListDisabled=null;
    private static void DisableColliders()
    {
        _collidersListDisabled = new List<Collider>();
        if (NavigationManager.CurrentScreen != null && NavigationManager.CurrentScreen.gameObject.activeSelf == true)
        {
            Collider[] collidersList = NavigationManager.CurrentScreen.GetComponentsInChildren<Collider>();
            foreach (Collider col in collidersList)
            {
                col.enabled = false;
                _collidersListDisabled.Add(col);
            }
        }
    }

    private static void RestoreColliders()
    {
        foreach (Collider col in _collidersListDisabled)
        {
            col.enabled = true;
        }
        _collidersListDisabled.Clear();
    }

    /// <summary>
    /// Takes one step of the popup chain after the current popup closes. A parked popup is moved
    /// back to startPos and becomes current without ShowPopup, so no new instance, event or banner
    /// call. Otherwise the next queued request is shown, otherwise the chain ends. Example: A
    /// shows, B is queued, C is forced: C finishing brings A back, A finishing shows B, B finishing
    /// ends the chain.
    /// </summary>
    public static void OnPopupFinished()
    {


        if (_activatedpopup.Count > 0)
        {
            int last = _activatedpopup.Count - 1;
            _activatedpopup[last].transform.localPosition = _activatedpopup[last].startPos;
            _CurrentPopup = _activatedpopup[last];
            _activatedpopup.RemoveAt(last);
        }
        else if (_waitingPopup.Count > 0)
        {
            // A request queued from inside ShowPopup is appended at the end, so RemoveAt(0) still
            // removes the entry just shown.
            ShowPopup(_waitingPopup[0].popup, _waitingPopup[0].parent, _waitingPopup[0].args, _waitingPopup[0].onFinishPopupAction);
            _waitingPopup.RemoveAt(0);

        }
        else
        {
            // The flag is cleared before the events fire, so a handler that calls AskForPopup gets
            // its popup shown at once.
            _bDisplayingPopup = false;
            if (AllPopupAreFinished != null)
            {
                AllPopupAreFinished();
            }
            if (PopupStatutChanged != null)
            {
                PopupStatutChanged(false);
            }
        }
    }

    public static bool AskForFloatingText(SkippableFloatingText floatingText, Transform parent, object[] args)
    {
        if (_bDisplayingFloatingText == false)
        {
            ShowFloatingText(floatingText, parent, args);
            _bDisplayingFloatingText = true;
            return true;
        }

        WaitingFloatingText waitingFT = new WaitingFloatingText();
        waitingFT.parent = parent;
        waitingFT.floatingText = floatingText;
        waitingFT.args = args;
        _waitingFloatingTexts.Add(waitingFT);
        return false;
    }

    /// <summary>
    /// Clones the prefab under parent, resets its UIPanel scale to one, activates it if needed and
    /// starts MoveIn. With a null parent, the passed object itself is animated and is later
    /// destroyed by its own Finish.
    /// </summary>
    private static void ShowFloatingText(SkippableFloatingText floatingText, Transform parent, object[] args)
    {
        SkippableFloatingText objFloatingText;
        if (parent != null)
        {
            SkippableFloatingText newFloatingText = GameObject.Instantiate(floatingText) as SkippableFloatingText;

            newFloatingText.transform.parent = parent;

            if (newFloatingText)
            {
                UIPanel uiPanel = newFloatingText.GetComponent<UIPanel>();
                if (uiPanel)
                {
                    uiPanel.transform.localScale = Vector3.one;
                }
                objFloatingText = newFloatingText;
            }
            else
            {

                ValbezoDebug.LogError("[FloatingText] Error when instantiating floatingText");
                return;
            }
        }
        else
        {
            objFloatingText = floatingText;
        }

        if (!(objFloatingText.gameObject.activeInHierarchy))
        {
            NavigationManager.SetActiveState(objFloatingText.transform, true);
        }

        objFloatingText.MoveIn(args);
        Valbezo.Ads.Instance.HideBanner();
    }

    /// <summary>
    /// Called from SkippableFloatingText.Finish: shows the next queued text, or clears the flag and
    /// raises AllFloatingTextAreFinished when the queue is empty.
    /// </summary>
    public static void OnFloatingTextFinished()
    {
        if (_waitingFloatingTexts.Count > 0)
        {
            ShowFloatingText(_waitingFloatingTexts[0].floatingText, _waitingFloatingTexts[0].parent, _waitingFloatingTexts[0].args);
            _waitingFloatingTexts.RemoveAt(0);

        }
        else
        {
            _bDisplayingFloatingText = false;
            if (AllFloatingTextAreFinished != null)
            {
                AllFloatingTextAreFinished();
            }
        }
    }
}
