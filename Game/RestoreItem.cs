/*
 * Asks the shop to restore non-consumable purchases when OK is clicked.
 */
using UnityEngine;

public class RestoreItem : MonoBehaviour
{
  void OnCLickOK()
  {
    Valbezo.Shop.Instance.RestoreNonConsumable();
  }
}
