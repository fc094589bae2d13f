using System;
using UnityEngine;
using Valbezo;

/// <summary>
/// Interprète les event InputState de la state machine pour appeler des événements plus facilement utilisables dans le code.
/// </summary>
public class InGameInputController : MonoBehaviour
{
	private enum EInGameState {
		NONE,
		DRAG_CAMERA, // Dragging the finger to pan the camera
		LOAD_LONG_PRESS, // Simple long press, loading state...
		DRAG_LONG_PRESS, // Simple long press, shooting...
		DRAG_DOUBLE_SLIDE, // Double slide, sliding...
	}
	
	private EInGameState					_currentInGameState				= EInGameState.NONE;
	private InputStateMachine.EInputState	_previousState					= InputStateMachine.EInputState.NONE;
	private bool							_registeredOnExitScene			= false;
	
	private Vector2							_previousGesturePosition		= Vector2.zero;	
	
	public PonctualEvents weaponTapEvents = new PonctualEvents();
	public SlidingEvents cameraEvents = new SlidingEvents();
	public LoadingThenSlidingEvents weaponSimpleLongPressEvents = new LoadingThenSlidingEvents();
	public LoadingThenSlidingEvents weaponDoubleLongPressEvents = new LoadingThenSlidingEvents();
	public PonctualEvents weaponDoubleLongPressTapEvents = new PonctualEvents();
	public SlidingEvents weaponDoubleSlideEvents = new SlidingEvents();
	
	private static Rect _playableRect = new Rect(0, 0, 1e12f, 1e17f);
	private static bool _canLootItem = true;

	public static Rect PlayableRect {
		get { return _playableRect; }
		set { _playableRect = value; }
	}
	public static bool CanLootItem {
		get { return _canLootItem; }
		set { _canLootItem = value; }
	}
	
	private void OnDestroy()
	{
		if(_registeredOnExitScene)
		{
			OnStartExitScene();
		}

		CavemenSingleton.InGameInputController = null;
	}
	
	private void Awake()
	{
		CavemenSingleton.InGameInputController = this;
	}
	
	private void Start()
	{
		InGameCursor.Instance.Init(GetComponent<Camera>());
		
		CavemenSingleton.InGameFlow.PauseEvent += ResetContext;
		CavemenSingleton.InGameFlow.ResumeEvent += OnResume;
		CavemenSingleton.MenuFlow.StartExitInGameSceneEvent += OnStartExitScene;		
		_registeredOnExitScene = true;
		
		InputStateMachine sInstance = InputStateMachine.Instance;
		sInstance.updatingStateMachine			+= OnStateMachineUpdate;
		sInstance.beganPositionChanged			+= OnStateMachineBeganPositionReseted;
		sInstance[InputStateMachine.EInputState.TAP].leavingState += OnLeaveTap;
		sInstance[InputStateMachine.EInputState.DRAG].enteringState += OnEnteringDrag;
		sInstance[InputStateMachine.EInputState.LONG_PRESS_LOADING].enteringState += OnEnteringSimpleLongPressLoading;
		sInstance[InputStateMachine.EInputState.DOUBLE_DRAG].enteringState += OnEnteringDoubleDrag;
	}
	
	private void OnStateMachineUpdate(Vector2 gesturePosition, InputStateMachine.EInputState eCurrentState)
	{
		bool sometingHappened = (_previousGesturePosition != gesturePosition || _previousState != eCurrentState);
		bool contextWillChange = _playableRect.Contains(gesturePosition);
		
		if(contextWillChange == false)
		{
			ResetContext();
		}
		
		if(sometingHappened && contextWillChange)
		{
			InGameCursor.Instance.ComputeInGameTarget(gesturePosition);
			
			switch(_currentInGameState)
			{
			case EInGameState.DRAG_CAMERA:
				cameraEvents.Move();
				break;

			case EInGameState.LOAD_LONG_PRESS:
			case EInGameState.DRAG_LONG_PRESS:
				weaponSimpleLongPressEvents.Move();
				break;
				
			case EInGameState.DRAG_DOUBLE_SLIDE:
				weaponDoubleSlideEvents.Move();
				break;
				
			default: break;
			}
		}
		
		_previousGesturePosition = gesturePosition;
		_previousState = eCurrentState;
	}
	
