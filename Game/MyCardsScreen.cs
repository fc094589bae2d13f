/*
 * Lists the player's reusable power and passive cards in a scrollable grid. When the screen
 * switches in, onSwitchMiddle fetches both card lists from CavemenSingleton.PlayerCardManager and
 * drops unique-use cards. It then sorts each list and adds one prefab view per card under
 * _gridPannel, power cards first. Every view is made draggable and bound to the screen's
 * UIDraggablePanel before the grid is laid out again. onSwitchFinishExit destroys all the card
 * views, so each visit rebuilds the grid from current data.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyCardsScreen : MonoBehaviour
{
    // Inspector
    [SerializeField]
    private UIGrid _gridPannel = null;

    [SerializeField]
    private GameObject _powerCardPrefab = null;

    [SerializeField]
    private GameObject _passiveCardPrefab = null;

    // local
    List<PassiveCard> _passiveCards = new List<PassiveCard>();

    List<PowerCard> _powerCards = new List<PowerCard>();

    void onSwitchFinishExit()
    {
        // clear the panel
        foreach (HUDPowerCardView old in GetComponentsInChildren<HUDPowerCardView>())
        {
            // Without this cleanup, the next onSwitchMiddle would add a second set of views to the
            // grid.
            Destroy(old.gameObject);
        }
        foreach (HUDPassiveCardView old in GetComponentsInChildren<HUDPassiveCardView>())
        {
            Destroy(old.gameObject);
        }
    }

    void onSwitchMiddle()
    {
        // Filtering returns new lists, so sorting them does not reorder PlayerCardManager's own
        // lists.
        _powerCards = GetPowerCardWithoutUniqueUse(CavemenSingleton.PlayerCardManager.GetPowerCards());
        _passiveCards = GetPowerCardWithoutUniqueUse(CavemenSingleton.PlayerCardManager.GetPassiveCards());

        SortPowerCard();
        SortPassiveCard();

        foreach (PowerCard card in _powerCards)
        {
            GameObject obj = NGUITools.AddChild(_gridPannel.gameObject, _powerCardPrefab.gameObject);
            HUDPowerCardView view = obj.GetComponent<HUDPowerCardView>();
            // InitItem adds UIDragPanelContents to each view, so the binding loop below finds it.
            InitItem(view.gameObject);
            view.SetCard(card);
        }

        foreach (PassiveCard card in _passiveCards)
        {
            GameObject obj = NGUITools.AddChild(_gridPannel.gameObject, _passiveCardPrefab.gameObject);
            HUDPassiveCardView view = obj.GetComponent<HUDPassiveCardView>();
            InitItem(view.gameObject);
            view.SetCard(card);
        }

        // Bind panel within the panel
        UIDraggablePanel slidingPanel = GetComponentInChildren<UIDraggablePanel>();
        foreach (UIDragPanelContents draggableContent in GetComponentsInChildren<UIDragPanelContents>())
        {
            draggableContent.draggablePanel = slidingPanel;
        }

        // The grid is repositioned last, after all children exist, so it lays out the full set.
        _gridPannel.Reposition();
    }

    /// <summary>
    /// Builds a new list holding only the cards whose UniqueUse is false, in their original order;
    /// the input list is not changed.
    /// </summary>
    List<PowerCard> GetPowerCardWithoutUniqueUse(List<PowerCard> powerCardsList)
    {
        List<PowerCard> listPowerCardsFinal = new List<PowerCard>();

        foreach (PowerCard item in powerCardsList)
        {
            if (!item.UniqueUse)
            {
                listPowerCardsFinal.Add(item);
            }
        }

        return listPowerCardsFinal;
    }

    /// <summary>
    /// The passive card overload works the same way.
    /// </summary>
    List<PassiveCard> GetPowerCardWithoutUniqueUse(List<PassiveCard> passiveCardsList)
    {
        List<PassiveCard> listPassiveCardsFinal = new List<PassiveCard>();

        foreach (PassiveCard item in passiveCardsList)
        {
            if (!item.UniqueUse)
            {
                listPassiveCardsFinal.Add(item);
            }
        }

        return listPassiveCardsFinal;
    }

    void SortPowerCard()
    {
        // Orders by higher Strength first, then higher Rarity, then lower EffectType, then lower
        // ProjectileType. For example, strengths 5 and 3 put the 5 first. With equal strength,
        // rarity 2 comes before rarity 1, and with both equal, effect type 0 comes before 1.
        _powerCards.Sort(delegate(PowerCard x, PowerCard y)
            {
                int compRes = x.Strength.CompareTo(y.Strength);

                switch (compRes)
                {
                    case 1:
                        return -1;
                    case 0:
                        int rarityCompare = ((int)x.Rarity).CompareTo((int)y.Rarity);
                        switch (rarityCompare)
                        {
                            case 1:
                                return -1;
                            case 0:
                                {
                                    int effectTypeCompare = ((int)x.EffectType).CompareTo((int)y.EffectType);
                                    switch (effectTypeCompare)
                                    {
                                        case -1:
                                            return -1;
                                        case 0:
                                            int projectileCompare = ((int)x.ProjectileType).CompareTo((int)y.ProjectileType);
                                            switch (projectileCompare)
                                            {
                                                case -1:
                                                    return -1;
                                                case 0:
                                                    return 0;
                                                default:
                                                    return 1;
                                            }
                                        default:
                                            return 1;
                                    }
                                }
                            default:
                                return 1;
                        }
                    default:
                        return 1;
                }
            });
    }

    void SortPassiveCard()
    {
        // Orders by higher Strength first, then higher Rarity, then lower PassiveEffect value.
        _passiveCards.Sort(delegate(PassiveCard x, PassiveCard y)
            {
                int compRes = x.Strength.CompareTo(y.Strength);

                switch (compRes)
                {
                    case 1:
                        return -1;
                    case 0:
                        int rarityCompare = ((int)x.Rarity).CompareTo((int)y.Rarity);
                        switch (rarityCompare)
                        {
                            case 1:
                                return -1;
                            case 0:
                                {
                                    int effectTypeCompare = ((int)x.PassiveEffect).CompareTo((int)y.PassiveEffect);
                                    switch (effectTypeCompare)
                                    {
                                        case -1:
                                            return -1;
                                        case 0:
                                            return 0;
                                        default:
                                            return 1;
                                    }
                                }
                            default:
                                return 1;
                        }
                    default:
                        return 1;
                }
            });
    }

    void InitItem(GameObject go)
    {
        go.AddComponent<UIDragPanelContents>();
        go.transform.localPosition = new Vector3(0, 0, 0);
        // The views are scaled to 1.45 of the prefab size in x and y, with z left at 1.
        go.transform.localScale = new Vector3(1.45f, 1.45f, 1f);
    }
}
