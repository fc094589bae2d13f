/*
 * While active, rolls a chance at each new TurnManager turn; on success it locks a number of turns
 * and raises OnSlow. Init fetches both numbers.
 */
using UnityEngine;

public class PassiveSlowController : PassiveCardController
{
    public event System.Action OnSlow;

    TurnManager _turnManager;

    int _percentWeight;
    int _nbTurnsToSlow;

    override public void Activate()
    {
        _turnManager.OnNewTurn += OnNewTurn;
    }

    override public void Init()
    {
        base.Init();

        _turnManager = CavemenSingleton.TurnManager;

        var value = Manager.GetSlow(Card.Strength, Card.Rarity);

        _percentWeight = value.Value;
        _nbTurnsToSlow = value.Key;
    }

    override public void Desactivate()
    {
        _turnManager.OnNewTurn -= OnNewTurn;
    }

    void OnNewTurn()
    {
        int roll = Random.Range(0, 100);
        // Integer Random.Range excludes 100, so a weight of 30 succeeds on rolls 0 to 29.
        if (roll < _percentWeight)
        {
            Slow();
        }
    }

    void Slow()
    {
        _turnManager.LockTurns(_nbTurnsToSlow);

        if (OnSlow != null) OnSlow();
    }
}
