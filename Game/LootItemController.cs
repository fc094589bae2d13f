/*
 * Abstract base for loot item behaviour, holding an optional LootItem; subclasses implement
 * activation with a callback that receives the controller, deactivation and per-frame update.
 */
using UnityEngine;

public abstract class LootItemController
{
    public LootItem Item { get; set; }

    public LootItemController()
    {
    }

    public LootItemController(LootItem item)
    {
        Item = item;
    }

    public abstract void Init();
    public abstract void Activate(System.Action<LootItemController> controllerEvent);
    public abstract void Desactivate();
    public abstract void Update();
}
