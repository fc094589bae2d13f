using UnityEngine;
using System.Globalization;

public partial class PromoItem
{
    public partial class SpriteInfo
    {
        /// <summary>
        /// Reads a vector written as Unity writes one, "(x, y, z)" (the parentheses may be left
        /// out), with '.' as the decimal point. False when the text is not three numbers.
        /// </summary>
        internal static bool Vector3FromString(string s, out Vector3 v)
        {
            v = Vector3.zero;
            if (s == null)
            {
                return false;
            }

            string trimmed = s.Trim();
            if (trimmed.StartsWith("(") && trimmed.EndsWith(")"))
            {
                trimmed = trimmed.Substring(1, trimmed.Length - 2);
            }

            string[] components = trimmed.Split(',');
            if (components.Length != 3)
            {
                return false;
            }

            float x, y, z;
            if (!float.TryParse(components[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                || !float.TryParse(components[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                || !float.TryParse(components[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                return false;
            }

            v = new Vector3(x, y, z);
            return true;
        }
    }
}
