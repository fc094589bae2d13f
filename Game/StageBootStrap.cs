/*
 * On Start, initializes the configured root stage with no parent and then enters it, which
 * cascades down through its child stages.
 */
using UnityEngine;

/// <summary>
/// Attach this script to a game object, and select another game
/// object with a script that derive from AbstractStage as the root stage.
/// This will boot strap the stage sub-system.
/// </summary>
public class StageBootStrap : MonoBehaviour
{
	[SerializeField]
	private AbstractStage _rootStage;

	private void Start()
	{
		_rootStage.Init(null);
		_rootStage.EnterStage();
	}
}
