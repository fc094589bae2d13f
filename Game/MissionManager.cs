/*
 * Builds a catalogue of missions from XML resources, picks a per-game set for the player's chosen
 * difficulty, and counts completions. Awake creates the containers and calls LoadFromXML, which
 * deserializes each serialized association into a properties object, wraps it in the matching
 * mission class and groups it by difficulty. LoadMissions then fills the current list with named
 * missions first and random distinct ones after, subscribing OnMissionChecked to each. When a
 * mission fires its handler, OnMissionChecked marks it succeeded, bumps the session and stored
 * counters and raises OnMissionSucceeded. OnDestroy detaches any handlers still pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;
public class MissionManager : MonoBehaviour 
{
	public event Action<string>		OnMissionSucceeded;

	/// <summary>
	/// Pairs a resource file name with the full type name of its properties class; the file name
	/// also becomes the mission name and the expected XML root element.
	/// </summary>
	[Serializable]
	public class MissionAssocation
	{
		public String XMLFileName;
		public String propertiesType;
	}
	
	/// <summary>
	/// Underlying values are cast directly to WaveManager.EDifficulty in GetEDifficulty, so
	/// reordering these members changes that mapping.
	/// </summary>
	public enum EMissionDifficulty
	{
		E_EASY = 0,
		E_MEDIUM = 1,
		E_HARD = 2,
		E_TUTORIAL = 3,
	};
	
	public List<IMission> CurrentMissions				{ get { return _currentMissions; } }
	public int NbMissionsSucceeded						{ get { return _nbMissionsSucceeded; } }
	private Dictionary<EMissionDifficulty,List<IMission>>	_allMissions;
	
	private static int _numberOfDifficulty				= Enum.GetNames(typeof(EMissionDifficulty)).Length;

	/// <summary>
	/// Missions whose OnMissionChecked handler is still attached; entries leave when a mission
	/// succeeds, and the rest are detached in OnDestroy.
	/// </summary>
	private List<IMission>	_missionsToUnscribe			= new List<IMission>();
	
	private List<GameObject>			_levelGameObjects;
	private List<IMission> _currentMissions;
	[SerializeField] private int _nbMissionsPerGame;
	[SerializeField] private List<MissionAssocation>	_missions;

	/// <summary>
	/// Mission names tried first by LoadMissions, in order, before random picks fill the remaining
	/// slots.
	/// </summary>
	[SerializeField] private List<string>				_missionNameToLoad = new List<string>();
	
	private int _nbMissionsSucceeded;
	
	private bool _init;
	
	public static string MissionPath = "Missions/";
	
	[SerializeField] private SimpleFx					_soundFirstMissionCompleted;

	#region MonoBehavior

	/// <summary>
	/// The dictionary must exist before LoadFromXML runs, since loading writes into it.
	/// </summary>
	private void	Awake()
	{
		// create dictionnary
		_allMissions		= new Dictionary<EMissionDifficulty, List<IMission>>();
		_currentMissions	= new List<IMission>();
		
		// Init the singleton
		LoadFromXML();
		CavemenSingleton.MissionManager = this;
	}
	
	private void	OnDestroy()
	{
		// remove event 
		foreach (var mission in _missionsToUnscribe)
			mission.Handler -= OnMissionChecked;

		CavemenSingleton.MissionManager = null;
	}
	
	private void	Start()
	{
		_init = true;

	}

	/// <summary>
	/// Only missions that also implement IUpdatable receive a per-frame tick.
	/// </summary>
	private void	Update()
	{
		foreach (var mission in _currentMissions)
		{
			if (mission is IUpdatable)
			{
				IUpdatable m = mission as IUpdatable;
				m.Update();
			}
		}
	}
	
	#endregion
	
	#region missions

	/// <summary>
	/// Reads the stored player setting and turns it into an enum member name, so a stored "medium"
	/// becomes "E_MEDIUM". An empty value falls back to E_EASY, while a value with no matching
	/// member makes Enum.Parse throw.
	/// </summary>
	public EMissionDifficulty	GetSelectedDifficulty()
	{
		EMissionDifficulty	levelSelected = EMissionDifficulty.E_EASY;
		
		string	selectedLevel;
		Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "SelectedLevel", out selectedLevel);
		
		if (!selectedLevel.Equals(String.Empty))
		{
			selectedLevel	= "E_" + selectedLevel.ToUpper();
			levelSelected	= (EMissionDifficulty)Enum.Parse(typeof(EMissionDifficulty), selectedLevel);
		}
		
		return (levelSelected);
	}
	
	/// <summary>
	/// Maps by integer value, so E_HARD (2) becomes the WaveManager member whose value is 2.
	/// </summary>
	private WaveManager.EDifficulty		GetEDifficulty(EMissionDifficulty missionDifficulty)
	{
		int difficulty	= (int)missionDifficulty;
		return ((WaveManager.EDifficulty)difficulty);
	}
	
	/// <summary>
	/// Nothing changes if the selected difficulty has no missions or fewer than _nbMissionsPerGame.
	/// For example, with a quota of 3 and one valid name in _missionNameToLoad, that mission is
	/// added first, then two distinct random missions. Every added mission gets the handler, a
	/// tracking entry and an Init call before joining the list.
	/// </summary>
	public void LoadMissions()
	{
		// verify the mission stack contain the correct number of difficulties
		if (_allMissions.ContainsKey(GetSelectedDifficulty())			==	false
		 || _nbMissionsPerGame											>	_allMissions[GetSelectedDifficulty()].Count)
			return;
		
		DisplayAllMissionName();
		
		// put _nbMissionsPerGame missions in mission lists of selected difficulty
		if (_nbMissionsPerGame > 0)
		{
			_currentMissions.Clear();
			// verify missions name in Variable missionNameToLoad
			for (int index = 0 ; index < _missionNameToLoad.Count && _currentMissions.Count < _nbMissionsPerGame ; ++index)
			{
				string name		= _missionNameToLoad[index];
				IMission mission	= GetMissionByName(name);
				
				if (mission != null)
				{
					mission.Handler += OnMissionChecked;
					_missionsToUnscribe.Add(mission);
					mission.Init();
					_currentMissions.Add(mission);
				}
				
			}
			
			// If the named missions already filled the quota, this pick is discarded because
			// neither loop below adds it.
			IMission randomMission	= GetRandomMission();
			
			// verify if already exists
			while (_currentMissions.Contains(randomMission) && _currentMissions.Count < _nbMissionsPerGame)
			{
				randomMission = GetRandomMission();
			}
			
			// Fill the mission list until _nbMissionPerGame to reach
			while (_currentMissions.Count != _nbMissionsPerGame)
			{
				randomMission.Handler += OnMissionChecked;
				_missionsToUnscribe.Add(randomMission);
				randomMission.Init();
				_currentMissions.Add(randomMission);
				randomMission	= GetRandomMission();
				
				// verify if already exists
				while (_currentMissions.Contains(randomMission) && _currentMissions.Count < _nbMissionsPerGame)
				{
					randomMission = GetRandomMission();
				}
			}
		}
	}
	
	private IMission GetMissionByName(string name)
	{
		EMissionDifficulty		difficulty		= GetSelectedDifficulty();
		
		// Find returns null when no mission of the selected difficulty has this name, and
		// LoadMissions skips such names.
		IMission mission		= _allMissions[difficulty].Find(obj => obj.Name == name);
		
		return (mission);
	}

	private void DisplayAllMissionName()
	{
		EMissionDifficulty difficulty = GetSelectedDifficulty();
		List<IMission> missions	=  _allMissions[difficulty];
		foreach (IMission mission in missions)
		{
			Debug.Log(mission.Name);
		}
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so the index stays within the list.
	/// </summary>
	public IMission GetRandomMission()
	{
		int index				= UnityEngine.Random.Range(0, _allMissions[GetSelectedDifficulty()].Count);
		IMission randomMission	= _allMissions[GetSelectedDifficulty()][index];
		return (randomMission);
	}
	
	private void OnMissionChecked(IEventAnalyzerCaveman sender, EventData data)
	{
		Debug.Log("[MissionManager] Mission checked");
		// Detaching here means a mission counts only once even if its handler fires again.
		_missionsToUnscribe.Remove((IMission)sender);
		(sender as IMission).Handler -= OnMissionChecked;
		
		// set succeeded the mission
		(sender as IMission).Succeeded	= true;
		++_nbMissionsSucceeded;
		
		// stats
		int prevSucceeded = 0;
		// This lifetime total persists in user settings, separately from _nbMissionsSucceeded,
		// which covers only this manager's session.
		Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded", out prevSucceeded);
		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded", prevSucceeded + 1);
		
		if (OnMissionSucceeded != null)
		{
			OnMissionSucceeded((sender as IMission).Name);
		}

		// The sound plays only for the first success of the session.
		if (_nbMissionsSucceeded == 1 && _soundFirstMissionCompleted != null)
			_soundFirstMissionCompleted.StartFx();
	}
	#endregion

	#region XML

	public void RemoveMission(string id)
	{
		_missions.Remove(_missions.Find(assoc => assoc.XMLFileName == id));
	}
	
	public bool ContainsMission(string id)
	{
		return (_missions.Find(assoc => assoc.XMLFileName == id) != null);
	}

	public void AddMission(IMission mission)
	{
		// An association counts as a duplicate only if both the properties type name and the file
		// name match.
		if (_missions.Find(assoc => (assoc.propertiesType == mission.Properties.GetType().ToString()) && assoc.XMLFileName == mission.Name) != null)
			return;

		MissionAssocation assoc = new MissionAssocation();
		assoc.propertiesType = mission.Properties.GetType().ToString();
		assoc.XMLFileName = mission.Name;
		_missions.Add(assoc);
	}
	
	public void		LoadFromXML()
	{
		foreach (MissionAssocation missionAssoc in _missions) 
		{
			Assembly assembly = GetType().Assembly;
			// Assembly.GetType needs the full type name, which matches what Type.ToString stores
			// in AddMission.
			Type missionType = assembly.GetType(missionAssoc.propertiesType);
			
			MissionProperties	properties = DeserializeObject(MissionPath + missionAssoc.XMLFileName, missionType, missionAssoc.XMLFileName)
				as MissionProperties;

			IMission		mission	= null;

			// Properties of any other type leave mission null, so that association is skipped.
			if (properties is BeatMission.BeatMissionProperties)
				mission	= new BeatMission();
			else if (properties is HutMission.HutMissionProperties)
				mission	= new HutMission();
			else if (properties is CollectCardsMission.CollectCardsMissionProperties)
				mission	= new CollectCardsMission();
			else if (properties is CollectCoinsMission.CollectCoinsMissionProperties)
				mission	= new CollectCoinsMission();
				
			if (mission != null)
			{
				mission.Properties = properties;
				mission.Name = missionAssoc.XMLFileName;
				
				// Missions are grouped by the difficulty stored in their properties, not by file.
				if (_allMissions.ContainsKey(mission.Properties.Difficulty) == false)
				{
					_allMissions.Add(mission.Properties.Difficulty, new List<IMission>());
				}
				_allMissions[mission.Properties.Difficulty].Add(mission);
			}
		}
	}
			
		

	public object DeserializeObject(String path , Type type , string rootName)
	{
		// Overriding the root element name means each XML file's root element must carry its file
		// name rather than the type name.
		XmlRootAttribute xRoot = new XmlRootAttribute();
		xRoot.ElementName = rootName; 
		xRoot.IsNullable = true;
		
		XmlSerializer serializer = new XmlSerializer(type,xRoot);
		
		
		// Resources.Load takes a path under a Resources folder without an extension, here
		// "Missions/" plus the file name.
		var _textAsset = Resources.Load(path) as TextAsset;
		
		MemoryStream memStream = new MemoryStream(_textAsset.bytes);
		
		object o = serializer.Deserialize(memStream);
		
		memStream.Close();
		
		return o;
	}

	#endregion
}
