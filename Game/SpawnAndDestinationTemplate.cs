/*
 * ScriptableObject asset holding two lists, ordered by preference: destination zone types and
 * spawn point types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class SpawnAndDestinationTemplate : ScriptableObject
{
	public List<DestinationZone.EDestinationZoneType> preferedDestinationZoneOrder = new List<DestinationZone.EDestinationZoneType>();	
	public List<SpawnPoint.ESpawnPointType> preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>();
}
