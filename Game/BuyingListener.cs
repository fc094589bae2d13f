/*
 * Base for Unity components that get told when a shop entry has been bought.
 */
using UnityEngine;

public abstract class BuyingListener : MonoBehaviour
{
    public abstract void OnBuySuccess(Valbezo.ShopEntry entry);
}
