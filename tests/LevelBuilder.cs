using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Valbezo.Tests
{
	/// <summary>
	/// Builds, through the game's own types, what a level prefab and the game scene hold for enemies to play a level
	/// (the level layouts and wave patterns are engine data that are not written):
	/// a hexagonal grid of 3 columns by <c>cellsLong</c> rows whose middle column, from its far end down to row 0, is the
	/// spawn point's path; the hut past the end of the path; the managers the code reaches; one enemy prefab (a standard
	/// male human with all its controllers) in the wave manager's pool; and the waves, as the wave-pattern assets that
	/// the wave manager loads with Resources.Load. The in-game flow is in its INGAME state and every Start has run.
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
		public const float FrameSeconds = 1f / 30f;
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
		public MissionManager Missions;
		/// <summary>The enemy prefab (inactive, outside the level) that the wave manager's pool copies.</summary>
		public GameObject EnemyPrefab;

		/// <summary>The path's cells, from the spawn cell to the last cell before the hut.</summary>
		public List<GridCell> PathCells
		{
			get { return Path.oCellsPath; }
		}

		public static LevelBuilder Build(int cellsLong, params WaveSpec[] waves)
		{
			return Build(cellsLong, null, waves);
		}

		/// <summary><paramref name="configure"/> runs before the level wakes up, to set its serialized values (hut hit points, tables...).</summary>
		public static LevelBuilder Build(int cellsLong, Action<LevelBuilder> configure, params WaveSpec[] waves)
		{
			EngineLoop.Reset();
			TestSetup.DropDeadListeners();
			ResetStatic(typeof(CavemenSingleton), "_instance");
			ResetStatic(typeof(EventManagerCaveman), "_instance");
			ResetStatic(typeof(WaveManager), "_nbShootZoneAndSpawnPointAwakenButNotStarted");

			LevelBuilder l = new LevelBuilder();
			l.Root = new GameObject("Level");
			l.Root.SetActive(false);

			GameObject managers = Child(l.Root, "Managers", Vector3.zero);
			l.TurnManager = Add<TurnManager>(managers);
			l.TurnManager.TurnDuration = 1f;
			l.Difficulty = Add<DifficultyManager>(managers);
			l.EnemySettings = Add<EnemiesGlobalSettings>(managers);
			l.Missions = Add<MissionManager>(managers);
			Add<FXManager>(managers);

			l.BuildGrid(cellsLong);
			l.BuildSpawnPoint(cellsLong);

			GameObject hut = Child(l.Root, "Hut", new Vector3(1.5f, 0f, -8f));
			l.Hut = Add<Hut>(hut);
			Add<MeshRenderer>(hut).material = new Material(new Shader());

			l.EnemyPrefab = BuildEnemyPrefab();

			GameObject wm = Child(l.Root, "WaveManager", Vector3.zero);
			l.WaveManager = Add<WaveManager>(wm);
			CharacterPoolManager poolManager = Loaded(wm.GetComponent<CharacterPoolManager>());
			Pool pool = new Pool();
			pool.Prefab = l.EnemyPrefab;
			pool.PoolSize = 4;
			((List<Pool>)Get(poolManager, "_characterPools")).Add(pool);
			l.SetWaves(waves);

			if (configure != null)
			{
				configure(l);
			}

			l.Root.SetActive(true);
			// As LevelManager does on loading a level, and the editor's spline building that the prefab holds.
			l.Hut.hitPointProperties.hitPoint = l.Hut.hitPointProperties.maxHitPoint;
			l.Path.RebuildSpline();
			CavemenSingleton.InGameFlow.Start();
			CavemenSingleton.InGameFlow.StartingEnd();
			EngineLoop.Frame(0f);
			return l;
		}

		/// <summary>Runs frames of 1/30 s for that long.</summary>
		public void RunFrames(float seconds)
		{
			for (float t = 0f; t < seconds - 0.0001f; t += FrameSeconds)
			{
				EngineLoop.Frame(FrameSeconds);
			}
		}

		/// <summary>Runs frames until the condition holds (true) or the time is out (false).</summary>
		public bool RunUntil(Func<bool> condition, float maxSeconds)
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
		/// One enemy of that type spawned at the spawn point as a wave spawns it (a one-unit wave handed to the spawn
		/// point, through the wave manager's pool); null when the spawn point refuses (its first cell is taken).
		/// It falls onto the first cell in 0.8 s, then walks a cell a turn. Meant for a level built without waves: the
		/// spawn point leaves the wave it was spawning for this one.
		/// </summary>
		public Character SpawnEnemy(Character.ECharacterType type = Character.ECharacterType.E_HUMAN_STANDARD_MALE)
		{
			WaveConstructor constructor = new GameObject("SpawnEnemyWave").AddComponent<WaveConstructor>();
			constructor.template = Template(1, 0f);
			constructor.nextWaveCondition = Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL;
			Wave wave = new Wave(Wave.FromWaveConstructor(constructor), new SpawnAndDestinationTemplate(), type);
			UnityEngine.Object.Destroy(constructor.gameObject);

			Character spawned = null;
			Action<SpawnPoint, Character> onSpawn = (sp, ch) => spawned = ch;
			SpawnPoint.characterIsSpawned += onSpawn;
			SpawnPoint.SpawnWave(wave);
			wave.Start();
			wave.Update(); // the rank
			wave.Update(); // the end: the spawn point is free again
			SpawnPoint.characterIsSpawned -= onSpawn;
			return spawned;
		}

		/// <summary>The index on the path of the enemy's cell, -1 when it is on none of them.</summary>
		public int PathIndexOf(Character character)
		{
			return character.CurrentGridCell == null ? -1 : PathCells.IndexOf(character.CurrentGridCell);
		}

		/// <summary>Sets a field as the inspector would (private serialized fields included).</summary>
		public static void Set(object target, string field, object value)
		{
			FindField(target.GetType(), field).SetValue(target, value);
		}

		public static object Get(object target, string field)
		{
			return FindField(target.GetType(), field).GetValue(target);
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
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.position = position;
			return go;
		}

		static T Add<T>(GameObject go) where T : Component
		{
			return Loaded(go.AddComponent<T>());
		}

		static void ResetStatic(Type type, string field)
		{
			FieldInfo f = type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic);
			f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(type.Name, name);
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
}
