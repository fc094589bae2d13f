using UnityEngine;

public class TotemManager : MonoBehaviour {
	public GameObject BurningTotemPrefab;
	public GameObject IceTotemPrefab;
	public GameObject PiercingTotemPrefab;
	// Use this for initialization

	void Awake(){
		CavemenSingleton.TotemManager = this;
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
