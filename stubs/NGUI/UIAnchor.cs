// Stand-in for NGUI's UIAnchor: marks a UI object anchored to a side of the screen; a plain holder here.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
