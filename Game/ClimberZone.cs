/*
 * Destination zone that, when a character arrives, sets the character's cover flag from the
 * inspector setting and hands it a free shoot spot, after registering with the wave manager at
 * start.
 */
using UnityEngine;

public class ClimberZone : DestinationZone
{
	[SerializeField]
	private bool isCover;
	
	public override Vector3 CharacterEntersTheDestinationZone(GameObject character)
	{
		if (_availableShootSpots.Count > 0)
		{
			Character charac = character.GetComponent<Character>();
			
			charac.Covered = isCover;
			
			_reservedPosition--;
			return BlockAnEmptyPosition(character);
		}
		
		Debug.LogError("There is no available position in this shoot zone!");
		// With no free spot left, it logs an error and falls back to the first shoot spot.
		return m_shootSpots[0].position;
	}

	
	protected override void ExtraStart()
	{
		WaveManager waveMan = CavemenSingleton.WaveManagerInstance;
		if (waveMan != null)
		{
			waveMan.registerADestinationZone(this);
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position,"ClimberDest.jpg", false);
	}
}
