using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;

public abstract class TokenManagerFloat : MonoBehaviour
{
	// Increasing levels from most to less recent.
	[SerializeField] private List<Single> _tokenSettings;
    [SerializeField] private Single _tokenIncrease;
    [SerializeField] private Int32 _maxTokenLevel = 6;
    [SerializeField] private Boolean _lootTokenFromLevel0;
    protected abstract String TokenLevelShopEntry { get; }


    private Int32 _tokenLevel = -1;
    public Int32 TokenLevel
    {
        get
        {
            if (_tokenLevel == -1)
            {
                RetrieveTokenLevelFromShop();
            }
            return _tokenLevel;
        }
    }


    private void RetrieveTokenLevelFromShop()
    {
        for (Int32 i = 1; i <= _maxTokenLevel; ++i)
        {
            GameItem currentGameItem = Shop.Instance.GetGameItem(TokenLevelShopEntry + i);
            if (currentGameItem != null && currentGameItem.IsOwned)
            {
                _tokenLevel = i;
                // Dont stop on first found, to take the highest.
            }
        }

        if (_tokenLevel == -1)
        {
            _tokenLevel = 0;
        }
    }

    public bool CanLootToken()
    {
        return _lootTokenFromLevel0 ? true : TokenLevel > 0;
    }

    public Single TokenValue
    {
        get
        {
            Int32 level = TokenLevel;
            if (!_lootTokenFromLevel0 && level == 0)
            {
                return 0f;
            }
            
            // If starting from level 1, then after shop upgrade level 1 we need to loot level 1 food.
            // So we need to remove 1.
            Int32 lootOffset = _lootTokenFromLevel0 ? 0 : 1;

            Int32 actualLevel = level - lootOffset; // Offseted level for the size of our list.
            if (actualLevel < _tokenSettings.Count)
            {
                return _tokenSettings[actualLevel];
            }

            Single firstValue = 0;
            Int32 firstLevel = actualLevel;
            if (_tokenSettings.Count > 0)
            {
                firstValue = _tokenSettings[_tokenSettings.Count - 1];
                firstLevel = actualLevel - (_tokenSettings.Count - 1);
            }

            return firstValue + ( firstLevel * _tokenIncrease );
        }
    }
}
