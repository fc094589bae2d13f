using UnityEngine;

public partial class PopupTutoSprite
{
    public partial class SpriteInfo
    {
        /// <summary>
        /// Reads a vector written as Unity writes one, "(x, y, z)", as the promo sprites do.
        /// </summary>
        private static bool Vector3FromString(string s, out Vector3 v)
        {
            return PromoItem.SpriteInfo.Vector3FromString(s, out v);
        }
    }
}
