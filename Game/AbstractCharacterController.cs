/*
 * Base for a character's controllers. On Awake it caches the sibling Character, subscribes OnPause
 * and OnResume to the in-game pause and resume events and subscribes to the exit-scene event, then
 * runs the subclass's SpecificAwake. OnStartExitScene unsubscribes when the scene starts to exit;
 * OnDestroy repeats it only if that never ran, then calls SpecificDestroy.
 */
using UnityEngine;

public abstract class AbstractCharacterController : MonoBehaviour
{
	public abstract void SpecificOnPause();
	public abstract void SpecificOnResume();
	private Character _character;
	private bool _registeredOnExitScene = false;

	public Character Character { get { return _character; } }

	private void OnDestroy()
	{
		if (_registeredOnExitScene)
		{
			OnStartExitScene();
		}
		SpecificDestroy();
	}

	private void Awake()
	{
		_character = GetComponent<Character>();
		CavemenSingleton.InGameFlow.PauseEvent += OnPause;
		CavemenSingleton.InGameFlow.ResumeEvent += OnResume;
		CavemenSingleton.MenuFlow.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
		SpecificAwake();
	}

	private void OnStartExitScene()
	{
		CavemenSingleton.InGameFlow.PauseEvent -= OnPause;
		CavemenSingleton.InGameFlow.ResumeEvent -= OnResume;
		CavemenSingleton.MenuFlow.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}

	protected virtual void SpecificAwake() { }
	protected virtual void SpecificDestroy() { }

	public void OnPause() { SpecificOnPause(); }
	public void OnResume() { SpecificOnResume(); }
}
