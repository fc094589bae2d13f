/*
 * Holds a character in place for a number of game turns, then hands control back to walking or
 * shooting. On enable it subscribes to the turn manager's new-turn event and sets the countdown
 * from the character's state. Each new turn lowers the countdown, and once it reaches zero the
 * next controller is picked from that same state. On disable it unsubscribes, so turns are only
 * counted while this controller is active.
 */
using UnityEngine;
using Assets.CavemanWars.Scripts.TowerDefence.Player.Grid;

public class CharacterControllerWaitNextTurn : AbstractCharacterController
{
    /// <summary>
    /// Remaining turns. Walking states set it to 1 plus the character's between-move wait, plus the
    /// desert malus on desert; for example a wait of 1 and a malus of 2 on desert gives 4. Shooting
    /// sets it to 1.
    /// </summary>
    public int TurnToWait;

    /// <summary>
    /// Extra turns added to the wait when the character's current cell is desert terrain.
    /// </summary>
    [SerializeField] private int _desertTurnMalus;

    #region IPause implementation

    public override void SpecificOnPause()
	{

	}

	public override void SpecificOnResume()
	{

	}

	#endregion

    void Start ()
    {
	
	}
	
    void Update ()
    {

	}

    void OnEnable()
    {
        TurnManager turnManager = CavemenSingleton.TurnManager;
        if (turnManager != null)
        {
            turnManager.OnNewTurn += OnNewTurn;
        }

        // Any other state keeps whatever TurnToWait held before.
        if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING || Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING_TOSHOOTZONE)
        {
            TurnToWait = 1 + Character.TurnToWaitBetweenMove;

            //If the character is in desert, add some turn
            if (Character.CurrentGridCell != null && Character.CurrentGridCell.CellTerrainType == TerrainType.eDesert)
            {
                TurnToWait += _desertTurnMalus;
            }
        }
        else if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_SHOOTING)
        {
            TurnToWait = 1;
        }
    }

    void OnNewTurn()
    {
        // The count is lowered before the check, so a count of 1 releases on the very next turn.
        TurnToWait--;
        if (TurnToWait <= 0)
        {
            if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING)
            {
                // If the next path cell is occupied, no controller is set. The count stays at or
                // below zero, so the check runs again on each later turn until the cell frees up.
                if (GetComponent<CharacterControllerWalking>().CanMove())
                {
                    Character.controller.SetNextController<CharacterControllerWalking>();
                }
            }
            else if (Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING_TOSHOOTZONE)
            {
                // Walking to the shoot zone does not check whether the next cell is occupied.
                Character.controller.SetNextController<CharacterControllerWalking>();
            }

            if(Character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_SHOOTING)
            {
                // A character flagged to die when shooting goes to the shoot-and-die controller
                // instead of the plain shooting one.
                if (Character.DieWhenShooting)
                {
                    Character.controller.SetNextController<CharacterControllerShootAndDie>();
                }
                else
                {
                    Character.controller.SetNextController<CharacterControllerShooting>();
                }
            }
        }
    }

    void OnDisable()
    {
        TurnManager turnManager = CavemenSingleton.TurnManager;
        if (turnManager != null)
        {
            // Matches the subscription made in OnEnable, so a disabled instance no longer counts
            // turns.
            turnManager.OnNewTurn -= OnNewTurn;
        }
    }
}
