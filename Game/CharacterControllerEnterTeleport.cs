/*
 * Controller holding a previousState type; its enable, update and pause hooks do no work beyond
 * the pause check.
 */
using UnityEngine;

public class CharacterControllerEnterTeleport : AbstractCharacterController {

	public System.Type previousState;

	private void OnEnable()
	{

	}

	private void Update()
	{
		if (InGameScene.Paused)
			return;
	}
	public override void SpecificOnPause() {}
	public override void SpecificOnResume() {}
}
