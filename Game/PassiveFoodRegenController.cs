/*
 * Heals the hut on a repeating interval while its card is active. Init caches the hut and creates
 * the loop timer, so it must run before Activate. Activate reads the heal amount and interval for
 * the card's strength and rarity and starts the timer, which Update drives. Each loop heals the
 * hut and shows the amount in the world and on the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassiveFoodRegenController : PassiveCardController
{
    public static event System.Action OnActivate;
    public static event System.Action OnDeactivate;

    Hut _hut;
    int _healAmout;
    float _deltaTime;

    GameplayLoopTimer _loopTimer;

    bool _isActivate = false;

    public bool IsActivate
    {
        get { return _isActivate; }
    }

    override public void Activate()
    {
        KeyValuePair<int, float> value = Manager.GetFoodRegen(Card.Strength, Card.Rarity);

        // While active, the controller is published as the shared regen controller; Desactivate
        // clears it.
        CavemenSingleton.PassiveFoodRegenController = this;
        _healAmout = value.Key;
        _loopTimer.TimerDuration = value.Value;
        _loopTimer.timerEndedEvent += TriggerRegen;
        _loopTimer.StartTimer();
        _isActivate = true;

        if (OnActivate != null)
            OnActivate();
    }

    override public void Init()
    {
        base.Init();

        _hut = CavemenSingleton.Hut;
        _loopTimer = new GameplayLoopTimer();
    }

    override public void Update()
    {
        _loopTimer.Update();
    }

    override public void Desactivate()
    {
        _loopTimer.Stop();
        CavemenSingleton.PassiveFoodRegenController = null;
        _isActivate = false;

        if (OnDeactivate != null)
            OnDeactivate();
    }

    public void TriggerRegen()
    {
        _hut.Heal(_healAmout);
        CavemenSingleton.AnimatedTextManager.WriteText(_healAmout.ToString(), "StyleLife", _hut.transform);
        CavemenSingleton.HUDInGameController.PlayTextRegenLife(_healAmout.ToString());
    }
}
