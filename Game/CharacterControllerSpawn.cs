/*
 * Drops a newly spawned character from the sky onto the first cell of its walking path. OnEnable
 * sets that cell as the character's grid cell, starts it at _heightSky and picks a speed so the
 * fall lasts _timeToFall seconds. Update lowers it each frame and keeps the renderer on. On
 * landing it snaps to the cell, switches to CharacterControllerWaitNextTurn and raises
 * UnitHasSpawn.
 */
using UnityEngine;


public class CharacterControllerSpawn : AbstractCharacterController
{
	[SerializeField]
	float _timeToFall = 0.8f;
	
	float _speed;	
	
	[SerializeField]
	float _heightSky = 10;
	
	bool _falling;
	
	Vector3 _start = new Vector3(0f, 0f, 0f);
	Vector3 _end = new Vector3(0f, 0f, 0f);
	Vector3 _pos = new Vector3(0f, 0f, 0f);
	
	public delegate void SpawnUnit(Character ch);
	public static event SpawnUnit UnitHasSpawn;
	
	public override void SpecificOnPause ()
	{
	}
		
	public override void SpecificOnResume ()
	{
	}
	
	void Start()
	{

	}

	void Update()
	{
		if(_falling)
		{
			_pos.y -= _speed * Time.deltaTime; 
			Character.transform.position = _pos;
			Character.EnnemyRenderer.enabled = true;

			
			// The last step can drop below the cell, so the position is snapped to _end.
			if(_pos.y <= _end.y)
			{
				_falling = false;
				Character.transform.position = _end;
				Character.controller.SetNextController<CharacterControllerWaitNextTurn>();	
				
				if(UnitHasSpawn != null)
				{
					UnitHasSpawn(Character);
				}
			}	
		
		}
	}
	
	/// <summary>
	/// Keeps end's viewport x and depth but sets viewport y to 1.1, giving a world point just past
	/// the top of the camera view.
	/// </summary>
	Vector3 GetPositionSky(Vector3 end)
	{
		Vector3 endViewPort = CavemenSingleton.CameraControllerInstance.camera.WorldToViewportPoint(end);
		endViewPort.y = 1.1f;
		return CavemenSingleton.CameraControllerInstance.camera.ViewportToWorldPoint(endViewPort);
	}
	
	void OnEnable()
	{
		_end = Character.GetComponent<CharacterControllerWalking>().AssociatedPath.oCellsPath[0].transform.position;
		Character.CurrentGridCell =  Character.GetComponent<CharacterControllerWalking>().AssociatedPath.oCellsPath[0];
		_start = _end;
		_start.y = _heightSky;
		// Example: a cell at y 0, a height of 10 and a fall time of 0.8 give 12.5 units per
		// second.
		_speed = (_start - _end).magnitude / _timeToFall;
		
		_pos = _start;
					
					
		_falling = true;		
		
		Character.GetComponent<CharacterJumpAnimation>().Stop();
	}	
}
