/*
 * Holds a character frozen for FreezeTime seconds, then asks for the controller type stored in
 * TypeOfPreviousController. On enable it swaps in the frozen material, shows the ice block and
 * starts the during-freeze effect, which deactivates itself when it finishes. Update counts
 * unpaused time; at the limit it stops that effect, plays the end effect and requests the previous
 * controller. OnDisable puts back the saved material.
 */
using UnityEngine;
using System;

public class CharacterControllerFrozen : AbstractCharacterController
{
	float _freezeTime = 1f;
	
	[SerializeField]
	Material _frozenReplacementMaterial;
	
	[SerializeField]
	Renderer _rendererToReplaceMaterial;
	
	[SerializeField]
	GameObject _iceblockObject;
	
	[SerializeField]
	SimpleFx _duringFreezeFx;
	
	[SerializeField]
	SimpleFx _endFreezeFx;
	
	Material _oldMaterial;
	
	/// <summary>
	/// Must be set before the freeze time runs out, because it is passed to SetNextController.
	/// </summary>
	Type _typeOfPreviousController;
	
	float _currentFrozenTime;
	
	
	public Type TypeOfPreviousController
	{
		get { return _typeOfPreviousController; }
		set { _typeOfPreviousController = value; }
	}
	
	public float FreezeTime
	{
		get { return _freezeTime; }
		set { _freezeTime = value; }
	}


	void OnEnable()
	{
		_currentFrozenTime = 0f;
		
		if(_frozenReplacementMaterial != null && _rendererToReplaceMaterial != null)
		{
			// The old material is kept only when both references exist. Otherwise it is null and
			// OnDisable leaves the renderer alone.
			_oldMaterial = _rendererToReplaceMaterial.material;
			_rendererToReplaceMaterial.material = _frozenReplacementMaterial;
		} else {
			_oldMaterial = null;
		}
			
		if(_iceblockObject != null)
		{
			_iceblockObject.SetActive(true);
		}
		
		if(_duringFreezeFx != null)
		{
			_duringFreezeFx.gameObject.SetActive(true);
			
			_duringFreezeFx.StartFx(_fx=>{_fx.gameObject.SetActive(false);});
		}
		
	}
	
	void Update()
	{
		if(InGameScene.Paused)
			return;
		
		_currentFrozenTime += Time.deltaTime;
		
		// With the default FreezeTime of 1, this is first true on the frame where the accumulated
		// unpaused time reaches 1 s.
		if(_currentFrozenTime >= _freezeTime)
		{
			if(_duringFreezeFx != null && _duringFreezeFx.Playing)
			{
				_duringFreezeFx.StopFx();
			}
			
			if(_endFreezeFx != null)
			{
				_endFreezeFx.gameObject.SetActive(true);
				_endFreezeFx.StartFx(_fx=>{_fx.gameObject.SetActive(false);});
			}
		
			Character.controller.SetNextController(TypeOfPreviousController);
		}
	}
	
	void OnDisable()
	{
		
		if(_oldMaterial != null)
		{
			_rendererToReplaceMaterial.material = _oldMaterial;
		}
	}

	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
	
}
