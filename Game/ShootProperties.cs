using UnityEngine;
using System;

[Serializable]
public class ShootProperties
{
    //Damages properties
    [SerializeField] DamageProperties _damage = new DamageProperties();
    //Cooldown of the shoot.
    [SerializeField] float _shootCooldown = 5.0f;
    //The prefab of the projectile to instantiate
    [SerializeField] GameObject _projectilePrefab;
    //Defines wether the character can shoot from a distance or not.
    [SerializeField] bool _distanceShoot = false;
    //Where the projectile is instantiated.
    [SerializeField] Vector3 _projectileOffset = Vector3.zero;
    //The projectile speed
    [SerializeField] float _projectileSpeed = 300.0f;

    Character _character;

    [HideInInspector] public NoStopShootZone noStopShootZone;
    [HideInInspector] public int shootSpot = -1;
    [HideInInspector] public int noStopShootSpot = -1;
    public DestinationZone shootZoneDestination;


    public DamageProperties DamageProperties
    {
        get
        {
            return _damage;
        }
    }

    public float ShootCooldown
    {
        get
        {
            return _shootCooldown;
        }
    }

    public GameObject ProjectilePrefab
    {
        get
        {
            return _projectilePrefab;
        }
    }

    public bool DistanceShoot
    {
        get
        {
            return _distanceShoot;
        }
    }

    public Vector3 ProjectileOffset
    {
        get
        {
            return _projectileOffset;
        }
    }

    public float ProjectileSpeed
    {
        get
        {
            return _projectileSpeed;
        }
    }

    public void Init(Character character)
    {
        shootSpot = -1;
        noStopShootSpot = -1;
        _character = character;
    }
}
