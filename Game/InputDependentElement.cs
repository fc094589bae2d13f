/*
 * Shows its GameObject only while InputStateMachine's current input type equals the configured
 * one, re-evaluating whenever the machine reports a change. It subscribes once in Awake and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

public class InputDependentElement : MonoBehaviour
{
    /// <summary>
    /// Guards against adding or removing the handler twice.
    /// </summary>
    private bool    _registeredOnInputChangeEvent   = false;
    [SerializeField] private InputStateMachine.EInputType _inputType = InputStateMachine.EInputType.TOUCH;

    private void Awake() {
        // The subscription stays while the object is inactive, so Refresh can turn the object back
        // on after hiding it.
        if(_registeredOnInputChangeEvent == false) {
            InputStateMachine.inputHasChanged       += Refresh;
            _registeredOnInputChangeEvent           = true;
        }
    }

    private void OnDestroy() {
        if(_registeredOnInputChangeEvent) {
            InputStateMachine.inputHasChanged       -= Refresh;
            _registeredOnInputChangeEvent           = false;
        }
    }

    /// <summary>
    /// Sets the initial visibility; Refresh does the same check and ignores its old and new type
    /// arguments.
    /// </summary>
    public void Init() {
        gameObject.SetActive(InputStateMachine.CurrentInputType == _inputType);
    }

    public void Refresh(InputStateMachine.EInputType oldInputType, InputStateMachine.EInputType newInputType) {
        gameObject.SetActive(InputStateMachine.CurrentInputType == _inputType);
    }
}
