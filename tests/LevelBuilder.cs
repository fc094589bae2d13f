using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>
	/// Builds, through the game's own types, the level data that Start's scene loads (level layouts and wave patterns are
	/// engine data that are not written): a hexagonal grid of 3 columns by <c>cellsLong</c> rows whose middle column, from
	/// its far end down to row 0, is the spawn point's path; where the hut stands, past the end of the path; one enemy
	/// prefab (a standard male human with all its controllers) in the wave manager's pool; the waves, as the wave-pattern
	/// assets that the wave manager loads with Resources.Load; the loot that enemies drop. Play plays it from Start's scene.
	/// </summary>
	public sealed class LevelBuilder
	{
		/// <summary>One wave of the pattern: its units (one a rank), the seconds between two ranks, what starts the next wave.</summary>
		public sealed class WaveSpec
		{
			public int Units = 1;
			public float TimeBetween = 3f;
			public Wave.ENextWaveCondition Next = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_FINISHED;
			public float Timer = 1f;

			public WaveSpec(int units, Wave.ENextWaveCondition next = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_FINISHED, float timeBetween = 3f)
			{
				Units = units;
				Next = next;
				TimeBetween = timeBetween;
			}
		}

		public const float CellWidth = 2f;
		public const float InnerRectWidth = 1f;
		public const float CellHeight = 1.732f;
		public const float FrameSeconds = global::Start.Program.FrameSeconds;
		public const string WaveCategory = "Assets/Level/Resources/Waves/Test";
		const string PatternListPath = "Waves/WavePatterns/WavePatternList";
		const string PatternPath = "Waves/Test/Pattern";

		public GameObject Root;
		public HexagonalGrid Grid;
		public SpawnPoint SpawnPoint;
		public HexagonalPath Path;
		public DestinationZone DestinationZone;
		public Hut Hut;
		public WaveManager WaveManager;
		public TurnManager TurnManager;
		public DifficultyManager Difficulty;
		public EnemiesGlobalSettings EnemySettings;
		/// <summary>The enemy prefab (inactive, outside the level) that the wave manager's pool copies.</summary>
		public GameObject EnemyPrefab;

		/// <summary>The path's cells, from the spawn cell to the last cell before the hut.</summary>
		public List<GridCell> PathCells
		{
			get { return Path.oCellsPath; }
		}

		/// <summary>The level data handed to Start's scene: its length in cells (none: no level is handed in, Start's own blank one loads), its waves, what it sets on its prefab and the scene's hut before it loads.</summary>
		public int Cells = 4;
		public WaveSpec[] Waves;
		public Action<LevelBuilder> Configure;
		/// <summary>The enemy hits that bring the scene's hut down: the enemy's damage is set from the hut's hit points (none: its own damage).</summary>
		public int HutHits;

		/// <summary>A launch of the start as a new process makes it: <paramref name="buildConfig"/> first, Start's scene booted, <paramref name="loaded"/> told of the scenes it loads, a second of frames.</summary>
		public static void Launch(Action buildConfig = null, Action<string> loaded = null)
		{
			TestSetup.NewProcess();
			if (buildConfig != null)
			{
				buildConfig();
			}
			global::Start.Scenes.Boot();
			EngineLoop.LevelLoaded += loaded;
			global::Start.Program.RunFrames(1f);
		}

		/// <summary>A tap on the active object of that path, then frames for the screens to switch.</summary>
		public static void Tap(string path)
		{
			GameObject target = GameObject.Find(path);
			Assert.True(target != null, "no active " + path);
			UICamera.Tap(target);
			global::Start.Program.RunFrames(0.7f);
		}

		/// <summary>
		/// A first launch on a new save whose scene gets this level: the sign-in question declined, no cards (a test deals its own),
		/// the tutorial ended unless said; with a <paramref name="collection"/>, those cards saved and the next launch.
		/// </summary>
		public LevelBuilder FirstLaunch(bool tutorialEnded = true, Action buildConfig = null, params LootItem[] collection)
		{
			UserSettingsSerialization.CleanSave();
			Relaunch(buildConfig);
			Tap("PopupConfirm(Clone)/No");
			PlayerCardManager cards = CavemenSingleton.PlayerCardManager;
			cards.CleanCardDatabase();
			if (tutorialEnded)
			{
				TutorialEnded();
			}
			if (collection.Length > 0)
			{
				foreach (LootItem card in collection)
				{
					if (card is PowerCard)
						cards.AddPowerCard((PowerCard)card);
					else
						cards.AddPassiveCard((PassiveCard)card);
				}
				cards.SetDatabaseInSave();
				EngineLoop.Quit();
				Relaunch();
			}
			Input.SetMouse(Vector2.zero, false);
			return this;
		}

		/// <summary>The next launch (a new process on the same save), whose scene gets this level as it loads.</summary>
		public LevelBuilder Relaunch(Action buildConfig = null)
		{
			Action<string> loaded = null;
			loaded = scene =>
			{
				EngineLoop.LevelLoaded -= loaded;
				if (Cells > 0)
				{
					HandIn();
				}
			};
			Launch(buildConfig, loaded);
			return this;
		}

		/// <summary>
		/// The level that the scene's LevelManager loads for each difficulty (its inspector table) in place of Start's blank one,
		/// with what goes with its layout: where the hut stands (past the end of the path), the camera's borders. Configure then
		/// runs on the level's prefab and the scene's hut (the enemy's damage set first from <see cref="HutHits"/>).
		/// </summary>
		void HandIn()
		{
			Build();
			LevelManager levels = CavemenSingleton.LevelManager;
			LevelManager.MissionData[] missions = (LevelManager.MissionData[])Get(levels, "_missionData");
			foreach (LevelManager.MissionData data in missions)
			{
				data.LevelPrefab = new List<GameObject> { Root };
				data.LevelGround.transform.Find("Hut").position = new Vector3(1.5f, 0f, -8f);
			}
			GameModeCavemenScreen modes = (GameModeCavemenScreen)Resources.FindObjectsOfTypeAll(typeof(GameModeCavemenScreen))[0];
			foreach (KeyValuePair<string, float> limit in new Dictionary<string, float> { { "leftLimit", 10f }, { "rightLimit", -15f }, { "topLimit", -30f }, { "botLimit", 40f } })
			{
				Set(modes, limit.Key, new[] { limit.Value, limit.Value, limit.Value });
			}
			Hut = missions[(int)MissionManager.EMissionDifficulty.E_EASY].LevelGround.transform.Find("Hut").GetComponent<Hut>();
			if (HutHits > 0)
			{
				Set(EnemyPrefab.GetComponent<Character>(), "_baseDamage", (Hut.hitPointProperties.maxHitPoint + HutHits - 1) / HutHits);
			}
			if (Configure != null)
			{
				Configure(this);
			}
		}

		/// <summary>The main menu's Play, the game-mode screen's mode of that name, then its Play: the level loads (a level handed in is then held).</summary>
		public LevelBuilder Play(string mode = "Easy")
		{
			Tap("MainMenu/Play");
			Tap("GameMode/" + mode + "/Button_" + mode);
			UICamera.Tap(GameObject.Find("GameMode/PlayLevel"));
			return Cells > 0 ? Loads(null) : this;
		}

		/// <summary>
		/// Frames until a new level (not <paramref name="previous"/>) is loaded; then the fields hold the live level, whose game
		/// starts in the next frames (the first wave, the hand dealt, then the HUD).
		/// </summary>
		public LevelBuilder Loads(GameObject previous)
		{
			LevelManager levels = CavemenSingleton.LevelManager;
			Assert.True(RunUntil(() => levels.GetLevelPrefab() != null && levels.GetLevelPrefab() != previous, 10f));
			Root = levels.GetLevelPrefab();
			Grid = Root.GetComponentInChildren<HexagonalGrid>();
			SpawnPoint = Root.GetComponentInChildren<SpawnPoint>();
			Path = SpawnPoint.GetComponent<HexagonalPath>();
			DestinationZone = SpawnPoint.GetComponent<DestinationZone>();
			// The splines between the cells, which the editor builds into the level prefab.
			Path.RebuildSpline();
			Hut = CavemenSingleton.Hut;
			WaveManager = CavemenSingleton.WaveManagerInstance;
			TurnManager = CavemenSingleton.TurnManager;
			Difficulty = CavemenSingleton.DifficultyManager;
			EnemySettings = CavemenSingleton.EnemiesGlobalSettings;
			// The level's scripts have started.
			RunFrames(2 * FrameSeconds);
			return this;
		}

		/// <summary>The scene's mission manager (which draws a game's missions at random) has drawn that mission for the game.</summary>
		public static bool Drawn(string mission)
		{
			return CavemenSingleton.MissionManager.CurrentMissions.Exists(m => m.Name == mission);
		}

		/// <summary>What a session saves once the tutorial has ended and the tips of the scene's tutorial manager have shown.</summary>
		public static void TutorialEnded()
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			foreach (ConditionnalTuto tip in (List<ConditionnalTuto>)Get(CavemenSingleton.ConditionalTutoManager, "_tutoListPrefab"))
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.eProgress, (string)Get(tip, "_saveEntry"), true);
			}
		}

		/// <summary>The level's prefab (outside the scene): its grid, spawn point and path, the enemy in its wave manager's pool, the waves.</summary>
		void Build()
		{
			Root = TestWorld.Prefab("Level");
			Add<MeshRenderer>(Root).material = new Material(new Shader());
			BuildGrid(Cells);
			BuildSpawnPoint(Cells);
			EnemyPrefab = BuildEnemyPrefab();
			WaveManager = Add<WaveManager>(Child(Root, "WaveManager", Vector3.zero));
			Pool pool = new Pool();
			pool.Prefab = EnemyPrefab;
			pool.PoolSize = 4;
			((List<Pool>)Get(Loaded(WaveManager.GetComponent<CharacterPoolManager>()), "_characterPools")).Add(pool);
			SetWaves(Waves);
		}

		/// <summary>A screen or popup of that path is shown.</summary>
		public static bool Shown(string screen)
		{
			GameObject go = GameObject.Find(screen);
			return go != null && go.activeInHierarchy;
		}

		/// <summary>Frames until that screen is shown and the switch to it has ended (its buttons take taps).</summary>
		public static bool WaitForScreen(string screen, float maxSeconds)
		{
			return RunUntil(() => Shown(screen) && !NavigationManager.IsSwitching, maxSeconds);
		}

		public static string Text(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>An enemy of the level that has landed on the path (null when none has).</summary>
		public Character LandedEnemy()
		{
			foreach (GameObject go in WaveManager.ActiveEnnemies)
			{
				Character c = go.GetComponent<Character>();
				if (c.CurrentGridCell != null && c.IsAlive)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>Frames until the game is on: the waves have started, the hand is dealt, the HUD shows and every Start has run.</summary>
		public void RunUntilPlaying()
		{
			Assert.True(RunUntil(() => CavemenSingleton.HUDInGameController != null && (CavemenSingleton.InGameFlow.InGame || CavemenSingleton.InGameFlow.InTuto), 10f));
			RunFrames(2 * FrameSeconds);
		}

		/// <summary>Runs frames of 1/30 s for that long, as the start does.</summary>
		public static void RunFrames(float seconds)
		{
			global::Start.Program.RunFrames(seconds);
		}

		/// <summary>Runs frames until the condition holds (true) or the time is out (false).</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0f; t < maxSeconds; t += FrameSeconds)
			{
				if (condition())
				{
					return true;
				}
				EngineLoop.Frame(FrameSeconds);
			}
			return condition();
		}

		/// <summary>
		/// One enemy of that type spawned at the spawn point as a wave spawns it: a one-unit wave first in the wave manager's list,
		/// launched as a tutorial step launches one, run by the frames; null when the spawn point refuses (its first cell is taken).
		/// It falls onto the first cell in 0.8 s, then walks a cell a turn.
		/// </summary>
		public Character SpawnEnemy(Character.ECharacterType type = Character.ECharacterType.E_HUMAN_STANDARD_MALE)
		{
			WaveConstructor constructor = new GameObject("SpawnEnemyWave").AddComponent<WaveConstructor>();
			constructor.template = Template(1, 0f);
			constructor.nextWaveCondition = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL;
			Wave wave = new Wave(Wave.FromWaveConstructor(constructor), new SpawnAndDestinationTemplate(), type);
			UnityEngine.Object.Destroy(constructor.gameObject);

			Character spawned = null;
			bool ended = false;
			Action<SpawnPoint, Character> onSpawn = (sp, ch) => spawned = ch;
			SpawnPoint.characterIsSpawned += onSpawn;
			wave.WaveEndEvent += w => ended = true;
			((LinkedList<Wave>)Get(WaveManager, "_waveList")).AddFirst(wave);
			WaveManager.LaunchWave();
			Assert.True(RunUntil(() => ended, 2f));
			SpawnPoint.characterIsSpawned -= onSpawn;
			return spawned;
		}

		/// <summary>The index on the path of the enemy's cell, -1 when it is on none of them.</summary>
		public int PathIndexOf(Character character)
		{
			return character.CurrentGridCell == null ? -1 : PathCells.IndexOf(character.CurrentGridCell);
		}

		/// <summary>Sets a field as the inspector would (private serialized fields included): TestSetup.Set, under the name the level's callers use.</summary>
		public static void Set(object target, string field, object value)
		{
			TestSetup.Set(target, field, value);
		}

		public static object Get(object target, string field)
		{
			return TestSetup.Get(target, field);
		}

		/// <summary>
		/// What loading a prefab gives the serialized fields that it leaves empty, as the engine's serializer does: an empty
		/// list, array or string, a serializable object with its defaults (filled the same way inside).
		/// </summary>
		public static T Loaded<T>(T obj) where T : class
		{
			Fill(obj, 0);
			return obj;
		}

		/// <summary>Loot tables of the level that always drop what the asset gives.</summary>
		public static LootTableSet Drops(GameObject level, LootItemGen drop)
		{
			LootTableSet tables = TestWorld.Child(level, "LootTables").AddComponent<LootTableSet>();
			Set(tables, "_lootTableList", new List<LootTable> { new LootTable(new List<LootTable.LootTableEntry> { new LootTable.LootTableEntry(drop, 1f) }, 0f, 1) });
			return tables;
		}

		// ---- the parts ----

		void BuildGrid(int cellsLong)
		{
			GameObject gridObject = Child(Root, "Grid", Vector3.zero);
			Grid = Add<HexagonalGrid>(gridObject);
			Grid._NBColumn = 3;
			Grid._NBRow = cellsLong;
			Grid._CellWidth = CellWidth;
			Grid._InnerRectWidth = InnerRectWidth;
			Grid._CellHeight = CellHeight;
			// Where HexagonalGrid.CreateChilds puts the cells.
			for (int x = 0; x < Grid._NBColumn; x++)
			{
				for (int y = 0; y < cellsLong; y++)
				{
					Vector3 position = new Vector3(x * ((CellWidth - InnerRectWidth) / 2 + InnerRectWidth), 0f, y * CellHeight + (x % 2) * CellHeight / 2);
					GridCell cell = Add<GridCell>(Child(gridObject, "Cell " + x + "," + y, position));
					cell._XPos = x;
					cell._YPos = y;
					cell.HexGrid = Grid;
					cell._FreezePosition = position;
				}
			}
		}

		void BuildSpawnPoint(int cellsLong)
		{
			GameObject spawn = Child(Root, "SpawnPoint", Vector3.zero);
			SpawnPoint = Add<SpawnPoint>(spawn);
			Path = Add<HexagonalPath>(spawn);
			Path.oCellsPath = new List<GridCell>();
			for (int y = cellsLong - 1; y >= 0; y--)
			{
				Path.oCellsPath.Add(Grid.transform.Find("Cell 1," + y).GetComponent<GridCell>());
			}
			// The spots in front of the hut, off the grid.
			Add<DestinationPathArray>(spawn).points = new Vector3[] { new Vector3(1.5f, 0f, -6f), new Vector3(0.5f, 0f, -6.5f), new Vector3(2.5f, 0f, -6.5f) };
			DestinationZone = Add<DestinationZone>(spawn);
		}

		static GameObject BuildEnemyPrefab()
		{
			GameObject prefab = new GameObject("HumanStandardMale");
			prefab.SetActive(false);
			Material material = new Material(new Shader());
			Character character = Add<Character>(prefab);
			character.characterType = Character.ECharacterType.E_HUMAN_STANDARD_MALE;
			MeshRenderer renderer = Add<MeshRenderer>(prefab);
			renderer.material = material;
			Set(character, "_enemyRenderer", renderer);
			Add<BoxCollider>(prefab);
			CharacterIconsFeedback icons = Add<CharacterIconsFeedback>(prefab);
			Set(icons, "_forestIcone", Child(prefab, "ForestIcon", Vector3.zero));
			Set(icons, "_desertIcone", Child(prefab, "DesertIcon", Vector3.zero));
			Add<CharacterJumpAnimation>(prefab);
			Add<CharacterControllerSpawn>(prefab);
			Add<CharacterControllerWaitNextTurn>(prefab);
			Add<CharacterControllerWalking>(prefab);
			Add<CharacterControllerShootAndDie>(prefab);
			Add<CharacterControllerEndGame>(prefab);
			Add<CharacterControllerDiedAndContinue>(prefab);
			Add<CharacterControllerSimpleDeath>(prefab);
			Set(Add<CharacterControllerFireDeath>(prefab), "_characterRenderer", renderer);
			Set(Add<CharacterControllerIceDeath>(prefab), "_characterMesh", renderer);
			Add<CharacterControllerPiercingDeath>(prefab);
			CharacterFireHitFeedback fire = Add<CharacterFireHitFeedback>(prefab);
			Set(fire, "_burnMaterialPrefab", material);
			Set(fire, "_characterRenderer", renderer);
			Add<CharacterIceHitFeedback>(prefab);
			CharacterPiercingHitFeedback piercing = Add<CharacterPiercingHitFeedback>(prefab);
			Set(piercing, "_effectMaterialPrefab", material);
			Set(piercing, "_characterRenderer", renderer);
			return prefab;
		}

		void SetWaves(WaveSpec[] waves)
		{
			if (waves == null || waves.Length == 0)
			{
				Resources.SetAsset(PatternListPath, null);
				return;
			}
			GameObject holder = Child(Root, "WavePattern", Vector3.zero);
			WavePattern pattern = new WavePattern();
			foreach (WaveSpec spec in waves)
			{
				WaveConstructor constructor = holder.AddComponent<WaveConstructor>();
				constructor.template = Template(spec.Units, spec.TimeBetween);
				constructor.nextWaveCondition = spec.Next;
				constructor.waveTimer = spec.Timer;
				pattern.waveList.Add(constructor);
			}
			FileNameList list = new FileNameList();
			list.fileNameList.Add(WaveCategory + "/Pattern");
			Resources.SetAsset(PatternListPath, list);
			Resources.SetAsset(PatternPath, pattern);

			WaveManager.WavePatternCategory category = new WaveManager.WavePatternCategory(WaveCategory, false);
			category.spawnAndDestinationTemplate = new SpawnAndDestinationTemplate();
			WaveManager.missions[(int)WaveManager.EMission.E_MISSION_EASY].startWavePatternCategories.Add(category);
		}

		static WaveTemplate Template(int units, float timeBetween)
		{
			WaveTemplate template = new WaveTemplate();
			template.totalNumberOfUnits = units;
			template.numberOfCharInARank = 1;
			template.timeBetween = timeBetween;
			return template;
		}

		// ---- helpers ----

		static GameObject Child(GameObject parent, string name, Vector3 position)
		{
			GameObject go = TestWorld.Child(parent, name);
			go.transform.position = position;
			return go;
		}

		static T Add<T>(GameObject go) where T : Component
		{
			return Loaded(go.AddComponent<T>());
		}

		static void Fill(object obj, int depth)
		{
			if (depth > 7)
			{
				return;
			}
			for (Type t = obj.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					Type ft = f.FieldType;
					object value = f.GetValue(obj);
					if (value == null)
					{
						if (ft == typeof(string))
						{
							value = string.Empty;
						}
						else if (ft.IsArray)
						{
							value = Array.CreateInstance(ft.GetElementType(), 0);
						}
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						{
							value = Activator.CreateInstance(ft);
						}
						else if (IsSerializableClass(ft))
						{
							value = Activator.CreateInstance(ft, true);
						}
						else
						{
							continue;
						}
						f.SetValue(obj, value);
					}
					if (IsSerializableClass(value.GetType()))
					{
						Fill(value, depth + 1);
					}
				}
			}
		}

		static bool IsSerializableClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && !type.IsArray && type != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(type)
				&& type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
		}
	}

	/// <summary>A level that the player plays through the game camera: frames, a finger on the ground, the enemies that come.</summary>
	public class PlayedLevel
	{
		public LevelBuilder Level;
		public Camera Camera;

		public void Wait(float seconds)
		{
			LevelBuilder.RunFrames(seconds);
		}

		public Vector2 ScreenPoint(Vector3 world)
		{
			Vector3 p = Camera.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}

		/// <summary>A finger down on that point of the ground for a frame, then up.</summary>
		public void Tap(Vector3 world)
		{
			Input.SetMouse(ScreenPoint(world), true);
			EngineLoop.Frame(LevelBuilder.FrameSeconds);
			Input.SetMouse(ScreenPoint(world), false);
			EngineLoop.Frame(LevelBuilder.FrameSeconds);
		}

		/// <summary>A finger held on that point of the ground for that long, then lifted.</summary>
		public void LongPress(Vector3 world, float seconds)
		{
			Input.SetMouse(ScreenPoint(world), true);
			Wait(seconds);
			Input.SetMouse(ScreenPoint(world), false);
			EngineLoop.Frame(LevelBuilder.FrameSeconds);
		}

		/// <summary>A new enemy, landed on the path's first cell.</summary>
		public Character Enemy()
		{
			Character enemy = Level.SpawnEnemy();
			Assert.NotNull(enemy);
			Assert.True(LevelBuilder.RunUntil(() => enemy.CurrentGridCell != null, 3f));
			return enemy;
		}
	}
}
