/*
 * NGUI click handler that switches to a sibling stage: it takes the NamedSubStageStage that
 * parents the configured menu, sets the chosen transition and asks that parent to go to the named
 * stage.
 */
using UnityEngine;

public class ButtonMenuTransition : MonoBehaviour
{
	[SerializeField]
	private MenuStage _currentStage;
	[SerializeField]
	private string _nextStageName = string.Empty;
	[SerializeField]
	private MenuTransitionManager.EMenuTransition _transition = MenuTransitionManager.EMenuTransition.IMMEDIATE;

	private void OnClick()
	{
		if (_currentStage == null)
		{
			ValbezoDebug.LogError("[ButtonMenuTransition] wrongly configured.");
			return;
		}

		NamedSubStageStage namedSubStageStage = _currentStage.ParentStage as NamedSubStageStage;
		if (namedSubStageStage == null)
		{
			ValbezoDebug.LogError("[ButtonMenuTransition] Is meant to be used within a namedSubstage.");
			return;
		}

		// The transition is set first, so the leave and enter run by GoToStage use it.
		MenuTransitionManager.Instance.SetTransition(_transition);
		namedSubStageStage.GoToStage(_nextStageName);
	}
}
