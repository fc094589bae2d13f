// Stand-in for NGUI's UIAtlas: the sprite sheet that sprites name; a plain holder here (no texture data).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
