/*
 * Instantiates the ValbezoGame prefab when no ValbezoGame singleton is registered yet, so any
 * scene carrying this component can start the game itself.
 */
using UnityEngine;

public class ValbezoGameInitializer : MonoBehaviour
{
	public GameObject valbezoGamePrefab;
	
	
	private void Awake()
	{
		if (!ValbezoGame.IsInitialized) // ValbezoGame not initialized
		{
			Debug.Log("[ValbezoGameInitializer] ValbezoGame is not initialized yet, instanciate the prefab.");
			Instantiate(valbezoGamePrefab); // Create ValbezoGame
		}
		else // ValbezoGame instance found
		{
			Debug.Log("[ValbezoGameInitializer] ValbezoGame has already been instanciated. Do not re-instantiate the prefab.");
		}
	}
}
