// Stand-in for NGUI's UIFont: the bitmap font a label uses; a plain holder here (no glyph data).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
