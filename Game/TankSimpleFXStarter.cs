/*
 * Starts the wheel effect when the character begins walking and stops it when the character starts
 * dying.
 */
using UnityEngine;

public class TankSimpleFXStarter : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Character>().CharacterStateChanged += HandleCharacterStateChanged;
    }
    
    void HandleCharacterStateChanged(GameObject character, Character.ECharacterState eState)
    {
        // The effect is looked up on each state change, and a missing one is ignored.
        SimpleFx wheelFx = GetComponent<SimpleFx>();
        
        if(eState == Character.ECharacterState.E_CHARACTER_STATE_WALKING && wheelFx != null)
        {
            wheelFx.StartFx();
        }
        
        if(eState == Character.ECharacterState.E_CHARACTER_STATE_DYING && wheelFx != null)
        {
            wheelFx.StopFx();
        }
    }
}
