/*
 * Instantiates a level prefab and remembers the clone so that UnloadLevel can destroy it. Each
 * LoadLevel overwrites the stored reference, so UnloadLevel only destroys the most recent clone.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour 
{
	private static bool _bloadingLevel = false;
	private GameObject _currentLevel;
	[SerializeField]
	private UILabel _loadingText;
	[SerializeField]
	private UIRoot _root;
	[SerializeField]
	private UISlider _slider;
	[SerializeField]
	private Camera _loadingCam;
	private static bool _hasLoadedAScene = false;

	private void Awake() {
	}

	private void OnDestroy() {
	}

	// Use this for initialization
	private void Start ()
	{
		
	}
	
	// Update is called once per frame
	private void Update ()
	{
		
	}

	public void LoadLevel(GameObject levelPrefab)
	{
		_currentLevel = Instantiate(levelPrefab) as GameObject;
	}

	public void UnloadLevel()
	{
		if(_currentLevel != null)
		{
			Destroy(_currentLevel);
		}
	}
}
