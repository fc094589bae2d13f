/*
 * A tutorial popup that adds nothing to the base behaviour.
 */
using UnityEngine;

public class PopupTutoText : PopupTuto
{
    
}
