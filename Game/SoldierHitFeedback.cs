/*
 * Holds one public GameObject reference, bones, with no behaviour of its own.
 */
using UnityEngine;

public class SoldierHitFeedback : MonoBehaviour
{
    public GameObject bones;
}
