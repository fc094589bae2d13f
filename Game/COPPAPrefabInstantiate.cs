/*
 * Clones the assigned prefab into the scene when this object wakes.
 */
using UnityEngine;
using Valbezo;

public class COPPAPrefabInstantiate : MonoBehaviour
{
    [SerializeField]
    private GameObject _gameObject;

    void Awake()
    {
        Instantiate(_gameObject);
    }
}
