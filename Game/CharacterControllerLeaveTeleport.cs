/*
 * A controller with no behaviour: OnEnable and the pause hooks are empty, and Update returns
 * without acting.
 */
using UnityEngine;
using System;

public class CharacterControllerLeaveTeleport : AbstractCharacterController
{
	public Type previousState;
	void OnEnable()
	{
	}
	
	void Update()
	{
		if(InGameScene.Paused)
			return;
	}
	
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
}
