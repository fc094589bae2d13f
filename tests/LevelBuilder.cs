using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Valbezo.Game;
using Xunit;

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
			TestSetup.ClearInstances(typeof(CavemenSingleton), typeof(EventManagerCaveman));
			TestSetup.ClearStatic(typeof(WaveManager), "_nbShootZoneAndSpawnPointAwakenButNotStarted");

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

		/// <summary>A launch of the start as a new process makes it: Start's scene booted, a second of frames.</summary>
		public static void Launch()
		{
			TestSetup.NewProcess();
			TestSetup.ClearStatic(typeof(WaveManager), "_nbShootZoneAndSpawnPointAwakenButNotStarted");
			global::Start.Scenes.Boot();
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
		/// This level played from Start's scene as a player reaches it: a first launch (the sign-in question declined, the
		/// tutorial ended); with a <paramref name="collection"/>, the cards that an earlier session saved and the next launch
		/// (without, a new player's starter cards); the menu's Play,
		/// the easy mode and its Play. The level that the scene's LevelManager loads is built here (grid, spawn point and path,
		/// enemy, waves) and the hut stands past the path's end. <paramref name="configure"/> runs before it loads, on the level
		/// prefab and the scene's hut and tables (turns, difficulty, enemies' settings); then the fields hold the live level,
		/// loaded, whose game starts in the next frames (the first wave, the hand dealt, then the HUD).
		/// </summary>
		public static LevelBuilder Play(LootItem[] collection, int cellsLong, Action<LevelBuilder> configure, params WaveSpec[] waves)
		{
			UserSettingsSerialization.CleanSave();
			Launch();
			Tap("PopupConfirm(Clone)/No");
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			if (collection != null)
			{
				EngineLoop.Quit();
				TestSetup.NewProcess();
				PlayerCardDatabase database = new PlayerCardDatabase();
				foreach (LootItem card in collection)
				{
					if (card is PowerCard)
						database._playerPowerCards.Add(Guid.NewGuid().ToString(), (PowerCard)card);
					else
						database._playerPassiveCards.Add(Guid.NewGuid().ToString(), (PassiveCard)card);
				}
				UserSettings.Instance.SetStoredValue(EEnvDict.GameConfig, PlayerCardManager.SAVE_ENTRY_NAME, database);
				Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Save());
				Launch();
			}
			Input.SetMouse(Vector2.zero, false);
			LevelBuilder l = Prefab(cellsLong, waves);
			LevelManager levels = CavemenSingleton.LevelManager;
			LevelManager.MissionData[] missions = (LevelManager.MissionData[])Get(levels, "_missionData");
			foreach (LevelManager.MissionData data in missions)
			{
				data.LevelPrefab = new List<GameObject> { l.Root };
			}
			GameObject powers = (GameObject)Get(levels, "_powerPrefab");
			l.TurnManager = ((GameObject)Get(levels, "_turnManagerPrefab")).GetComponent<TurnManager>();
			l.Difficulty = powers.GetComponent<DifficultyManager>();
			l.EnemySettings = powers.GetComponent<EnemiesGlobalSettings>();
			l.Missions = CavemenSingleton.MissionManager;
			l.Hut = missions[(int)MissionManager.EMissionDifficulty.E_EASY].LevelGround.GetComponentsInChildren<Hut>(true)[0];
			l.Hut.transform.position = new Vector3(1.5f, 0f, -8f);
			if (configure != null)
			{
				configure(l);
			}

			Tap("MainMenu/Play");
			Tap("GameMode/Easy/Button_Easy");
			// Its Play: frames until the level is there.
			UICamera.Tap(GameObject.Find("GameMode/PlayLevel"));
			Assert.True(l.RunUntil(() => levels.GetLevelPrefab() != null, 10f));
			l.Root = levels.GetLevelPrefab();
			l.Grid = l.Root.GetComponentInChildren<HexagonalGrid>();
			l.SpawnPoint = l.Root.GetComponentInChildren<SpawnPoint>();
			l.Path = l.SpawnPoint.GetComponent<HexagonalPath>();
			l.DestinationZone = l.SpawnPoint.GetComponent<DestinationZone>();
			// The splines between the cells, which the editor builds into the level prefab.
			l.Path.RebuildSpline();
			Assert.Same(l.Hut, CavemenSingleton.Hut);
			l.WaveManager = CavemenSingleton.WaveManagerInstance;
			l.TurnManager = CavemenSingleton.TurnManager;
			l.Difficulty = CavemenSingleton.DifficultyManager;
			l.EnemySettings = CavemenSingleton.EnemiesGlobalSettings;
			return l;
		}

		/// <summary>The level's prefab (outside the scene): its grid, spawn point and path, the enemy in its wave manager's pool, the waves.</summary>
		public static LevelBuilder Prefab(int cellsLong, params WaveSpec[] waves)
		{
			LevelBuilder l = new LevelBuilder();
			l.Root = TestWorld.Prefab("Level");
			Add<MeshRenderer>(l.Root).material = new Material(new Shader());
			l.BuildGrid(cellsLong);
			l.BuildSpawnPoint(cellsLong);
			l.EnemyPrefab = BuildEnemyPrefab();
			l.WaveManager = Add<WaveManager>(Child(l.Root, "WaveManager", Vector3.zero));
			Pool pool = new Pool();
			pool.Prefab = l.EnemyPrefab;
			pool.PoolSize = 4;
			((List<Pool>)Get(Loaded(l.WaveManager.GetComponent<CharacterPoolManager>()), "_characterPools")).Add(pool);
			l.SetWaves(waves);
			return l;
		}

		/// <summary>Frames until the game is on: the waves have started, the hand is dealt, the HUD shows and every Start has run.</summary>
		public void RunUntilPlaying()
		{
			Assert.True(RunUntil(() => CavemenSingleton.HUDInGameController != null && CavemenSingleton.InGameFlow.InGame, 10f));
			RunFrames(2 * FrameSeconds);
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

		// ---- what the game scene and the level's prefabs add, as several tests build it ----

		/// <summary>The powers' tables: rock projectiles for the cards of those effects (the fire's with its flames), the rock's cooldown.</summary>
		public static void PowerTables(PowerManager manager, float rockCooldown, params PowerCard.EEffectType[] effects)
		{
			List<PowerManager.PowerEffectsMeshAssociation> meshes = new List<PowerManager.PowerEffectsMeshAssociation>();
			foreach (PowerCard.EEffectType effect in effects)
			{
				PowerManager.PowerEffectsTypeMeshAssociation rock = new PowerManager.PowerEffectsTypeMeshAssociation();
				Set(rock, "_type", PowerCard.EProjectileType.ROCK);
				Set(rock, "_prefabMeshModel", TestWorld.Prefab("Rock", typeof(MeshFilter), typeof(MeshRenderer)));
				PowerManager.PowerEffectsMeshAssociation byEffect = new PowerManager.PowerEffectsMeshAssociation();
				Set(byEffect, "_effectType", effect);
				Set(byEffect, "_prefabMeshEffectsType", new List<PowerManager.PowerEffectsTypeMeshAssociation> { rock });
				meshes.Add(byEffect);
			}
			Set(manager, "_powerEffectsMeshes", meshes);

			PowerManager.SimpleFxStrengthAssociation flames = new PowerManager.SimpleFxStrengthAssociation();
			Set(flames, "_prefabFXModel", TestWorld.Prefab("Flames", typeof(SimpleFx)));
			PowerManager.SimpleFXGameObjectsAssociation fire = new PowerManager.SimpleFXGameObjectsAssociation();
			Set(fire, "_effectType", PowerCard.EEffectType.FIRE);
			Set(fire, "_prefabFXModel", flames);
			Set(manager, "_fxPrefabs", new List<PowerManager.SimpleFXGameObjectsAssociation> { fire });

			PowerManager.PowerTypeFloatAssociation cooldown = new PowerManager.PowerTypeFloatAssociation();
			Set(cooldown, "_type", PowerCard.EProjectileType.ROCK);
			Set(cooldown, "_value", rockCooldown);
			Set(manager.Infos, "_powerCooldowns", new List<PowerManager.PowerTypeFloatAssociation> { cooldown });
		}

		/// <summary>The projectiles' speed, and the duration of a card of each of those rarities.</summary>
		public static void PowerFlight(PowerManager manager, float projectileSpeed, Func<PowerCard.ERarity, float> duration, IEnumerable<PowerCard.ERarity> rarities)
		{
			Set(manager.Infos, "_projectileSpeed", projectileSpeed);
			List<PowerManager.PowerRarityFloatAssociation> durations = new List<PowerManager.PowerRarityFloatAssociation>();
			foreach (PowerCard.ERarity rarity in rarities)
			{
				PowerManager.PowerRarityFloatAssociation entry = new PowerManager.PowerRarityFloatAssociation();
				Set(entry, "_rarity", rarity);
				Set(entry, "_value", duration(rarity));
				durations.Add(entry);
			}
			Set(manager.Infos, "_powerDurationByRarity", durations);
		}

		/// <summary>The passives' table: a slow of strength 1 locks that many turns, every time.</summary>
		public static void SlowTable(PassiveCardManager manager, int turnsToLock)
		{
			PassiveCardManager.SlowStrengthAssociation slow = new PassiveCardManager.SlowStrengthAssociation();
			Set(slow, "_strength", 1);
			Set(slow, "_nbTurnsToLock", turnsToLock);
			Set(slow, "_percentWeight", 100);
			Set(manager, "_slow", new List<PassiveCardManager.SlowStrengthAssociation> { slow });
		}

		/// <summary>The floating texts of those styles (hits, collected coins, mission progress...), each a label of that kind.</summary>
		public static void FloatingTexts<TLabel>(AnimatedTextManager manager, params string[] styles) where TLabel : UILabel
		{
			Type poolById = typeof(AnimatedTextManager).GetNestedType("PoolById", BindingFlags.NonPublic);
			System.Collections.IList pools = (System.Collections.IList)Get(manager, "_textStyleControllerById");
			foreach (string style in styles)
			{
				GameObject text = TestWorld.Prefab("FloatingText");
				TextStyleController controller = Loaded(text.AddComponent<TextStyleController>());
				Set(controller, "_degats", TestWorld.Child(text, "Label").AddComponent<TLabel>());
				Set(controller, "_animation", Loaded(text.AddComponent<SimpleFx>()));
				CyclicPoolWrapper pool = new CyclicPoolWrapper();
				((Pool)Get(pool, "_pool")).Prefab = text;
				object entry = Activator.CreateInstance(poolById, true);
				Set(entry, "_styleId", style);
				Set(entry, "_pool", pool);
				pools.Add(entry);
			}
		}

		/// <summary>The rain of an area power, whose explosions are trigger spheres (see <see cref="TriggerContacts"/>).</summary>
		public static ProjectilesRain Rain(GameObject powers)
		{
			ProjectilesRain rain = Loaded(powers.AddComponent<ProjectilesRain>());
			((Pool)Get(rain, "_explosionDetectionPool")).Prefab = TestWorld.Prefab("Explosion", typeof(SphereCollider), typeof(TriggersAreaDetection));
			return rain;
		}

		static readonly string[] LootPoolNames = { "_powerCardPool", "_passiveCardPool", "_foodTokenPool", "_longerPowerTokenPool",
			"_stoneCoinsTokenPoolSmall", "_stoneCoinsTokenPoolMedium", "_stoneCoinsTokenPoolBig" };

		/// <summary>The loot manager's pools: the prefab given for a pool, an empty prefab for the others.</summary>
		public static void LootPools(InGameLootManager loot, Dictionary<string, GameObject> prefabs)
		{
			foreach (string pool in LootPoolNames)
			{
				GameObject prefab;
				((Pool)Get(loot, pool)).Prefab = prefabs.TryGetValue(pool, out prefab) ? prefab : TestWorld.Prefab(pool);
			}
		}

		/// <summary>A prefab of loot lying on the ground: a collider on the layer that the cursor looks for, and its controller.</summary>
		public static GameObject Lootable<T>(string name) where T : Component
		{
			GameObject prefab = TestWorld.Prefab(name, typeof(BoxCollider));
			prefab.layer = LayerMask.NameToLayer("Lootable");
			Loaded(prefab.AddComponent<T>());
			return prefab;
		}

		/// <summary>Loot tables of the level that always drop what the asset gives.</summary>
		public static LootTableSet Drops(GameObject level, LootItemGen drop)
		{
			LootTableSet tables = TestWorld.Child(level, "LootTables").AddComponent<LootTableSet>();
			Set(tables, "_lootTableList", new List<LootTable> { new LootTable(new List<LootTable.LootTableEntry> { new LootTable.LootTableEntry(drop, 1f) }, 0f, 1) });
			return tables;
		}

		/// <summary>The game camera over the level's middle column, that far along it, looking down at that angle.</summary>
		public static Camera GameCamera(float z, float pitch, bool active = true)
		{
			GameObject camera = new GameObject("GameCamera");
			if (!active)
			{
				camera.SetActive(false);
			}
			camera.transform.position = new Vector3(1.5f, 30f, z);
			camera.transform.rotation = Quaternion.Euler(pitch, 0f, 0f);
			return camera.AddComponent<Camera>();
		}

		/// <summary>The power gestures: a tap fires a local power, a long press an area one (with its highlight of the cells), two fingers slid down a global one if asked.</summary>
		public static GameObject Gestures(bool doubleSlideDown)
		{
			GameObject gestures = new GameObject("Gestures");
			gestures.SetActive(false);
			Set(Loaded(gestures.AddComponent<TapGesture>()), "LinkedPowerType", PowerController.EPowerType.E_LOCAL);
			if (doubleSlideDown)
			{
				Set(Loaded(gestures.AddComponent<DoubleSlideDownGesture>()), "LinkedPowerType", PowerController.EPowerType.E_GLOBAL);
			}
			LongPressGesture longPress = Loaded(gestures.AddComponent<LongPressGesture>());
			Set(longPress, "LinkedPowerType", PowerController.EPowerType.E_AREA);
			Set(longPress, "CircleRadiusIncreasingSpeed", new float[] { 2f, 2f, 0.5f, 0.5f });
			Set(longPress, "_nbBulletRain", new int[] { 150, 200, 250 });
			GameObject highlight = TestWorld.Prefab("HexHighlight", typeof(MeshRenderer));
			highlight.GetComponent<MeshRenderer>().material = new Material(new Shader());
			((Pool)Get(Loaded(gestures.GetComponent<LongPressFeedback>()), "_meshFeedBackPool")).Prefab = highlight;
			gestures.SetActive(true);
			return gestures;
		}

		/// <summary>
		/// The engine's physics, which the stand-in does not simulate: an enabled trigger sphere of an area detection
		/// (the rain's explosions) gets OnTriggerEnter from each enabled character collider that it overlaps.
		/// For EngineLoop.AfterUpdate.
		/// </summary>
		public static readonly Action TriggerContacts = () =>
		{
			foreach (TriggersAreaDetection area in UnityEngine.Object.FindObjectsOfType(typeof(TriggersAreaDetection)))
			{
				SphereCollider sphere = area.GetComponent<SphereCollider>();
				if (sphere == null || !sphere.enabled)
				{
					continue;
				}
				foreach (Character character in UnityEngine.Object.FindObjectsOfType(typeof(Character)))
				{
					if (!character.collider.enabled)
					{
						continue;
					}
					Bounds box = character.collider.bounds;
					Vector3 c = sphere.bounds.center;
					Vector3 closest = new Vector3(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y), Mathf.Clamp(c.z, box.min.z, box.max.z));
					if ((closest - c).magnitude <= sphere.bounds.extents.x)
					{
						area.SendMessage("OnTriggerEnter", character.collider);
					}
				}
			}
		};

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
			Level.RunFrames(seconds);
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
			Assert.True(Level.RunUntil(() => enemy.CurrentGridCell != null, 3f));
			return enemy;
		}
	}
}