	private void OnStateMachineBeganPositionReseted(Vector2 position)
	{
		InGameCursor.Instance.ResetBeganPosition();
	}
	
	private void OnStartExitScene()
	{
		CavemenSingleton.InGameFlow.PauseEvent -= ResetContext;
		CavemenSingleton.InGameFlow.ResumeEvent -= OnResume;
		CavemenSingleton.MenuFlow.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
		
		ResetContext();
				
		InputStateMachine sInstance = InputStateMachine.Instance;
		sInstance.updatingStateMachine			-= OnStateMachineUpdate;
		sInstance.beganPositionChanged			-= OnStateMachineBeganPositionReseted;
		sInstance[InputStateMachine.EInputState.TAP].leavingState -= OnLeaveTap;
		sInstance[InputStateMachine.EInputState.DRAG].enteringState -= OnEnteringDrag;
		sInstance[InputStateMachine.EInputState.LONG_PRESS_LOADING].enteringState -= OnEnteringSimpleLongPressLoading;
		sInstance[InputStateMachine.EInputState.DOUBLE_DRAG].enteringState -= OnEnteringDoubleDrag;
	}

	// L'action en cours a été interrompue, on appelle l'événement approprié au cas où quelqu'un traite cet événement
	private void ResetContext()
	{
		switch(_currentInGameState)
		{
		case EInGameState.DRAG_CAMERA:
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingCameraDrag;
			cameraEvents.Cancel();
			break;
			
		case EInGameState.LOAD_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoading;
			weaponSimpleLongPressEvents.Cancel();
			break;
			
		case EInGameState.DRAG_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingSimpleLongPressDrag;
			weaponSimpleLongPressEvents.Cancel();
			break;

		case EInGameState.DRAG_DOUBLE_SLIDE:
			InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleSlideDrag;
			weaponDoubleSlideEvents.Cancel();
			break;
			
		default: break;
		}
		
		_currentInGameState = EInGameState.NONE;
	}
	
	private void OnResume()
	{
	}
	
	//         XXX   XXX    XXX    XXX XXXXX 
	//        XX XX XX XX  XX XX XXX  XX   XX
	// XXXXXX XXXXX XXXXX XXXXX  XXXX  XX   XX XXXXXX
	//      X XX    XX    XX      XXX XX   XX 
	//       XXXXX   XXXXX  XXXXX  XXX  XXXXX  
	//
	// Let's go for some game logic
	
	private bool ShouldNotBeganProcessGesture() {
		return ( CavemenSingleton.InGameFlow.InGame == false
		     || _currentInGameState != EInGameState.NONE
			 || _playableRect.Contains(this._previousGesturePosition) == false
		);
	}
	
	private void OnLeaveTap(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		if(ShouldNotBeganProcessGesture())
		{
			return;
		}
		
		if(toState == InputStateMachine.EInputState.NONE)
		{
			// it will popup the context menu...
			if(InGameCursor.Instance.IsOnLootable)
			{
				ILootableItemController lootable = InGameCursor.Instance.ClosestLootable;
				if(_canLootItem && lootable != null)
				{
					lootable.OnItemClicked();
				}
			}
			else
			{
                weaponTapEvents.Tap();
			}
		}
	}
	
	//                               XX XX 
	//    XXX   XXX XXXXXX _ _ XXXXX XXXXX 
	//   XX XX XX    XX  XXXXX XX   XXX   
	//   XXXXX XX    XX  XX    XX  XX XX  
	//   XXXXX XXX   XX  XX    XX XX   XXX
	//
	
	private void OnEnteringDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		if(ShouldNotBeganProcessGesture())
		{
			return;
		}
		
