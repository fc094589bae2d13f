/*
 * A destination zone that can act as cover and drives cover feedback effects. Entering sets the
 * character's Covered flag from isCover. LaunchCoverFeedback plays a pooled effect at the zone,
 * then every registered CoverFeedback.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShootZone : DestinationZone
{
    [SerializeField]
    private bool isCover;

    private HashSet<CoverFeedback> _coverFeedbacks = new HashSet<CoverFeedback>();

    public bool IsCover { get { return isCover; } }
    /// <summary>
    /// Returns a copy, so callers cannot add or remove registrations through it.
    /// </summary>
    public HashSet<CoverFeedback> CoverFeedbacks { get { return new HashSet<CoverFeedback>(_coverFeedbacks); } }

    public void RegisterCoverFeedback(CoverFeedback feedback)
    {
        _coverFeedbacks.Add(feedback);
    }
    
    public override Vector3 CharacterEntersTheDestinationZone(GameObject character)
    {
        if (_availableShootSpots.Count > 0)
        {
            Character characterScript = character.GetComponent<Character>();
            // Unlike the base class, this override releases the reservation below whether or not
            // LimitWithCharacterShootZoneReservation is set.
            characterScript.Covered = isCover;

            // Empty this ShootZone Reservation
            _reservedPosition--;

            return BlockAnEmptyPosition(character);
        }
        else
        {
            Debug.LogError("There is no available position in this shoot zone!");
            return m_shootSpots[0].position;
        }
    }

    protected override void ExtraStart()
    {
        WaveManager waveManager = CavemenSingleton.WaveManagerInstance;
        if (waveManager != null)
            waveManager.registerADestinationZone(this);
    }

    public void LaunchCoverFeedback()
    {
        var feedback = CoverFeedbackManager.Instance.GetCoverFeedbackInstance();
        if (feedback != null)
        {
            feedback.transform.position = transform.position;
            // The pooled effect returns itself to the pool through AutoDispose once it finishes.
            feedback.GetComponent<SimpleFx>().StartFx((GameObject sender) =>
                {
                    sender.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                });
        }

        foreach (var item in _coverFeedbacks)
        {
            item.LaunchFeedback();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "ShootZone.png", false);
    }
}
