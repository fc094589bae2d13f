/*
 * Adds input-filtered sprites and loot-card previews to a tutorial popup. SpriteInfo.FromTag
 * parses a tag string into sprite settings, and ExtraInitPopup adds the sprites that match the
 * current input type, tracking them in _sprites. InstantiateAllCards must run before FillCards or
 * ExtraOnFinish: it builds ten row cards keyed "Card0" to "Card9" plus one single card, all
 * hidden. ExtraOnFinish destroys the added sprites and hides every card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class PopupTutoSprite : PopupTuto
{
    /// <summary>
    /// Caches each card's root object and its two views, which are looked up once at instantiation.
    /// </summary>
    private class CardGameObjectData
    {
        public GameObject CardGameObject;
        public HUDPowerCardView PowerCardView;
        public HUDPassiveCardView PassiveCardView;
    }

    public partial class SpriteInfo
	{
	    public enum TypeInput : int
		{
			Mouse,
			Touch,
			All
		};

	    public string      atlasName;
	    public string      spriteName;
	    public Vector3     localPosition;
	    public Vector3     localEulerRotation;
	    public Vector3     localScale;
		public int 		   spriteDepth;
		public TypeInput   typeInput;

		/// <summary>
		/// The expected format is "atlas.sprite;position;rotation;scale;depth;input", and any
		/// malformed part logs an error and returns null. The input part is matched
		/// case-sensitively: "MOUSE" and "TOUCH" select those types, and anything else selects All.
		/// </summary>
		public static SpriteInfo FromTag(string tag)
		{
			string[] elements = tag.Split(';');

			if (elements.Length != 6)
			{
				ValbezoDebug.LogError("[PromoItem] There is not 6 \";\"-separated elements in the \"OffersMenuSprite\" tag!");
				return null;
			}

			string[] container = elements[0].Split('.');
			
			if (container.Length != 2)
			{
				ValbezoDebug.LogError("[PromoItem] Could not find both the atlas name and the sprite name in the \"OffersMenuSprite\" tag!");
				return null;
			}

			Vector3[] vectors = new Vector3[3];
			for (int i = 0; i < 3; i++)
			{
				if (!Vector3FromString(elements[i + 1], out vectors[i]))
				{
					ValbezoDebug.LogError("[PromoItem] One of the Vector's transform in the \"OffersMenuSprite\" tag is non parsable!");
					return null;
				}
			}

			int spriteDepth;
			if (!int.TryParse(elements[4], out spriteDepth))
			{
				ValbezoDebug.LogError("[PromoItem] Sprite Depth in the \"OffersMenuSprite\" tag is non parsable!");
				return null;
			}

			TypeInput typeInput;
			if (elements[5].Equals("MOUSE"))
			{
			    typeInput = TypeInput.Mouse;
			}
			else if (elements[5].Equals("TOUCH"))
			{
			    typeInput = TypeInput.Touch;
			}
			else
			{
			    typeInput = TypeInput.All;
			}

			return new SpriteInfo()
		    {
                atlasName = container[0],
			    spriteName = container[1],
			    localPosition = vectors[0],
		        localEulerRotation = vectors[1],
		        localScale = vectors[2],
				spriteDepth = spriteDepth,
				typeInput = typeInput
		    };
		}
	}

    [SerializeField] private UIAtlas  _atlas;
    [SerializeField] private GameObject _cardGO;
    [SerializeField] private Transform _cardTransform;
    [SerializeField] private Transform _cardAloneTransform;

    private CardGameObjectData _cardAlone;
    private Dictionary<string, CardGameObjectData> _cardsGO = new Dictionary<string, CardGameObjectData>();
    private List<UISprite> _sprites = new List<UISprite>();



    public void InstantiateAllCards()
    {
        // Each card index sets both its x offset and its depth bump in InitCard.
        for (int i = 0; i < 10 ; i++)
        {
            InstantiateOneCard("Card" + i.ToString(), _cardGO, i);
        }
        InstantiateSimpleCard();
    }

    private void InstantiateOneCard(string name, GameObject meshChar, int pos)
    {
        GameObject card = Instantiate(meshChar) as GameObject;
        CardGameObjectData data = InitCard(card, _cardTransform, pos);
        _cardsGO.Add(name, data);
    }

    private void InstantiateSimpleCard()
    {
        GameObject card = Instantiate(_cardGO) as GameObject;
        _cardAlone = InitCard(card, _cardAloneTransform, 0);
    }

    private CardGameObjectData InitCard(GameObject go, Transform t, int posX)
    {
        CardGameObjectData res = new CardGameObjectData();
        res.CardGameObject = go;
        res.PowerCardView =  go.GetComponentInChildren<HUDPowerCardView>();
        res.PassiveCardView = go.GetComponentInChildren<HUDPassiveCardView>();
        go.transform.parent = t;
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        // Cards are spaced 45 units apart. For example, index 3 sits at x = 135 and its sprites
        // are raised by 30 depth.
        go.transform.localPosition = new Vector3(posX * 45, 0, 0);
        ChangeDepthOrder(go, posX);
        go.SetActive(false);
        return res;
    }

    /// <summary>
    /// Walks only the grandchildren and expects each of them to carry a UISprite.
    /// </summary>
    private void ChangeDepthOrder(GameObject go, int pos)
    {
        foreach (Transform child in go.transform)
        {
            foreach (Transform grandChild in child.transform)
            {
                UISprite sprite = grandChild.gameObject.GetComponent<UISprite>();
                sprite.depth = sprite.depth + (pos * 10);
            }
        }
    }

    protected override void ExtraInitPopup(IPopupTuto tuto)
	{
		foreach (SpriteInfo su in tuto.AdditionalSprites)
		{
			// A sprite is added when its type matches the current input, or when its type is All.
			if ((InputStateMachine.CurrentInputType == InputStateMachine.EInputType.MOUSE && su.typeInput == SpriteInfo.TypeInput.Mouse) ||
			    (InputStateMachine.CurrentInputType == InputStateMachine.EInputType.TOUCH && su.typeInput == SpriteInfo.TypeInput.Touch) ||
			     su.typeInput == SpriteInfo.TypeInput.All)
			{
				UISprite sprite = NGUITools.AddSprite(gameObject, _atlas, su.spriteName);

                // The sprite is tracked here so that ExtraOnFinish can destroy it.
                _sprites.Add(sprite);
				sprite.transform.localPosition = su.localPosition;
				sprite.transform.localRotation = Quaternion.Euler(su.localEulerRotation);
				sprite.transform.localScale = su.localScale;
                sprite.depth = su.spriteDepth;
			}
		}
	}

	protected override void ExtraOnFinish()
	{
		foreach (UISprite sprite in _sprites)
		{
			Destroy(sprite.gameObject);
		}

		_sprites.RemoveRange(0, _sprites.Count);

		foreach (CardGameObjectData data in _cardsGO.Values)
		{
			GameObject card = data.CardGameObject;
			card.SetActive(false);
		}
		_cardAlone.CardGameObject.SetActive(false);
	}

    public void FillCards(List<LootItem> cards)
    {
        if (cards.Count > _cardsGO.Count)
        {
            Debug.LogError("[PopupTutoSprite] Too many cards to display, only "+ _cardsGO.Count +" possible !");
        }

        // A single card goes to the dedicated card. Any other count, including zero, uses the row.
        if (cards.Count == 1)
        {
            FillOneCard(cards[0], _cardAlone); 
        }
        else
        {
            // Centres the row with integer math. For 4 cards, -(180)/2 + 12 = -78; for 3 cards,
            // -(135)/2 truncates to -67, which gives -55.
            _cardTransform.localPosition = new Vector3((-(cards.Count * 45)/2)+12, _cardTransform.localPosition.y, _cardTransform.localPosition.z);
            // With more than ten cards, an error is logged and only the first ten are shown.
            for (int i = 0; i < cards.Count && i < _cardsGO.Count; i++)
            {
                FillOneCard(cards[i], _cardsGO["Card" + i.ToString()]);
            }
        }
    }

    /// <summary>
    /// The view that matches the card type is filled and shown, and the other view is hidden. Other
    /// loot types only activate the card.
    /// </summary>
    private void FillOneCard(LootItem card, CardGameObjectData data)
    {
        GameObject tmp = data.CardGameObject;
        tmp.SetActive(true);

        if (card is PassiveCard)
        {
            data.PassiveCardView.SetCard(card as PassiveCard);
            data.PassiveCardView.gameObject.SetActive(true);
            data.PowerCardView.gameObject.SetActive(false);
        }
        else if (card is PowerCard)
        {  
            data.PowerCardView.SetCard(card as PowerCard);
            data.PowerCardView.gameObject.SetActive(true);
            data.PassiveCardView.gameObject.SetActive(false);
        }
    }
}
