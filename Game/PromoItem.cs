/*
 * Builds one promotional offer panel from a shop entry. PromoInfo.FromShopEntryName reads the
 * entry's tags into localisation keys, font sizes and extra sprite descriptions. Init then applies
 * that data to named child labels, adds the extra sprites from loaded atlases, and passes the
 * quantity and entry name to each price widget in the serialized list. Set Quantity before calling
 * Init, because Init reads it both to pick the title format and to pass it on to the price
 * widgets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class PromoItem : MonoBehaviour
{
    /// <summary>
    /// Price widgets that Init updates with this item's quantity and entry name. Null slots in the
    /// list are skipped.
    /// </summary>
    [SerializeField]
    List<SerializedPriceEntry> entries = new List<SerializedPriceEntry>();

    /// <summary>
    /// Default is 1. Any value above 1 switches the title to the "name xN" form in Init.
    /// </summary>
    [SerializeField]
    int _quantity = 1;
    public int Quantity
    {
        get { return _quantity; ; }
        set { _quantity = value; }
    }

    public partial class SpriteInfo
    {
        public string atlasName;
        public string spriteName;
        public Vector3 localPosition;
        public Vector3 localEulerRotation;
        public Vector3 localScale;
        public int spriteDepth;
        /// <summary>
        /// Parses five semicolon-separated fields. The first is an atlas name and a sprite name
        /// joined by a dot. The next three are vectors read by Vector3FromString for position,
        /// Euler rotation and scale. The last is an integer depth. Any malformed field logs an
        /// error and returns null, and FromShopEntryName drops null results.
        /// </summary>
        public static SpriteInfo FromTag(string tag)
        {
            string[] tagElements = tag.Split(';');
            if (tagElements.Length != 5)
            {
                ValbezoDebug.LogError("[PromoItem] There is not 5 \";\"-separated elements in the \"OffersMenuSprite\" tag!");
    
                return null;
            }
            // Exactly one dot is accepted, so a sprite name that itself contains a dot fails here.
            string[] spriteNames = tagElements[0].Split('.');
            if (spriteNames.Length != 2)
            {
                ValbezoDebug.LogError("[PromoItem] Could not find both the atlas name and the sprite name in the \"OffersMenuSprite\" tag!");
    
                return null;
            }

            Vector3[] finalTransform = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                // Offset i + 1 maps fields 1, 2 and 3 to finalTransform[0..2], which are position,
                // rotation and scale.
                if (!Vector3FromString(tagElements[i + 1], out finalTransform[i]))
                {
                    ValbezoDebug.LogError("[PromoItem] One of the Vector's transform in the \"OffersMenuSprite\" tag is non parsable!");
        
                    return null;
                }
            }

            int finalSpriteDepth;
            if (!Int32.TryParse(tagElements[4], out finalSpriteDepth))
            {
                ValbezoDebug.LogError("[PromoItem] Sprite Depth in the \"OffersMenuSprite\" tag is non parsable!");
        
                return null;
            }

            return new SpriteInfo { atlasName = spriteNames[0], spriteName = spriteNames[1], localPosition = finalTransform[0], localEulerRotation = finalTransform[1], localScale = finalTransform[2], spriteDepth = finalSpriteDepth };
        }
    }
    public class LabelInfo
    {
        public string keyLoc;
        public float fontSize;
        public LabelInfo(string keyLoc, float fontSize)
        {
            this.keyLoc = keyLoc;
            this.fontSize = fontSize;
        }
    }
    public class PromoInfo
    {
        public string shopEntryName;

        public LabelInfo title;
        public LabelInfo subtitle;
        public LabelInfo description;

        public List<SpriteInfo> additionalSprites = new List<SpriteInfo>();

        /// <summary>
        /// Label keys are always the entry name plus a suffix, so "Pack" gives "Pack_Title",
        /// "Pack_SubTitle" and "Pack_Desc". If the entry is not found, the keys are still built,
        /// every size is -1 and no sprites are added.
        /// </summary>
        public static PromoInfo FromShopEntryName(string shopEntryName)
        {
            PromoInfo promoInfo = new PromoInfo();
            promoInfo.shopEntryName = shopEntryName;

            Valbezo.ShopEntry entry = Valbezo.Shop.Instance.GetShopEntry(shopEntryName);
            if (entry != null)
            {
                float fontSize;
                // A failed TryParse leaves fontSize at 0, and 0 would hide the label in
                // InitLabelFontScale. Each failure therefore resets it to -1, which means default.
                // Sizes are parsed with the invariant culture, so "1.5" reads the same on every
                // device locale.
                if (!entry.HasTag("TitleFontSize") || !float.TryParse(entry.GetTagValue("TitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
                    fontSize = -1f;
                promoInfo.title = new LabelInfo(shopEntryName + "_Title", fontSize);
                if (!entry.HasTag("SubTitleFontSize") || !float.TryParse(entry.GetTagValue("SubTitleFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
                    fontSize = -1f;
                promoInfo.subtitle = new LabelInfo(shopEntryName + "_SubTitle", fontSize);
                if (!entry.HasTag("DescFontSize") || !float.TryParse(entry.GetTagValue("DescFontSize"), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fontSize))
                    fontSize = -1f;
                promoInfo.description = new LabelInfo(shopEntryName + "_Desc", fontSize);

                // Every tag whose name starts with the prefix adds a sprite, for example
                // "OffersMenuSprite1" and "OffersMenuSprite2". The sprite data comes from each
                // tag's value, not its name.
                IEnumerable<string> spriteTags = entry.Tags.Where(tag => tag.StartsWith("OffersMenuSprite"));
                foreach (string spriteTag in spriteTags)
                {
                    SpriteInfo spriteInfo = SpriteInfo.FromTag(entry.GetTagValue(spriteTag));
                    if (spriteInfo != null)
                        promoInfo.additionalSprites.Add(spriteInfo);
                }
            }
            else
            {
                promoInfo.title = new LabelInfo(shopEntryName + "_Title", -1f);
                promoInfo.subtitle = new LabelInfo(shopEntryName + "_SubTitle", -1f);
                promoInfo.description = new LabelInfo(shopEntryName + "_Desc", -1f);
            }

            return promoInfo;
        }
    }

    /// <summary>
    /// Only direct children are searched, plus the children of a child named "Tween", where a
    /// description label may also sit. Each label is matched by exact name and must carry a
    /// UILabel. The page label reads "page/totalPage", for example "2/5".
    /// </summary>
    public void Init(int page, int totalPage, PromoInfo info)
    {
        foreach (Transform t in transform)
        {
            if (t.name == "Tween")
            {
                foreach (Transform tt in t.transform)
                {
                    if (tt.name == "Label_Desc" && tt.GetComponent<UILabel>() != null)
                    {
                        InitLabel(tt, info.description);
                    }
                }
            }

            if (t.name == "Label_Page" && t.GetComponent<UILabel>() != null)
                t.GetComponent<UILabel>().text = page.ToString() + "/" + totalPage.ToString();
            else if (t.name == "Label_Desc" && t.GetComponent<UILabel>() != null)
                InitLabel(t, info.description);
            else if (t.name == "Label_Title" && t.GetComponent<UILabel>() != null)
            {
                if (_quantity > 1)
                    InitLabelTitleConsum(t, info.title);
                else
                    InitLabel(t, info.title);
            }
            else if (t.name == "Label_SubTitle" && t.GetComponent<UILabel>() != null)
                InitLabel(t, info.subtitle);
        }

        // FindObjectsOfTypeAll also returns loaded assets that are not in the scene. The first
        // atlas whose name matches is used.
        UIAtlas[] allAtlas = (UIAtlas[]) Resources.FindObjectsOfTypeAll(typeof(UIAtlas));
        foreach (SpriteInfo spriteInfo in info.additionalSprites)
        {
            UIAtlas atlas = allAtlas.FirstOrDefault(a => a.name == spriteInfo.atlasName);
            UISprite addSprite = NGUITools.AddSprite(gameObject, atlas, spriteInfo.spriteName);
            addSprite.transform.localPosition = spriteInfo.localPosition;
            addSprite.transform.localRotation = Quaternion.Euler(spriteInfo.localEulerRotation);
            addSprite.transform.localScale = spriteInfo.localScale;
            addSprite.depth = spriteInfo.spriteDepth;
        }

        // The Quantity setter runs before ShopEntryName. Each setter refreshes the widget if it
        // has already started.
        foreach(var entry in entries)
        {
            if(entry != null)
            {
                entry.Quantity = _quantity;
                entry.ShopEntryName = info.shopEntryName;
            }
        }
    }

    /// <summary>
    /// KeyLoc is cleared so the localisation component does not overwrite the composed text. For a
    /// localised title "Gems" and quantity 3, the label shows "Gems x3".
    /// </summary>
    void InitLabelTitleConsum(Transform t, LabelInfo labelInfo)
    {
        t.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
        string prefix = ValbezoLocManager.GetLocalisation(labelInfo.keyLoc) + " x" + _quantity.ToString();
        t.GetComponent<UILabel>().text = prefix;
        InitLabelFontScale(t, labelInfo);
    }

    void InitLabel(Transform t, LabelInfo labelInfo)
    {
        t.GetComponent<UILabelValbezo>().KeyLoc = labelInfo.keyLoc;
        InitLabelFontScale(t, labelInfo);
    }

    /// <summary>
    /// A positive size scales the label on x and y. Exactly 0 hides the label. A negative size, -1
    /// by default, reactivates the label and leaves its scale as it is.
    /// </summary>
    void InitLabelFontScale(Transform t, LabelInfo labelInfo)
    {
        if (labelInfo.fontSize > 0f)
            t.localScale = new Vector3(labelInfo.fontSize, labelInfo.fontSize, 1f);
        else if (labelInfo.fontSize == 0f)
            t.gameObject.SetActive(false);
        else
        {
            //Default behaviour...
            t.gameObject.SetActive(true);
        }
    }
}
