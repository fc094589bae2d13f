/*
 * Adds a component-menu entry under CavemanGUI/Interaction for a UIButton with no behaviour of its
 * own.
 */
using UnityEngine;

[AddComponentMenu("CavemanGUI/Interaction/CardButton")]
public class CardButton : UIButton 
{
	void Start () 
	{
	}

	void Update () 
	{
	}
}
