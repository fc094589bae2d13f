using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Script managing the Totem behaviors
/// </summary>
public class InGameTotem : MonoBehaviour {
	// Variable to know which type of effect to apply on the character
	public EEffectType	TotemType;
	public GameObject shootFXPrefab;	// Decal FX for shooting
	// Tower definition for each level
	public TotemDPSInformations[]	dpsLevelData;
	private float		fNumberOfElpasedTurns;
	private bool		bShouldLaunchNewProjectile;
	private int			iCurrentLevel;
	private List<GridCell>	oTargetedArea = null; // Cells targeted in range of effect


	/// <summary>
	/// Definition of the different kind of effect a tower can provide.
	/// </summary>
	public enum EEffectType {
		E_FIRE,
		E_ICE,
		E_PIERCING,
	}

	private GridCell currentCell;
	public GridCell CurrentCell {
		get { return currentCell; }
		set { 
			currentCell = value;
			if (currentCell != null)
			{
				oTargetedArea = CavemenSingleton.HexagonalGrid.GetNeighborCells(value, dpsLevelData[iCurrentLevel].GridCellRange);
			}
		}
	}

	/// <summary>
	/// Initialise the behaviours of the Totem with the input data.
	/// </summary>
	/// <param name="oData">Serialized data of the Totem type to cloned.</param>
	public void SetTowerData(TotemCard oData) {
		iCurrentLevel = oData.Upgrade;
		CurrentCell = CurrentCell; //refresh oTargetedArea
	}

	// Use this for initialization
	void Start () {
		bShouldLaunchNewProjectile	= false;
		fNumberOfElpasedTurns		= 0.0f;
		iCurrentLevel				= 0;
	}

	void OnEnable () {
		TurnManager oTurnManager = GameObject.FindObjectOfType(typeof(TurnManager)) as TurnManager;
		
		if(oTurnManager != null) {
			oTurnManager.OnNewTurn += OnNewTurn;
		}
	}
	
	void OnDisable () {
		TurnManager oTurnManager = GameObject.FindObjectOfType(typeof(TurnManager)) as TurnManager;
		
		if(oTurnManager != null) {
			oTurnManager.OnNewTurn -= OnNewTurn;
		}
	}

	private void OnNewTurn()
	{
		bShouldLaunchNewProjectile	= true;
		fNumberOfElpasedTurns++;
	}

	/// <summary>
	/// Search all characters in the zone of effect of the tower.
	/// </summary>
	/// <returns>Return the list of all character in the zone.</returns>
	private List<Character> GetCharacterInZoneOfEffect() {
		List<Character> retValue = new List<Character>();

		foreach(GridCell item in oTargetedArea) {
			if (item.CurrentCharacter != null) {
				retValue.Add(item.CurrentCharacter);
			}
		}

		return retValue;
	}

	/// <summary>
	/// Launch one projectil of the type to apply an effect on one of all characters in range. 
	/// </summary>
	private void LaunchNewProjectile(List<Character> oCharacters) {

        if(oCharacters.Count == 0)
        {
            return;
        }

		int iRandomIndex = UnityEngine.Random.Range(0, oCharacters.Count);
		GameObject oProjectilInstance = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(oCharacters[iRandomIndex].ShootProperties.ProjectilePrefab);
		if(oProjectilInstance != null) {
			PowerProjectileDirectionnal oPJ = oProjectilInstance.GetComponent<PowerProjectileDirectionnal>();
			oPJ.Speed		= dpsLevelData[iCurrentLevel].ProjectilSpeed;
			Vector3 vTemp	= transform.position + (Vector3.up);
			oPJ.SetSource(vTemp);
			oPJ.SetTarget(oCharacters[iRandomIndex].transform);
			oPJ.SetTargetOffset(Vector3.up);
			oPJ.StartFx(delegate(GameObject oProjectileFX) {
				oProjectileFX.GetComponent<AutoDisposablePooledObject>().AutoDispose();
			}, ProjectileHasHit);
		}
	}

    private void ProjectileHasHit(GameObject go)
    {
    }

	// Update is called once per frame
	void Update () {
		// Steel a charge from the tower to launch a missle
		if(bShouldLaunchNewProjectile) {
			bShouldLaunchNewProjectile	= false;

			if(fNumberOfElpasedTurns >= dpsLevelData[iCurrentLevel].EveryXXTurn) {
				fNumberOfElpasedTurns = 0.0f;	// Reset our counter
				List<Character> oCharList = GetCharacterInZoneOfEffect();
				for (int i = 0; i < dpsLevelData[iCurrentLevel].NumberProjectilToLaunch; ++i)
				{
					LaunchNewProjectile(oCharList);
				}
			}
		}
	}

	void OnDrawGizmos() {
	}
}
