/*
 * Runs the profile screen, which switches between a stats panel (index 0) and a cards panel (index
 * 1) and shows a deck score. Start and later OnEnable calls reset the screen to the cards panel.
 * OnBack switches to the main menu and tweens both panels sideways, and the menu tween calls back
 * FinishTransition to deactivate the profile. The StaticClippingDuringTransitions flags are set
 * before switches and cleared afterwards.
 */
using UnityEngine;

public class ProfilCavemenScreen : MonoBehaviour
{
    [SerializeField] UIPanel _profilPanel;
    [SerializeField] UIPanel _mainMenu;
    [SerializeField] UIPanel _statsPanel;
    [SerializeField] UIPanel _cardsPanel;

    [SerializeField] UIDraggablePanel _statsDragPanels;
    [SerializeField] UIDraggablePanel _cardDragPanels;

    [SerializeField] UISprite _statsSprite;
    [SerializeField] UISprite _collectionsSprite;

    [SerializeField] UILabel _deckLabel;

    /// <summary>
    /// Makes the stats panel's clipping reset in CheckDesactivateStaticClip happen only once per
    /// InitEnable.
    /// </summary>
    private bool _alreadyDesactivate = false;

    private UIPanel[]    _profil = new UIPanel[2];
    private UIDraggablePanel[] _dragPanels = new UIDraggablePanel[2];
    private UISprite[] _sprite = new UISprite[2];

    private bool _firstGame = true;
    /// <summary>
    /// Indexes _profil, _dragPanels and _sprite: 0 is stats and 1 is cards.
    /// </summary>
    private int _currentPanel = 1;

    private TweenPosition _menuTween;
    private TweenPosition _shopTween;

    /// <summary>
    /// Does nothing while NavigationManager is already switching.
    /// </summary>
    public void OnBack()
    {
      if (NavigationManager.IsSwitching)
      {
        return;
      }
      _profil[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
      NavigationManager.LaunchSwitchStatic(_profil[ _currentPanel ], _mainMenu, ETransitionType.FromRight);
      MovePanelShop();
    }

    /// <summary>
    /// NGUI invokes this by name when the menu tween ends, because it is set as callWhenFinished.
    /// </summary>
    private void FinishTransition()
    {
      NavigationManager.SetActiveState(_profilPanel.transform, false);
      _profil[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = false;
    }

    private void MovePanelShop()
    {
      
      UIRoot uiRoot = (UIRoot)FindObjectOfType(typeof(UIRoot));
      int height = uiRoot.activeHeight;

      Vector3 fromMenu = new Vector3(0, 0, 0);
      Vector3 toMenu = new Vector3(0, 0, 0);

      Vector3 fromShop = new Vector3(0, 0, 0);
      Vector3 toShop = new Vector3(0, 0, 0);

      float aspect = Camera.allCameras[0].aspect;

      // The menu starts one screen width to the right and ends at x = 0, while the profile moves
      // from 0 to one width left. For example, height 720 with aspect 16/9 gives 1280.
      fromMenu.Set(height * aspect, 0, 0);
      toShop.Set(-height * aspect, 0, 0);

      float duration = 0.5f;
      UITweener.Method method = UITweener.Method.EaseInOut;

      _mainMenu.transform.localPosition = new Vector3(0, -height, 0);
      // Any earlier tween component is destroyed first, so each panel carries only one
      // TweenPosition from this class.
      if (_menuTween != null) Destroy(_menuTween);
      _menuTween = _mainMenu.gameObject.AddComponent<TweenPosition>();
      UITweener tween = _menuTween;
      tween.duration = duration;
      ((TweenPosition)tween).from = fromMenu;
      ((TweenPosition)tween).to = toMenu;
      tween.eventReceiver = gameObject;
      tween.callWhenFinished = "FinishTransition";
      tween.Play(true);
      tween.method = method;

      if (_shopTween != null) Destroy(_shopTween);
      _shopTween = _profilPanel.gameObject.AddComponent<TweenPosition>();
      UITweener tweenShop = _shopTween;
      tweenShop.duration = duration;
      ((TweenPosition)tweenShop).from = fromShop;
      ((TweenPosition)tweenShop).to = toShop;
      tweenShop.Play(true);
      tweenShop.method = method;
    }

    private void Init()
    {
      _profil[0] = _statsPanel;
      _profil[1] = _cardsPanel;
      
      _dragPanels[0] = _statsDragPanels;
      _dragPanels[1] = _cardDragPanels;

      _sprite[0] = _statsSprite;
      _sprite[1] = _collectionsSprite;

      InitEnable();
    }

    void Start()
    {
      Init();
      _firstGame = false;
    }

    /// <summary>
    /// Unity calls OnEnable before Start on the first activation. This guard lets Start's Init do
    /// the first setup and lets later enables reset the screen.
    /// </summary>
    void OnEnable()
    {
      if (!_firstGame)
      {
        InitEnable();
      }
    }

    private void InitEnable()
    {
      // For example, scores 3 and 5 against maxima 10 and 10 give "8/20".
      int cardScore = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore() + CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore();
      int maxScore = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsMaxScore() + CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsMaxScore();
      _deckLabel.text = cardScore.ToString() + "/" + maxScore.ToString();
      _currentPanel = 1;
      _sprite[0].enabled = false;
      _sprite[1].enabled = true;
      _alreadyDesactivate = false;
      _statsPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
      NavigationManager.LaunchSwitchStatic(null, _profil[_currentPanel], ETransitionType.FromRight);
    }

    /// <summary>
    /// The first panel switch after InitEnable clears the stats clipping flag that InitEnable set.
    /// </summary>
    private void CheckDesactivateStaticClip()
    {
      if (!_alreadyDesactivate)
      {
        _statsPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = false;
        _alreadyDesactivate = true;
      }
    }

    private void EnablePanels(int nextPanel)
    {
      CheckDesactivateStaticClip();

      if (!NavigationManager.IsSwitching)
      {
        // Brings the leaving draggable panel back inside its bounds before the switch.
        _dragPanels[_currentPanel].RestrictWithinBounds(true);
        // Moving to a higher index slides in from the right, and moving to a lower index slides in
        // from the left.
        if (_currentPanel <= nextPanel)
        {
          NavigationManager.LaunchSwitchStatic(_profil[_currentPanel], _profil[nextPanel], ETransitionType.FromRight);
        }
        else
        {
          NavigationManager.LaunchSwitchStatic(_profil[_currentPanel], _profil[nextPanel], ETransitionType.FromLeft);
        }
        _sprite[_currentPanel].enabled = false;
        _sprite[nextPanel].enabled = true;
        _currentPanel = nextPanel; 
      }
    }

    void OnSwitchProfil(int state)
    {
      // Only 0 and 1 are accepted, and only when they differ from the current panel.
      if ((_currentPanel != state) && (state > -1 && state <2))
      {
        EnablePanels(state);
      }
    }

    public void OnStats()
    {
        OnSwitchProfil(0);
    }
    public void OnCards()
    {
        OnSwitchProfil(1);
    }

   
   
}
