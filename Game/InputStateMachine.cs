/*
 * Turns the fingers (or the left mouse button when no finger is down) into gestures, once a frame
 * in Update. A finger put down is a TAP; lifted again it goes back to NONE. Moved further than
 * _moveThreshold pixels from where the state began it becomes a DRAG; held still for the state's
 * SteadyDuration a TAP becomes LONG_PRESS_LOADING and that one a DRAG (lifting or moving cancels
 * the loading). A second finger on a TAP or a loading makes a DOUBLE_DRAG, which ends as soon as a
 * finger is lifted; the next gesture then waits until every finger is up. Each change fires the
 * leavingState event of the old state, then the enteringState event of the new one, with the word
 * that caused it. Every frame updatingStateMachine first reports the gesture position (screen
 * pixels; the mean of the first two fingers) and the state; beganPositionChanged follows when a
 * gesture starts. CurrentInputType follows the device last used; inputHasChanged reports a switch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputStateMachine : MonoBehaviour
{
    public enum EInputState
    {
        NONE,
        TAP,
        DRAG,
        DOUBLE_DRAG,
        LONG_PRESS_LOADING,
    }

    public enum EInputStateTransition
    {
        FINGER_DOWN,
        FINGER_UP,
        FINGER_MOVED,
        FINGER_STEADY,
        SECOND_FINGER_DOWN,
    }

    public enum EInputType
    {
        MOUSE,
        TOUCH,
    }

    public delegate void InputStateChangeHandler(InputState sender, EInputState fromState, EInputStateTransition word, EInputState toState);

    public class InputState
    {
        private float _steadyDuration;

        public event InputStateChangeHandler enteringState;
        public event InputStateChangeHandler leavingState;

        public InputState(float steadyDuration)
        {
            _steadyDuration = steadyDuration;
        }

        // Seconds the finger must stay still in this state before FINGER_STEADY; 0 or less: never.
        public float SteadyDuration
        {
            get { return _steadyDuration; }
            set { _steadyDuration = value; }
        }

        internal void FireEnteringState(EInputState fromState, EInputStateTransition word, EInputState toState)
        {
            if (enteringState != null)
            {
                enteringState(this, fromState, word, toState);
            }
        }

        internal void FireLeavingState(EInputState fromState, EInputStateTransition word, EInputState toState)
        {
            if (leavingState != null)
            {
                leavingState(this, fromState, word, toState);
            }
        }
    }

    private static InputStateMachine _instance = null;
    private static EInputType _currentInputType = EInputType.TOUCH;

    public static event Action<EInputType, EInputType> inputHasChanged;

    public event Action<Vector2, EInputState> updatingStateMachine;
    public event Action<Vector2> beganPositionChanged;

    [SerializeField]
    private float _moveThreshold = 10.0f;
    [SerializeField]
    private float _tapSteadyDuration = 0.3f;

    private Dictionary<EInputState, InputState> _states = new Dictionary<EInputState, InputState>();
    private EInputState _currentState = EInputState.NONE;
    private Vector2 _position = Vector2.zero;
    private Vector2 _stateStartPosition = Vector2.zero;
    private float _steadyTime = 0.0f;
    private bool _waitForAllFingersUp = false;

    public static InputStateMachine Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("InputStateMachine");
                _instance = go.AddComponent<InputStateMachine>();
            }
            return _instance;
        }
    }

    public static EInputType CurrentInputType
    {
        get { return _currentInputType; }
    }

    public InputState this[EInputState state]
    {
        get
        {
            if (!_states.ContainsKey(state))
            {
                _states[state] = new InputState(state == EInputState.TAP ? _tapSteadyDuration : 0.0f);
            }
            return _states[state];
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.LogError("[InputStateMachine] There is more than one InputStateMachine!");
        }
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Update()
    {
        int fingers = ReadInput();

        if (updatingStateMachine != null)
        {
            updatingStateMachine(_position, _currentState);
        }

        if (UpdateState(fingers) && beganPositionChanged != null)
        {
            beganPositionChanged(_position);
        }
    }

    // Reads the device, updates the input type and the position, and returns how many fingers are down.
    private int ReadInput()
    {
        int touchCount = Input.touchCount;
        if (touchCount > 0)
        {
            SetInputType(EInputType.TOUCH);

            int fingers = 0;
            Vector2 sum = Vector2.zero;
            int used = 0;
            for (int i = 0; i < touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                {
                    fingers++;
                }
                if (used < 2)
                {
                    sum += touch.position;
                    used++;
                }
            }
            _position = sum / used;
            return fingers;
        }

        bool mouseDown = Input.GetMouseButton(0);
        if (mouseDown)
        {
            SetInputType(EInputType.MOUSE);
        }
        if (_currentInputType == EInputType.MOUSE)
        {
            Vector3 mousePosition = Input.mousePosition;
            _position = new Vector2(mousePosition.x, mousePosition.y);
        }
        return mouseDown ? 1 : 0;
    }

    private static void SetInputType(EInputType inputType)
    {
        if (_currentInputType != inputType)
        {
            EInputType oldInputType = _currentInputType;
            _currentInputType = inputType;
            if (inputHasChanged != null)
            {
                inputHasChanged(oldInputType, inputType);
            }
        }
    }

    // Moves the machine on for this frame; answers true when a gesture has just started.
    private bool UpdateState(int fingers)
    {
        switch (_currentState)
        {
        case EInputState.NONE:
            if (_waitForAllFingersUp)
            {
                _waitForAllFingersUp = fingers > 0;
                return false;
            }
            if (fingers >= 2)
            {
                ChangeState(EInputState.DOUBLE_DRAG, EInputStateTransition.FINGER_DOWN);
                return true;
            }
            if (fingers == 1)
            {
                ChangeState(EInputState.TAP, EInputStateTransition.FINGER_DOWN);
                return true;
            }
            return false;

        case EInputState.TAP:
        case EInputState.LONG_PRESS_LOADING:
            if (fingers == 0)
            {
                ChangeState(EInputState.NONE, EInputStateTransition.FINGER_UP);
                return false;
            }
            if (fingers >= 2)
            {
                ChangeState(EInputState.DOUBLE_DRAG, EInputStateTransition.SECOND_FINGER_DOWN);
                return true;
            }
            if ((_position - _stateStartPosition).magnitude > _moveThreshold)
            {
                ChangeState(EInputState.DRAG, EInputStateTransition.FINGER_MOVED);
                return false;
            }
            _steadyTime += Time.deltaTime;
            float steadyDuration = this[_currentState].SteadyDuration;
            if (steadyDuration > 0.0f && _steadyTime >= steadyDuration)
            {
                EInputState next = _currentState == EInputState.TAP ? EInputState.LONG_PRESS_LOADING : EInputState.DRAG;
                ChangeState(next, EInputStateTransition.FINGER_STEADY);
            }
            return false;

        case EInputState.DRAG:
            if (fingers == 0)
            {
                ChangeState(EInputState.NONE, EInputStateTransition.FINGER_UP);
            }
            return false;

        case EInputState.DOUBLE_DRAG:
            if (fingers < 2)
            {
                _waitForAllFingersUp = fingers > 0;
                ChangeState(EInputState.NONE, EInputStateTransition.FINGER_UP);
            }
            return false;

        default:
            return false;
        }
    }

    private void ChangeState(EInputState toState, EInputStateTransition word)
    {
        EInputState fromState = _currentState;
        this[fromState].FireLeavingState(fromState, word, toState);

        _currentState = toState;
        _stateStartPosition = _position;
        _steadyTime = 0.0f;

        this[toState].FireEnteringState(fromState, word, toState);
    }
}