		if(cameraEvents.Begin())
		{
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState += OnLeavingCameraDrag;
			_currentInGameState = EInGameState.DRAG_CAMERA;
		}
	}
	
	private void OnLeavingCameraDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		// Fin d'action : drag camera
		InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingCameraDrag;
		_currentInGameState = EInGameState.NONE;
		
		cameraEvents.End();
	}
	
	//                              XX 
	//    XXX   XXX XXXXXX _ _ XXXXXXX
	//   XX XX XX    XX  XXXXX XX  XX
	//   XXXXX    XXXXX  XX    XX  XX
	//   XXXXX XXX  XX  XX    XXXXXXX
	//
	
	// * Entering LOADING > REST / MOVED
	// * Leaving  LOADING > CANCEL / FINISHED
	// * Leaving  FINISHED > REST
	// * Leaving  CANCEL > REST / MOVED
	// * Leaving  REST > MOVED / CANCEL / FINISHED
	// * Leaving  MOVED > REST / CANCEL / FINISHED
	private void OnEnteringSimpleLongPressLoading(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		if(ShouldNotBeganProcessGesture())
		{
			return;
		}
		
		float fChargingTime = weaponSimpleLongPressEvents.Begin();
		if(fChargingTime > 0)
		{
			InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].SteadyDuration = fChargingTime;
			InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState += OnLeavingSimpleLongPressLoading;
			_currentInGameState = EInGameState.LOAD_LONG_PRESS;
		}
		else
		{
			_currentInGameState = EInGameState.NONE;
		}
	}

	private void OnLeavingSimpleLongPressLoading(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		// fin d'action : loading complete
		InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoading;
		if(word == InputStateMachine.EInputStateTransition.FINGER_STEADY)
		{
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState += OnLeavingSimpleLongPressDrag;
			_currentInGameState = EInGameState.DRAG_LONG_PRESS;
			weaponSimpleLongPressEvents.FinishLoading();
		}
		else
		{
			_currentInGameState = EInGameState.NONE;
			weaponSimpleLongPressEvents.Cancel();
		}
	}
	
	private void OnLeavingSimpleLongPressDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		// fin d'action : drag for long press (exit in tap or dragging)
		InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingSimpleLongPressDrag;
		
		// Si la gestuelle a duré trop longtemps..
		if(word != InputStateMachine.EInputStateTransition.FINGER_STEADY && word != InputStateMachine.EInputStateTransition.FINGER_MOVED)
		{
			_currentInGameState = EInGameState.NONE;
			weaponSimpleLongPressEvents.End();
		}
		else
		{
			_currentInGameState = EInGameState.NONE;
			weaponSimpleLongPressEvents.Cancel();
		}
	}
	
	//          XX  XX 
	//    XXX   XXX XXXXXX _ _ XXXXX XX   XX
	//   XX XX XX    XX  XXXXX XX   XX  XX
	//   XXXXX    XXXXX  XX    XX     XX XX
	//   XXXXX XXX  XX  XX    XX     XX XX
	//
	
	private void OnEnteringDoubleDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		if(ShouldNotBeganProcessGesture())
		{
			return;
		}
		
		if(weaponDoubleSlideEvents.Begin())
		{
			InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState += OnLeavingDoubleSlideDrag;
			_currentInGameState = EInGameState.DRAG_DOUBLE_SLIDE;
		}
	}
	
	private void OnLeavingDoubleSlideDrag(InputStateMachine.InputState sender, InputStateMachine.EInputState fromState, InputStateMachine.EInputStateTransition word, InputStateMachine.EInputState toState)
	{
		// Fin d'action : double slide
		InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleSlideDrag;
		_currentInGameState = EInGameState.NONE;
		
		weaponDoubleSlideEvents.End();
	}
	
	public class PonctualEvents
	{
		public event Action tap;
		public void Tap()
		{
			if(tap != null)
			{
				tap();
			}
		}
	}
	
	public class SlidingEvents
	{
		public event Func<bool> begin;
		public event Action move;
		public event Action end;
		public event Action cancel;
		
		public bool Begin()
		{
			if(begin != null)
			{
				return begin();
			}
			return false;
		}
		public void Move()
		{
			if(move != null)
			{
				move();
			}
		}
		public void End()
		{
			if(end != null)
			{
				end();
			}
		}
		public void Cancel()
		{
			if(cancel != null)
			{
				cancel();
			}
		}
	}
	
	public class LoadingThenSlidingEvents
	{
		public event Func<float> begin;
		public event Action finishLoading;
		public event Action move;
		public event Action end;
		public event Action cancel;
		
		public float Begin()
		{
			if(begin != null)
			{
				return begin();
			}
			return -1.0f;
		}
		public void FinishLoading()
		{
			if(finishLoading != null)
			{
				finishLoading();
			}
		}
		public void Move()
		{
			if(move != null)
			{
				move();
			}
		}
		public void End()
		{
			if(end != null)
			{
				end();
			}
		}
		public void Cancel()
		{
			if(cancel != null)
			{
				cancel();
			}
		}
	}
}
