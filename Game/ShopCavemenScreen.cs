/*
 * Drives a four-tab shop screen. Init fills parallel arrays of tab panels and tab buttons (0
 * boosts, 1 tokems, 2 consums, 3 gold), and InitEnable shows tab 0 each time the screen opens. Tab
 * callbacks go through OnSwitchShop, which swaps highlight sprites, label colours and button
 * states, then EnablePanels asks NavigationManager to slide between the panels. _currentPanel is
 * the shared index that each switch reads and updates. OnBack runs the current panel's exit while
 * MovePanelShop tweens the whole shop away, and the tween calls FinishTransition at the end.
 */
using Valbezo;
using UnityEngine;

/// <summary>
/// Gère le panel shop en fonction des panels souhaités.
/// </summary>
public class ShopCavemenScreen : MonoBehaviour
{
    // Réference des panels souhaités.
    [SerializeField]
    private UIPanel _shopPanel;
    [SerializeField]
    private UIPanel _mainMenu;
    [SerializeField]
    private UIPanel _offersMenu;
    [SerializeField]
    private UIPanel _packBoostsPanel;
    [SerializeField]
    private UIPanel _tokemsPanel;
    [SerializeField]
    private UIPanel _consumsPanel;
    [SerializeField]
    private UIPanel _goldPanel;
    // Réference des boutons associés aux panels souhaités.
    [SerializeField]
    private UIButton _packBoostsButton;
    [SerializeField]
    private UIButton _tokemsButton;
    [SerializeField]
    private UIButton _consumsButton;
    [SerializeField]
    private UIButton _goldButton;
    [SerializeField]
    private UIButton _freeCoinsButton;
    [SerializeField]
    private UIButton _moreCoinsButton;
    // Label montrant le total d'argent acquit.
    [SerializeField]
    private UILabel _labelMoney;
    /// <summary>
    /// Set once the first tab switch after InitEnable has turned clipping compensation back on for
    /// the boosts panel; InitEnable clears it, so this happens once per opening.
    /// </summary>
    private bool _alreadyDesactivate;
    // Réference du Panel actif (actif ou non visible).
    private int _currentPanel;
    // Copie des boutons et panels dans une liste pour un accès rapide.
    private UIButton[] buttons = new UIButton[4];
    private UIPanel[] shop = new UIPanel[4];
    private bool _isPremium;
    private string _itemToOpenFirst = string.Empty;
    /// <summary>
    /// True until Start has run, so the first OnEnable, which Unity calls before Start, leaves
    /// InitEnable to Init once the arrays are filled.
    /// </summary>
    private bool _firstGame = true;
    private TweenPosition _destTween;
    private TweenPosition _shopPanelTween;
    private Vector3 _positionOnBegan = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 _positionOnEnd = new Vector3(0.0f, 0.0f, 0.0f);

    //color button
    [SerializeField]
    Color[] _colorEnableButtons = new Color[4];
    [SerializeField]
    Color _colorDisableButtons = Color.grey;

    [SerializeField]
    UILabel[] _buttonNameLabel = new UILabel[4];

    //sprite button array containing the sprites besides the button name
    [SerializeField]
    UISprite[] _spriteButton = new UISprite[4];

    string[] spritesNames = new string[4];

    public string ItemToOpenFirst
    {
        set
        {
            _itemToOpenFirst = value;
        }
    }

    private void Awake()
    {
        // Premium builds drop the gold tab: its panel, tab button and free-coins button are
        // destroyed and the more-coins button is disabled; GetMoreCoins also checks _isPremium so
        // it does not try to open that tab.
        if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
        {
            _isPremium = true;
            _moreCoinsButton.isEnabled = false;
            Destroy(_goldPanel.gameObject);
            Destroy(_goldButton.gameObject);
            Destroy(_freeCoinsButton.gameObject);
        }
    }

    /// <summary>
    /// Callback bouton retour.
    /// </summary>
    public void OnBack()
    {
        LeavePanel(_mainMenu);
    }

