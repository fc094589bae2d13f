/*
 * Starts a fight tutorial after a popup. Closing the popup leaves tutorial mode, restarts waves,
 * makes powers consumable, blocks item looting and keeps dropped loot from disappearing. The step
 * then listens to two static events: any dropped power card ends it, and any character reaching
 * the end is passed to the loot manager as if it had died. EndTuto removes both handlers before
 * calling the end callback.
 */
using UnityEngine;

public class TutorielRareEnemies : AbstractTuto
{
    private TutoEnded _endCallback;

    public override void Init()
    {
    }
    
    public override void StartTuto(TutoEnded callback)
    {
       _endCallback = callback;

        CavemenSingleton.TutorielPopupManager.ShowPopupTuto("20a-RareEnemies", PopupClosed);
        CavemenSingleton.InGameFlow.StartTuto();
    }

    public override void PopupClosed()
    {
        CavemenSingleton.InGameFlow.StopTuto();
        CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
        CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = true;
        PowerController.Consummable = true;

        // EndTuto does not restore these two static flags, so they stay as set after the step
        // ends.
        InGameInputController.CanLootItem = false;
        LootableItemController<PowerCard>.LootCanDisappear = false;

        LootablePowerCardController.OnDroppedEvent += AskEndTuto;
        Character.SomethingHappenToAnyCharacter += CheckRareEnemie;
    }

    private void AskEndTuto(LootablePowerCardController sender)
    {
        EndTuto();
    }

    private void EndTuto()
    {
        LootablePowerCardController.OnDroppedEvent -= AskEndTuto;
        Character.SomethingHappenToAnyCharacter -= CheckRareEnemie;

        if (_endCallback != null)
        {
            _endCallback(this);
        }
    }

    private void CheckRareEnemie(GameObject character, Character.ECharacterEventType eEventType)
    {
        if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END)
        {
            CavemenSingleton.InGameLootManager.EnemyHasBeenSlained(character, Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
        }
    }
}
