/*
 * Base for a tree of stages: each stage records its parent once in Init, then alternates between
 * EnterStage and LeaveStage. Guards log an error and do nothing on a repeated Init, on a second
 * enter, or on a leave while inactive. Subclasses override the OnInit, OnEnterStage and
 * OnLeaveStage hooks to drive their child stages. Outside listeners subscribe to the enter and
 * leave events, which fire after the hook has run.
 */
using UnityEngine;

/// <summary>
/// An abstract class used to create Stages.
/// </summary>
public abstract class AbstractStage : MonoBehaviour
{
	//
	// events
	//

	public event System.Action onEnterStageEvent;
	public event System.Action onLeaveStageEvent;

	/// <summary>
	/// The parent stage, null if this stage is a root stage.
	/// </summary>
	public AbstractStage ParentStage
	{
		get
		{
			return _parentStage;
		}
	}

	public bool Initialized
	{
		get
		{
			return _initialized;
		}
	}

	public bool Active
	{
		get
		{
			return _active;
		}
	}

	/// <summary>
	/// Init the Stage by registering its parent stage. Call OnInit.
	/// </summary>
	/// <param name='parentStage'>
	/// The stage parent stage, null if it is the root one.
	/// </param>
	public void Init(AbstractStage parentStage)
	{
		if (_initialized)
		{
			ValbezoDebug.LogError("[AbstractStage] Init but already initialized!");
			return;
		}
		
		_parentStage = parentStage;

		// OnInit runs before the flag is raised, so code inside it still sees Initialized as
		// false.
		OnInit();
		
		_initialized = true;
	}

	/// <summary>
	/// Enters the stage. Call OnEnterStage.
	/// </summary>
	public void EnterStage()
	{
		if (_active)
		{
			ValbezoDebug.LogError("[AbstractStage] EnterStage but already in active!");
			return;
		}
		
		// The flag is raised before the hook, so code run from OnEnterStage, including child
		// stages calling back up, already sees Active as true.
		_active = true;

		OnEnterStage();
		if (onEnterStageEvent != null)
		{
			onEnterStageEvent();
		}
	}

	/// <summary>
	/// Leaves the stage. Call OnLeaveStage.
	/// </summary>
	public void LeaveStage()
	{
		if (!_active)
		{
			ValbezoDebug.LogError("[AbstractStage] LeaveStage but already not active!");
			return;
		}

		// Lowering the flag first means a nested call to LeaveStage from the hook or a listener
		// only logs an error instead of leaving twice.
		_active = false;
		
		OnLeaveStage();
		if (onLeaveStageEvent != null)
		{
			onLeaveStageEvent();
		}
	}

	/// <summary>
	/// Called on Init, before Initialized flag is raised.
	/// </summary>
	protected virtual void OnInit()
	{
	}

	/// <summary>
	/// Called on EnterStage, after Active flag is raised.
	/// </summary>
	protected virtual void OnEnterStage()
	{
	}

	/// <summary>
	/// Called on LeaveStage, after Active flag is lowered.
	/// </summary>
	protected virtual void OnLeaveStage()
	{
	}

	//
	// Members
	//
	private AbstractStage _parentStage;
	private bool _initialized = false;
	private bool _active = false;
}