    /// <summary>
    /// Fonction permettant de quitter le panel actif, et d'en afficher un autre (cf. LeavePanel).
    /// </summary>
    /// <param name="dest">Panel de destination.</param>
    private void LeavePanel(UIPanel dest)
    {
        // Turns off clipping compensation on the outgoing tab so it exits without the scroll
        // effect; FinishTransition turns it back on.
        shop[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
        NavigationManager.LaunchSwitchStatic(shop[_currentPanel], dest, ETransitionType.FromRight);
        MovePanelShop(dest);
    }

    /// <summary>
    /// Actions réalisées à la fin de la transition.
    /// </summary>
    private void FinishTransition()
    {
        // Runs as the tween callback named in MovePanelShop, so renaming this method stops the end
        // of the exit from running. It hides the shop panel and greys every tab header; InitEnable
        // restores tab 0's highlight on the next opening.
        NavigationManager.SetActiveState(_shopPanel.transform, false);
        shop[_currentPanel].GetComponent<StaticClippingDuringTransitions>().Desactivate = false;

        foreach(UISprite _spritebutton in _spriteButton)
        {
            if (_spritebutton != null)
            {
                _spritebutton.enabled = false;
            }
        }

        foreach (UILabel _buttonlabel in _buttonNameLabel)
        {
            if (_buttonlabel != null)
            {
                _buttonlabel.color = _colorDisableButtons;
            }
        }
    }

    private void MovePanelShop(UIPanel dest)
    {
        //Find size of display
        UIRoot display = (UIRoot)FindObjectOfType(typeof(UIRoot));
        int displayHeight = display.activeHeight;

        //init iteration and variables
        Vector3 shopPanelBeginPosition = new Vector3(0, 0, 0);
        Vector3 shopPanelEndPosition = new Vector3(0, 0, 0);
        Vector3 nextPanelBeginPosition = new Vector3(0, 0, 0);
        Vector3 nextPanelEndPosition = new Vector3(0, 0, 0);

        float cameraSceneWidthRatio = Camera.allCameras[0].aspect;

        //Menu will swippe and the new menu will be at the screen centre
        shopPanelBeginPosition.Set(displayHeight * cameraSceneWidthRatio, 0, 0);
        shopPanelEndPosition.Set(-displayHeight * cameraSceneWidthRatio, 0, 0);

        float duration = 0.5f;

        UITweener.Method tweeneMethod = UITweener.Method.EaseOut;

        dest.transform.localPosition = new Vector3(0, -displayHeight, 0);

        // The tween left by a previous exit is destroyed first so repeated calls do not stack
        // TweenPosition components on the same object.
        if (_destTween != null) Destroy(_destTween);
        _destTween = dest.gameObject.AddComponent<TweenPosition>();
        UITweener shopTween = _destTween;
        shopTween.duration = duration;
        (shopTween as TweenPosition).from = shopPanelBeginPosition;
        (shopTween as TweenPosition).to = nextPanelBeginPosition;
        shopTween.eventReceiver = this.gameObject;
        // The finish callback is looked up by name on eventReceiver, this component's GameObject.
        shopTween.callWhenFinished = "FinishTransition";
        shopTween.Play(true);
        shopTween.method = tweeneMethod;

        if (_shopPanelTween != null) Destroy(_shopPanelTween);
        _shopPanelTween = _shopPanel.gameObject.AddComponent<TweenPosition>();
        UITweener currentPanel = _shopPanelTween;
        currentPanel.duration = duration;
        (currentPanel as TweenPosition).from = nextPanelEndPosition;
        (currentPanel as TweenPosition).to = shopPanelEndPosition;
        currentPanel.Play(true);
        currentPanel.method = tweeneMethod;
    }

    /// <summary>
    /// Contient la liste des boutons, de panels, etc.
    /// </summary>
    private void Init()
    {
        // This order fixes the tab indices used by OnPackBoosts (0) through OnGold (3); in premium
        // builds Awake has already destroyed the gold objects in slot 3, which is why later loops
        // null-check their entries.
        shop[0] = _packBoostsPanel;
        shop[1] = _tokemsPanel;
        shop[2] = _consumsPanel;
        shop[3] = _goldPanel;

        buttons[0] = _packBoostsButton;
        buttons[1] = _tokemsButton;
        buttons[2] = _consumsButton;
        buttons[3] = _goldButton;

        spritesNames[0] = "Y_Infos_Powers";
        spritesNames[1] = "Y_Infos_Boosts";
        spritesNames[2] = "Y_Infos_Promos";
        spritesNames[3]= "Y_Infos_Promos";

        InitEnable();
    }

    private void Start()
    {
        // Init fills the arrays and calls InitEnable for the first opening; clearing _firstGame
        // afterwards lets each later OnEnable reset the screen itself.
        Init();
        _firstGame = false;
    }

    private void OnEnable()
    {
        if (!_firstGame)
        {
            InitEnable();
        }

        // Paired with the removal in OnDisable, so a disabled screen stops updating its label.
        Valbezo.Shop.Instance.moneyHasChangedEvent += MoneyTotalHasChanged;
    }

    private void OnDisable()
    {
        Valbezo.Shop.Instance.moneyHasChangedEvent -= MoneyTotalHasChanged;
    }

    public void MoneyTotalHasChanged(int newMoney)
    {
        _labelMoney.text = newMoney.ToString();
    }

    public ShopItemCavemenScreen GetCurrentShopItemScreen()
    {
        // Returns the boosts tab's component whatever tab is currently shown.
        return _packBoostsPanel.GetComponent<ShopItemCavemenScreen>();
    }

    /// <summary>
    /// Affecte au panel courant le premier panel par défaut, et désactive le clipping.
    /// </summary>
    private void InitEnable()
    {
        // Each opening resets to tab 0. The label is refreshed from the current money and the
        // boosts panel is shown with no outgoing panel. Clipping compensation is off for this
        // entry, and CheckDesactivateStaticClip restores it on the first tab switch. The requested
        // first item is cleared.
        _labelMoney.text = Valbezo.Shop.Instance.CurrentMoney.ToString();

        _currentPanel = 0;
        _alreadyDesactivate = false;
        _packBoostsPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = true;
        _itemToOpenFirst = string.Empty;

        NavigationManager.LaunchSwitchStatic(null, _packBoostsPanel, ETransitionType.FromRight);

        //set color of the panel label
        _buttonNameLabel[0].color = _colorEnableButtons[0];

        //set the sprite below to find the curent panel
        _spriteButton[0].enabled = true;

        // Tabs 1 to 3 return to unhighlighted and clickable, skipping null entries such as the
        // gold tab in premium builds; tab 0's button is disabled last because it is the shown tab.
        for (int i = 1; i < 4; i++)
        {
            if (_spriteButton[i] != null)
            {
                _spriteButton[i].enabled = false;
            }

            if (buttons[i] != null)
            {
                buttons[i].enabled = true;
            }
        }

        buttons[0].enabled = false;
    }

    private void CheckDesactivateStaticClip()
    {
        if (!_alreadyDesactivate)
        {
            _packBoostsPanel.GetComponent<StaticClippingDuringTransitions>().Desactivate = false;
            _alreadyDesactivate = true;
        }
    }

    public void EnableAllButtonsExceptParam(bool enable, string buttonOn)
    {
        // Buttons are matched by GameObject name, and only active children are found because
        // GetComponentsInChildren is called without includeInactive.
        foreach (UIButton button in GetComponentsInChildren<UIButton>())
        {
            if (button.name != buttonOn)
            {
                button.collider.enabled = enable;
                button.enabled = enable;
                button.UpdateColor(enable, true);
            }
        }
    }

    /// <summary>
    /// Fonction appelée pour désactiver le panel courant et afficher le panel souhaité.
    /// </summary>
    /// <param name="nextPanel">Panel de destination.</param>
    private void EnablePanels(int nextPanel)
    {
        CheckDesactivateStaticClip();

        // Switches are ignored while NavigationManager reports a transition in progress;
        // _currentPanel changes only when a switch is actually launched.
        if (!NavigationManager.IsSwitching)
        {
            // A higher or equal index slides in from the right and a lower one from the left:
            // going from tab 2 to tab 0 uses FromLeft.
            if (_currentPanel <= nextPanel)
            {
                NavigationManager.LaunchSwitchStatic(shop[_currentPanel], shop[nextPanel], ETransitionType.FromRight);
            }
            else
            {
                NavigationManager.LaunchSwitchStatic(shop[_currentPanel], shop[nextPanel], ETransitionType.FromLeft);
            }

            _currentPanel = nextPanel;
        }
    }

    /// <summary>
    /// Fonction déclanchée lorsqu'on veut passer de la frame d'action à une autre.
    /// </summary>
    /// <param name="state"></param>
    private void OnSwitchShop(int state)
    {
        // Rejects the current tab, indices outside 0..3 and clicks during a transition, which
        // keeps the array accesses below in range. The new tab is highlighted and its button
        // disabled, the old tab's header and button are restored, then EnablePanels slides the
        // panels.
        if (_currentPanel != state && state > -1 && state < 4 && !NavigationManager.IsSwitching)
        {
            _spriteButton[state].enabled = true;
            _buttonNameLabel[state].color = _colorEnableButtons[state];
            buttons[state].enabled = false;

            _spriteButton[_currentPanel].enabled = false;
            _buttonNameLabel[_currentPanel].color = _colorDisableButtons;
            buttons[_currentPanel].enabled = true;

            EnablePanels(state);
        }
    }

    public void OnPackBoosts()
    {
        OnSwitchShop(0);
    }

    public void OnTokems()
    {
        OnSwitchShop(1);
    }

    public void OnConsums()
    {
        OnSwitchShop(2);
    }

    public void OnGold()
    {
        OnSwitchShop(3);
    }

    public void GetMoreCoins()
    {
        if (!_isPremium)
        {
            // Only reached in non-premium builds, where the gold tab still exists.
            OnSwitchShop(3);
        }
    }

    public void OnFreeCoins()
    {
        
    }
}
