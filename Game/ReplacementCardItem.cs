/*
 * Fills two card slots, one for the new card and one for the old card. In each slot the boost-pack
 * view that matches the card type is filled and the other view is deactivated.
 */
using UnityEngine;

public class ReplacementCardItem : MonoBehaviour
{
  [SerializeField] GameObject _newCard;
  [SerializeField] GameObject _oldCard;

  public void Init(LootItem newCard, LootItem oldCard)
  {
    InitCard(newCard, _newCard);
    InitCard(oldCard, _oldCard);
  }

  /// <summary>
  /// Each slot must contain both views. Loot that is neither a passive card nor a power card leaves
  /// the slot unchanged.
  /// </summary>
  private void InitCard(LootItem card, GameObject go)
  {
    if (card is PassiveCard)
    {
      HUDPassiveCardBoostPack powerCard = go.GetComponentInChildren<HUDPassiveCardBoostPack>();
      NGUITools.SetActive(go.GetComponentInChildren<HUDPowerCardBoostPack>().gameObject, false);
      powerCard.SetCard((card as PassiveCard));
    }
    else if (card is PowerCard)
    {
      HUDPowerCardBoostPack powerCard = go.GetComponentInChildren<HUDPowerCardBoostPack>();
      NGUITools.SetActive(go.GetComponentInChildren<HUDPassiveCardBoostPack>().gameObject, false);
      powerCard.SetCard((card as PowerCard));
    }
  }
}
