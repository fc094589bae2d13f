using UnityEngine;
using Valbezo;

/// <summary>
/// Singleton class to access the cursor shared by all InGameCameraControllers.
/// </summary>
public class InGameCursor {
	
	private static int
		_hittableLayer = 0
	;
	private static int
		_lootableLayer
	;
	private static int
		_staticGameplayObjectLayer
	;
	private static int
		_terrainLayer
	;
	
	private static int
		_hittableMask
	;
	private static int
		_lootableMask
	;
	private static int
		_staticGameplayObjectMask
	;
	private static int
		_terrainMask
	;
	
	private static int
		_groundMask
	;
	
	private static int
		_allMask
	;
	
	private static InGameCursor
		_instance
	;
	
	// Computed raycast information, updated by Gesture Tools delegates
	// at once for all players.
	private Hittable
		_raycastedHittable = null
	;
	private float
		_raycastedHittableDistance = float.PositiveInfinity
	;
	private Vector3
		_positionOnHittable = Vector3.zero
	;
	private bool
		_hittableTerrain = false
	;
	
	private bool
		_hasHitGround = false
	;
	private float
		_raycastedGroundDistance = float.PositiveInfinity
	;
	private Vector3
		_positionOnGround = Vector3.zero
	;
	
	private bool
		_hasHitLootable = false
	;
	private ILootableItemController
		_raycastedLootable = null
	;
	private float
		_raycastedLootableDistance = float.PositiveInfinity
	;
	
	private Vector2
		_screenSpacePosition = Vector2.zero
	;
	private Vector2
		_screenSpaceMove = Vector2.zero
	;
	
	// Copy of results present on LateUpdate when set to null (called by Gesture Tools delegates on BeginGesture).
	// Must be recomputed by InGameCameraController when needed when it begins its own handling.
	private Hittable
		_raycastedHittableOnBeganGesture = null
	;
	private float
		_raycastedHittableDistanceOnBeganGesture = float.PositiveInfinity
	;
	private Vector3
		_positionOnHittableOnBeganGesture = Vector3.zero
	;
	
	private bool
		_hasHitGroundOnBeganGesture = false
	;
	private float
		_raycastedGroundDistanceOnBeganGesture = float.PositiveInfinity
	;
	private Vector3
		_positionOnGroundOnBeganGesture = Vector3.zero
	;
	
	private bool
		_hasHitLootableOnBeganGesture = false
	;
	
	private Vector2
		_screenSpacePositionOnBeganGesture = Vector2.zero
	;
	
	// Dependencies.
	private Camera
		_camera
	;
	private bool
		_init = false
	;
	
	// Private singleton constructor.
	private InGameCursor() {
	}
	
