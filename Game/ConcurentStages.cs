/*
 * Composite stage that passes Init, enter and leave to every listed child in list order, making
 * itself each child's parent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage that execute all defined sub-stage concurently.
/// 
/// When this stage enter, it enters all its sub-stages.
/// 
/// When this stage leaves, it leaves all its sub-stages.
/// </summary>
public class ConcurentStages : AbstractStage
{
	[SerializeField]
	private List<AbstractStage> _concurrentStages = new List<AbstractStage>();
	
	protected override void OnInit()
	{
		foreach (AbstractStage stage in _concurrentStages)
		{
			stage.Init(this);
		}
	}
	
	protected override void OnEnterStage()
	{			
		foreach (AbstractStage stage in _concurrentStages)
		{
			stage.EnterStage();
		}
	}
	
	protected override void OnLeaveStage()
	{
		// Children are left in the same order they entered, not reversed; an empty list makes
		// every call do nothing.
		foreach (AbstractStage stage in _concurrentStages)
		{
			stage.LeaveStage();
		}
	}
}
