using UnityEngine;

public class Totems : MonoBehaviour {
	public GameObject BurningTotemPrefab;
	public GameObject IceTotemPrefab;
	public GameObject PiercingTotemPrefab;
	// Use this for initialization

	void Awake(){
		

	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