	/// <summary>
	/// Gets the global instance for InGameCursor.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static InGameCursor Instance {
		get {
			if ( _instance == null ) {
				_instance = new InGameCursor();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Gets whether the last computed cursor position has hit an hittable.
	/// </summary>
	/// <value>
	/// <c>true</c> if is on hittable; otherwise, <c>false</c>.
	/// </value>
	public bool IsOnHittable {
		get {
			return _raycastedHittable != null;
		}
	}
	
	/// <summary>
	/// Gets the closest hittable to the camera under the last computed cursor position.
	/// </summary>
	/// <value>
	/// The closest hittable.
	/// </value>
	public Hittable ClosestHittable {
		get {
			return _raycastedHittable;
		}
	}
	
	/// <summary>
	/// Gets the 3d position of the cursor on the hittable.
	/// </summary>
	/// <value>
	/// The position on closest hittable.
	/// </value>
	public Vector3 PositionOnClosestHittable {
		get {
			return _positionOnHittable;
		}
	}
	
	/// <summary>
	/// Gets whether the closest hittable hit is the terrain.
	/// </summary>
	/// <value>
	/// <c>true</c> if is on hittable ground; otherwise, <c>false</c>.
	/// </value>
	public bool IsOnHittableGround {
		get {
			return _hittableTerrain;
		}
	}
	
	/// <summary>
	/// Gets whether the last computed cursor position is on hud.
	/// </summary>
	/// <value>
	/// <c>true</c> if is on HUD; otherwise, <c>false</c>.
	/// </value>
	public bool IsOnHud {
		get {
			return UICamera.hoveredObject != null;
		}
	}
	
	/// <summary>
	/// Gets whether the last computed cursor position has hit the ground.
	/// </summary>
	/// <value>
	/// <c>true</c> if is on ground; otherwise, <c>false</c>.
	/// </value>
	public bool IsOnGround {
		get {
			return _hasHitGround;
		}
	}
	
	/// <summary>
	/// Gets the 3d position of the cursor on the ground.
	/// </summary>
	/// <value>
	/// The position on closest ground.
	/// </value>
	public Vector3 PositionOnClosestGround {
		get {
			return _positionOnGround;
		}
	}
	
	/// <summary>
	/// Gets whether the last computed cursor position has hit a lootable.
	/// </summary>
	/// <value>
	/// <c>true</c> if is on lootable; otherwise, <c>false</c>.
	/// </value>
	public bool IsOnLootable {
		get {
			return _hasHitLootable;
		}
	}
	
	public ILootableItemController ClosestLootable {
		get {
			return _raycastedLootable;
		}
	}
	
	/// <summary>
	/// Gets the screen space position of the cursor.
	/// </summary>
	/// <value>
	/// The screen space position.
	/// </value>
	public Vector2 ScreenSpacePosition {
		get {
			return _screenSpacePosition;
		}
	}
	
	/// <summary>
	/// Gets the camera space position of the cursor.
	/// </summary>
	/// <value>
	/// The camera space position.
	/// </value>
	public Vector2 CameraSpacePosition {
		get {
			return ScreenSpaceToCameraSpace( _screenSpacePosition );
		}
	}
	
	/// <summary>
	/// Gets the centered screen space position of the cursor.
	/// </summary>
	/// <value>
	/// The centered screen space position.
	/// </value>
	public Vector2 CenteredScreenSpacePosition {
		get {
			return ScreenSpaceToCenteredScreenSpace( _screenSpacePosition );
		}
	}
	
	/// <summary>
	/// Gets the deltaPos A dragged position of the cursor in the screen space.
	/// </summary>
	/// <value>
	/// The screen space position move.
	/// </value>
	public Vector2 ScreenSpaceMove {
		get {
			return _screenSpaceMove;
		}
	}
	
	/// <summary>
	/// Gets the deltaPos of a dragged position of the cursor in the camera space.
	/// </summary>
	/// <value>
	/// The camera space position move.
	/// </value>
	public Vector2 CameraSpaceMove {
		get {
			return ScreenSpaceToCameraSpace( _screenSpaceMove ) + Vector2.one;
		}
	}
	
	/// <summary>
	/// Gets the deltaPos of a dragged position of the cursor in the centered screen space.
	/// </summary>
	/// <value>
	/// The centered screen space position move.
	/// </value>
	public Vector2 CenteredScreenSpaceMove {
		get {
			return _screenSpaceMove;
		}
	}
	
	/// <summary>
	/// Gets whether the hittable has been hit when original gesture started.
	/// </summary>
	/// <value>
	/// <c>true</c> if was on hittable on began gesture; otherwise, <c>false</c>.
	/// </value>
	public bool WasOnHittableOnBeganGesture {
		get {
			return _raycastedHittableOnBeganGesture != null;
		}
	}
	
	/// <summary>
	/// Gets the closest hittable hit when gesture started.
	/// </summary>
	/// <value>
	/// The closest hittable when the gesture began.
	/// </value>
	public Hittable ClosestHittableOnBeganGesture {
		get {
			return _raycastedHittableOnBeganGesture;
		}
	}
	
	/// <summary>
	/// Gets the hittable position hit when gesture started.
	/// </summary>
	/// <value>
	/// The position on closest hittable when gesture began.
	/// </value>
	public Vector3 PositionOnClosestHittableOnBeganGesture {
		get {
			return _positionOnHittableOnBeganGesture;
		}
	}
	
	/// <summary>
	/// Gets whether the ground has been hit when original gesture started.
	/// </summary>
	/// <value>
	/// <c>true</c> if was on ground on began gesture; otherwise, <c>false</c>.
	/// </value>
	public bool WasOnGroundOnBeganGesture {
		get {
			return _hasHitGroundOnBeganGesture;
		}
	}
	
	/// <summary>
	/// Gets the ground position hit when gesture started.
	/// </summary>
	/// <value>
	/// The position on closest ground on began gesture.
	/// </value>
	public Vector3 PositionOnClosestGroundOnBeganGesture {
		get {
			return _positionOnGroundOnBeganGesture;
		}
	}
	
	/// <summary>
	/// Gets whether the lootable hit on gesture start.
	/// </summary>
	/// <value>
	/// <c>true</c> if on lootable on began gesture; otherwise, <c>false</c>.
	/// </value>
	public bool WasOnLootableOnBeganGesture {
		get {
			return _hasHitLootableOnBeganGesture;
		}
	}
	
	/// <summary>
	/// Gets the screenspace cursor position during the original gesture.
	/// </summary>
	/// <value>
	/// The screen space position on began gesture.
	/// </value>
	public Vector2 ScreenSpacePositionOnBeganGesture {
		get {
			return _screenSpacePositionOnBeganGesture;
		}
	}
	
	/// <summary>
	/// Gets the camera space cursor position during the original gesture.
	/// </summary>
	/// <value>
	/// The camera space position on began gesture.
	/// </value>
	public Vector2 CameraSpacePositionOnBeganGesture {
		get {
			return ScreenSpaceToCameraSpace( _screenSpacePositionOnBeganGesture );
		}
	}
	
	/// <summary>
	/// Gets the centered screen space cursor position during the original gesture.
	/// </summary>
	/// <value>
	/// The centered screen space position on began gesture.
	/// </value>
	public Vector2 CenteredScreenSpacePositionOnBeganGesture {
		get {
			return ScreenSpaceToCenteredScreenSpace( _screenSpacePositionOnBeganGesture );
		}
	}
	
	/// <summary>
	/// Call all at once to safely reset all raycasting informations
	/// and update the screen position and move of the cursor.
	/// </summary>
	/// <param name='screenPosition'>
	/// Screen position of the cursor.
	/// </param>
	private void ResetRaycastResults( Vector2 screenPosition ) {
		
		_hittableTerrain = false;
		
		_raycastedHittable = null;
		_raycastedHittableDistance = float.PositiveInfinity;
		_positionOnHittable = Vector3.zero;
		
		_hasHitGround = false;
		_raycastedGroundDistance = float.PositiveInfinity;
		_positionOnGround = Vector3.zero;
		
		_hasHitLootable = false;
		_raycastedLootable = null;
		_raycastedLootableDistance = float.PositiveInfinity;
		
		_screenSpaceMove = screenPosition - _screenSpacePosition;
		_screenSpacePosition = screenPosition;
	}
	
	/// <summary>
	/// Copies the current raycast results to began gesture results.
	/// Even hit on anything when nothing was hit!
	/// </summary>
	private void CopyCurrentRaycastResultsToBeganGestureResults() {
		_raycastedHittableOnBeganGesture = _raycastedHittable;
		_raycastedHittableDistanceOnBeganGesture = _raycastedHittableDistance;
		_positionOnHittableOnBeganGesture = _positionOnHittable;
		
		_hasHitGroundOnBeganGesture = _hasHitGround;
		_raycastedGroundDistanceOnBeganGesture = _raycastedGroundDistance;
		_positionOnGroundOnBeganGesture = _positionOnGround;
		
		_hasHitLootableOnBeganGesture = _hasHitLootable;
		
		_screenSpacePositionOnBeganGesture = _screenSpacePosition;
	}
	
	/// <summary>
	/// Converts a screenspace position to camera space position.
	/// </summary>
	/// <param name="screenPosition">
	/// An algebraic vector2d position in pixel screen space.
	/// </param>
	/// <returns>
	/// The vector2d screenspace position relative to center [-1,1]x[-1,1].
	/// </returns>
	private static Vector2 ScreenSpaceToCameraSpace( Vector2 screenPosition ) {
		Vector2 relativeWorld = screenPosition;
		relativeWorld.x *= 2f / Screen.width;
		relativeWorld.y *= 2f / Screen.height;
		return relativeWorld - Vector2.one;
	}
	
	private static Vector2 ScreenSpaceToCenteredScreenSpace( Vector2 screenPosition ) {
		return screenPosition - new Vector2( Screen.width * 0.5f, Screen.height * 0.5f );
	}
	
	/// <summary>
	/// Initialisation of the cursor.
	/// </summary>
	/// <param name='camera'>
	/// The Camera used to compute the cursor position.
	/// </param>
	public void Init( Camera camera ) {
		_hittableLayer = LayerMask.NameToLayer( "Hittable" );
		_lootableLayer = LayerMask.NameToLayer( "Lootable" );
		_staticGameplayObjectLayer = LayerMask.NameToLayer( "StaticGameplayObject" );
		_terrainLayer = LayerMask.NameToLayer( "Terrain" );
		
		_hittableMask = 1 << _hittableLayer;
		_lootableMask = 1 << _lootableLayer;
		_staticGameplayObjectMask = 1 << _staticGameplayObjectLayer;
		_terrainMask = 1 << _terrainLayer;
		
		_allMask = _hittableMask | _lootableMask | _staticGameplayObjectMask | _terrainMask;
		_groundMask = _staticGameplayObjectMask | _terrainMask;
		
		_camera = camera;
		
		_init = true;
	}
	
	/// <summary>
	/// Call this to compute the 3d target coordinates in world space.
	/// This overrides everytime the computed coordinates so use ResetBeganPosition
	/// to save a gesture start position.
	/// </summary>
	public void ComputeInGameTarget( Vector2 cursor2d ) {
		
		if ( !_init ) {
			Debug.LogError( "[InGameCursor] Asked to find a target but has not yet been initialized." );
		}
		
		ResetRaycastResults( cursor2d );
		
		// Compute in game world.
		Vector3 cameraSpaceCoordinates;
		if ( _camera.targetTexture != null ) {
			cameraSpaceCoordinates = new Vector3( _camera.targetTexture.width * cursor2d.x / Screen.width, _camera.targetTexture.height * cursor2d.y / Screen.height, 0 );
		}
		else {
			cameraSpaceCoordinates = new Vector3( cursor2d.x, cursor2d.y, 0 );
		}
		Ray ray = _camera.ScreenPointToRay( cameraSpaceCoordinates );
		RaycastHit[] hits = Physics.RaycastAll( ray, 400.0f, _allMask );
		
		foreach( RaycastHit hit in hits ) {
			int hitLayer = hit.collider.gameObject.layer;
			if ( hitLayer == _hittableLayer ) {
				FindHittable( hit, false );
			}
			else if ( hitLayer == _staticGameplayObjectLayer ) {
				FindGround( hit );
			}
			else if ( hitLayer == _terrainLayer ) {
				FindHittable( hit, true );
				FindGround( hit );
			}
			else if ( hitLayer == _lootableLayer ) {
				FindLootable( hit );
			}
			else {
				Debug.LogError( "[InGameCursor] Unknown layer!" );
			}
		}
	}
	
	/// <summary>
	/// Resets the began gesture position target,
	/// can be used for example after releasing control temporarily without having
	/// fully lost control after gaining it back.
	/// </summary>
	public void ResetBeganPosition() {
		CopyCurrentRaycastResultsToBeganGestureResults();
	}
	
	private void FindHittable( RaycastHit hit, bool terrain ) {
		if ( _raycastedHittable == null || _raycastedHittableDistance > hit.distance ) {
			Hittable hittable = hit.collider.GetComponentInParent<Hittable>();
			if ( hittable != null ) {
				_raycastedHittableDistance = hit.distance;
				_raycastedHittable = hittable;
				_positionOnHittable = hit.point;
				// Overrides its value everytime a hittable is better.
				// This is a terrain hit if the hit was returned true.
				_hittableTerrain = terrain;
			}
		}
	}
	
	private void FindLootable( RaycastHit hit ) {
		if ( _raycastedLootable == null || _raycastedLootableDistance > hit.distance ) {
			ILootableItemController lootable = hit.collider.GetComponentInParent<ILootableItemController>();
			if ( lootable != null ) {
				_raycastedLootableDistance = hit.distance;
				_raycastedLootable = lootable;
				_hasHitLootable = true;
			}
		}
	}
	
	private void FindGround( RaycastHit hit ) {
		if ( ! _hasHitGround || hit.distance < _raycastedGroundDistance ) {
			_raycastedGroundDistance = hit.distance;
			_hasHitGround = true;
			_positionOnGround = hit.point;
		}
	}
}
