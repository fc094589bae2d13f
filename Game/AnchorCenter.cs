/*
 * Marks the NGUI anchor at the centre of the screen. Popups and floating texts asked for without a
 * parent are put under it (NotificationsManager finds it with FindObjectOfType).
 */
using UnityEngine;

public class AnchorCenter : MonoBehaviour
{
}
