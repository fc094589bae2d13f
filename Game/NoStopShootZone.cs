/*
 * A destination zone whose spots are taken and released directly, with no reservation step.
 * CharacterEntersTheShootZone assigns a free spot and subscribes to the character's events, and
 * CharacterLeaveTheShootZone undoes all of it. The spot index and this zone are stored in the
 * character's noStopShootSpot and noStopShootZone fields rather than in shootSpot. nextPath
 * exposes a serialized ValbezoPath.
 */
using UnityEngine;

[RequireComponent(typeof(EditablePointArray))]
public class NoStopShootZone : DestinationZone {

    public ValbezoPath nextPath { get { return _nextPath; } }

    #region public API 

    public Vector3 CharacterEntersTheShootZone(GameObject character)
    {
        if (_availableShootSpots.Count > 0)
        {
            Character characterScript = character.GetComponent<Character>();

            // Reserve the spot
            characterScript.SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;

            return BlockAnEmptyPosition(character);
        }
        else
        {
            Debug.LogError("There is no available position in this shoot zone!");
            // With no free spot it logs an error and returns the zero vector.
            return new Vector3();
        }
    }

    /// <summary>
    /// Expects the character to hold a spot in this zone now; its noStopShootSpot index is returned
    /// to the free set.
    /// </summary>
    public void CharacterLeaveTheShootZone(GameObject character)
    {
        Character charScript = character.GetComponent<Character>();

        // Remove the callback
        charScript.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;

        charScript.Covered = false;

        // Update spot  
        int shootSpot = charScript.ShootProperties.noStopShootSpot;
        m_shootSpots[shootSpot].character = null;

        // Update character
        charScript.ShootProperties.noStopShootSpot = -1;
        charScript.ShootProperties.noStopShootZone = null;

        // Update available spot list
        _availableShootSpots.Add(shootSpot);
    }

    #endregion

    /// <summary>
    /// Chooses a spot the same way as the base method, taking the first index the HashSet yields,
    /// but records it in the no-stop fields. Callers must first check that the free set is
    /// non-empty.
    /// </summary>
    private Vector3 BlockAnEmptyPosition(GameObject character)
    {
        var enumerator = _availableShootSpots.GetEnumerator();
        enumerator.MoveNext();
        int firstAvailableShootSpot = enumerator.Current;

        Character characterScript = character.GetComponent<Character>();
        characterScript.ShootProperties.noStopShootSpot = firstAvailableShootSpot;
        characterScript.ShootProperties.noStopShootZone = this;

        _availableShootSpots.Remove(firstAvailableShootSpot);

        m_shootSpots[firstAvailableShootSpot].character = character;
        ShootSpot spot = m_shootSpots[firstAvailableShootSpot];

        return spot.position;
    }

    [SerializeField]
    private ValbezoPath _nextPath;

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "NoStopShootZone.png", false);
    }

    void OnDrawGizmosSelected()
    {
    }

    void Start()
    {

    }
}
