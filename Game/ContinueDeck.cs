/*
 * Gives the player a fresh set of cards when a wave is continued. Awake registers this component
 * as the shared ContinueDeckInstance. HandleContinueDeck picks a loot table using the same
 * score-to-tier division as BoostsPackScreen, adds the generated list to the deck and fills the
 * hand. It then deactivates every power card controller in the hand.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContinueDeck : MonoBehaviour {

    [SerializeField]
    private LootTable[] _continueLootTable = new LootTable[8];

	// Use this for initialization
	void Awake () {
        CavemenSingleton.ContinueDeckInstance = this;
	}

    void Destroy()
    {
        CavemenSingleton.ContinueDeckInstance = null;
    }

    void OnDestroy()
    {
        Destroy();
    }

	private void GiveNewDeck(){
		int passCardScore = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore();
    	int powerCardScore = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore();
    	
    	int maxScore = CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsMaxScore() + CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsMaxScore();
    	int score = passCardScore + powerCardScore;
    	
    	int stepScore = maxScore/_continueLootTable.Length;

    	// The tier comes from integer division; for example, a score of 350 against a max of 800
    	// over 8 tables gives index 3.
    	int meanStrength = Mathf.Min(score/stepScore, _continueLootTable.Length - 1);
		
		List<LootItem> objPassList = _continueLootTable[meanStrength].GenerateList();
		
		CavemenSingleton.DeckManager.AddCardsToDeckAndFillHandForPack(objPassList);
	}
	
	private void ResetCoolDown(){
		List<LootItemController> handControllers = CavemenSingleton.DeckManager.PlayerHandControllers;
		for(int i = 0; i < handControllers.Count; ++i)
        {
            LootItemController controller = handControllers[i];
            // Only PowerController entries are deactivated; other hand controllers are left as
            // they are.
            if (controller is PowerController)
            {
                (controller as PowerController).Desactivate();
            }
        }
	}
    
	
	/// <summary>
	/// The deck is refilled first, so the deactivation pass walks the hand as it stands after the
	/// new cards are dealt.
	/// </summary>
	public void HandleContinueDeck(){
		GiveNewDeck();
		ResetCoolDown();
	}
}
