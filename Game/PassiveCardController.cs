/*
 * Base for passive cards: Init caches the card manager, and the loot-controller Activate overload
 * is sealed so it forwards to the parameterless Activate that each subclass implements.
 */
using UnityEngine;

public abstract class PassiveCardController : LootItemController
{
    PassiveCardManager _manager;

    public abstract void Activate();

    override public void Init()
    {
        _manager = CavemenSingleton.PassiveCardManager;
    }

    override public void Update()
    {

    }

    public override sealed void Activate(System.Action<LootItemController> controllerEvent)
    {
        Activate();
    }

    public PassiveCard Card
    {
        get
        {
            // Null when the item is not a PassiveCard.
            return Item as PassiveCard;
        }
    }

    protected PassiveCardManager Manager
    {
        get
        {
            return _manager;
        }
    }
}
