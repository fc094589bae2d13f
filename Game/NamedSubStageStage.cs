/*
 * Stage that shows exactly one child at a time, chosen by name. Init builds a name lookup from the
 * serialized list and skips, with an error, any duplicate name or null stage. Entering starts the
 * child at _firstStageIndex, and GoToStage leaves the current child and enters the named one.
 * Leaving leaves whichever child is current and forgets it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NamedSubStageStage : AbstractStage
{
	[System.Serializable]
	private class NamedStage
	{
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public AbstractStage Stage
		{
			get
			{
				return _stage;
			}
		}

		[SerializeField]
		private AbstractStage _stage;
		[SerializeField]
		private string _name = "stageName";
	}

	[SerializeField]
	private int				_firstStageIndex = 0;
	[SerializeField]
	private List<NamedStage> _subStages = new List<NamedStage>();	
	private Dictionary<string, AbstractStage> _subStagesByName = new Dictionary<string, AbstractStage>();

	private AbstractStage	_currentStage = null;

	protected override void OnInit()
	{
		foreach (NamedStage namedStage in _subStages)
		{
			if (_subStagesByName.ContainsKey(namedStage.Name))
			{
				ValbezoDebug.LogError("[NamedSubStageStage] There is already a stage named " + namedStage.Name);
				continue;
			}
			
			if (namedStage.Stage == null)
			{
				ValbezoDebug.LogError("[NamedSubStageStage] Stage named " + namedStage.Name + " is null.");
				continue;
			}
			
			namedStage.Stage.Init(this);
			_subStagesByName.Add(namedStage.Name, namedStage.Stage);
		}
	}

	protected override void OnEnterStage()
	{
		// _firstStageIndex indexes the serialized list, not the name lookup, so an index past its
		// end throws ArgumentOutOfRangeException.
		_currentStage = _subStages[_firstStageIndex].Stage;
		_currentStage.EnterStage();
	}
	
	protected override void OnLeaveStage ()
	{
		_currentStage.LeaveStage();
		_currentStage = null;
	}

	public void GoToStage(string name)
	{
		if (!Active)
		{
			ValbezoDebug.LogError("[NamedSubStageStage] Stage is not actif yet!");
			return;
		}

		if (!_subStagesByName.ContainsKey(name))
		{
			ValbezoDebug.LogError("[NamedSubStageStage] There is no sub-stage named " + name);
			return;
		}
		
		// Going to the current child's own name leaves it and enters it again, which replays its
		// transitions.
		_currentStage.LeaveStage();
		_currentStage = _subStagesByName[name];
		_currentStage.EnterStage();
	}

	public bool ContainsName(string name)
	{
		return _subStagesByName.ContainsKey(name);
	}
}
