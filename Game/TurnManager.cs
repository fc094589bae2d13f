/*
 * Runs a fixed-interval turn clock while the game is in play. Each Update subtracts frame time
 * from a countdown; below zero, the elapsed count rises, the countdown restarts at TurnDuration
 * and, unless locked, OnNewTurn fires. Awake publishes the instance through CavemenSingleton and
 * OnDestroy clears it.
 */
using UnityEngine;

public class TurnManager : MonoBehaviour 
{
	[HideInInspector]
	public int NBTurnElapsed;

	public float TurnDuration = 1.0f;

	void Start ()
	{
		fTimeSinceLastTurn = TurnDuration;
		NBTurnElapsed = 0;
		_nbLockTurns = 0;
		_locked = false;
	}

	void Awake()
	{
		CavemenSingleton.TurnManager = this;
	}
	
	void OnDestroy()
	{
		CavemenSingleton.TurnManager = null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!CavemenSingleton.InGameFlow.InGame)
			return;

		fTimeSinceLastTurn -= Time.deltaTime;
		if(fTimeSinceLastTurn < 0)
		{		
			NBTurnElapsed ++;
			fTimeSinceLastTurn = TurnDuration;

			CheckLock();			
			if(!_locked && OnNewTurn != null)
			{
				_turn ++;
				OnNewTurn();
			}
		}
	}

	void CheckLock()
	{
		if(_nbLockTurns > 0)
		{
			// With LockTurns(2), the next expiry drops the count to 1 and skips the turn. The one
			// after reaches 0 and raises OnTurnUnlocked, then OnNewTurn, in the same Update.
			if((_nbLockTurns -=1) == 0)
				_locked = false;
			else
				_locked = true;

			if(!_locked && OnTurnUnlocked != null)
				OnTurnUnlocked();
		}

		if(_locked)
		{
			Debug.Log ("[TurnManager] Locked");
		}
	}

	public void LockTurns(int nbTurn)
	{
		_locked = true;
		_nbLockTurns += nbTurn;

		if(OnTurnLocked != null)
			OnTurnLocked();
	}

	//DELEGATES && EVENTS=============================================
	public delegate void OnNewTurnHandler();
	public event OnNewTurnHandler OnNewTurn;

	public event System.Action OnTurnLocked;
	public event System.Action OnTurnUnlocked;

	//  =============================================

	private int _nbLockTurns;
	private bool _locked;
	private int _turn;
	private float fTimeSinceLastTurn;
}
