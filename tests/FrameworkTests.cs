using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;
using static Valbezo.Tests.TestSetup;

namespace Valbezo.Tests
{
	/// <summary>The framework's remaining jobs: stages, effects, camera shake, timers, sound routing, pause signals, web bridge, asset-bundle loader, debug console.</summary>
	public class FrameworkTests : IDisposable
	{
		const float Step = 1f / 30f;

		/// <summary>Leaves no override, forced language or static signal behind for the next tests.</summary>
		public void Dispose()
		{
			Fresh();
			ResetLocalisation();
		}

		// ---------------------------------------------------------------- stages

		[Fact]
		public void BootStrapEntersTheRootStageAndItsChildrenAndAButtonSwitchesMenus()
		{
			Fresh();
			GameObject transitions = new GameObject("MenuTransitionManager");
			MenuTransitionManager manager = transitions.AddComponent<MenuTransitionManager>();
			Set(manager, "_uiRoot", transitions.AddComponent<UIRoot>());
			Set(manager, "_uiCamera", transitions.AddComponent<Camera>());
			manager.SetTransition(MenuTransitionManager.EMenuTransition.FROM_BOTTOM);

			MenuStage menuA = new GameObject("MenuA").AddComponent<MenuStage>();
			MenuStage menuB = new GameObject("MenuB").AddComponent<MenuStage>();
			menuB.gameObject.SetActive(false);
			GameObject button = new GameObject("GoToB");
			button.transform.parent = menuA.transform;
			button.AddComponent<BoxCollider>();
			ButtonMenuTransition click = button.AddComponent<ButtonMenuTransition>();
			Set(click, "_currentStage", menuA);
			Set(click, "_nextStageName", "B");
			Set(click, "_transition", MenuTransitionManager.EMenuTransition.FROM_LEFT);

			NamedSubStageStage menus = new GameObject("Menus").AddComponent<NamedSubStageStage>();
			AddNamedStage(menus, "A", menuA);
			AddNamedStage(menus, "B", menuB);
			ConcurentStages root = new GameObject("Root").AddComponent<ConcurentStages>();
			((IList)Get(root, "_concurrentStages")).Add(menus);
			Set(new GameObject("Boot").AddComponent<StageBootStrap>(), "_rootStage", root);

			EngineLoop.Frame(Step);
			Assert.True(root.Active && menus.Active && menuA.Active);
			Assert.False(menuB.Active);
			Assert.Same(menus, menuA.ParentStage);
			Assert.False(button.GetComponent<Collider>().enabled); // buttons wait for the slide in

			LevelBuilder.RunFrames(0.5f);
			Assert.True(button.GetComponent<Collider>().enabled);
			UICamera.Tap(button);
			Assert.False(menuA.Active);
			Assert.True(menuB.Active && menuB.gameObject.activeSelf);
			Assert.True(menuA.gameObject.activeSelf); // still sliding out

			LevelBuilder.RunFrames(0.5f);
			Assert.False(menuA.gameObject.activeSelf);
			Assert.Equal(manager.CameraWidth, menuA.transform.localPosition.x, 3); // slid out one camera width to the right
			Assert.True(manager.CameraWidth > 0f);
			Assert.Equal(0f, menuB.transform.localPosition.x, 3);
		}

		[Fact]
		public void NamedStageSkipsDuplicateNamesAndRefusesUnknownOrEarlyMoves()
		{
			Fresh();
			ConcurentStages first = new GameObject("First").AddComponent<ConcurentStages>();
			ConcurentStages twin = new GameObject("Twin").AddComponent<ConcurentStages>();
			ConcurentStages second = new GameObject("Second").AddComponent<ConcurentStages>();
			NamedSubStageStage named = new GameObject("Named").AddComponent<NamedSubStageStage>();
			AddNamedStage(named, "one", first);
			AddNamedStage(named, "one", twin);
			AddNamedStage(named, "two", second);
			int entered = 0;
			named.onEnterStageEvent += () => entered++;

			named.Init(null);
			Assert.True(first.Initialized && second.Initialized);
			Assert.False(twin.Initialized);

			named.GoToStage("two"); // not entered yet
			Assert.False(second.Active);

			named.EnterStage();
			named.EnterStage(); // a second enter is refused
			Assert.Equal(1, entered);
			Assert.True(first.Active);

			named.GoToStage("three");
			Assert.True(first.Active);
			named.GoToStage("two");
			Assert.False(first.Active);
			Assert.True(second.Active);

			named.LeaveStage();
			Assert.False(second.Active);
		}

		// ---------------------------------------------------------------- effects and pause signals

		[Fact]
		public void EffectPlaysUntilStoppedThenSignalsItsEnd()
		{
			Fresh();
			ParticleSystem particles;
			SimpleFx fx = ParticleFx(out particles);
			Assert.False(particles.gameObject.activeSelf); // hidden until played

			int ended = 0, stopped = 0, endEvents = 0;
			fx.fXEndEvent += go => endEvents++;
			fx.StartFx(go => ended++);
			Assert.True(fx.Playing);
			Assert.True(particles.gameObject.activeSelf && particles.isPlaying);

			LevelBuilder.RunFrames(1f);
			Assert.True(fx.Playing);
			Assert.Equal(0, ended);

			fx.StopFx(go => stopped++);
			EngineLoop.Frame(Step);
			Assert.False(fx.Playing);
			Assert.Equal(1, stopped);
			Assert.Equal(1, ended);
			Assert.Equal(1, endEvents);
			Assert.False(particles.gameObject.activeSelf);
		}

		[Fact]
		public void EffectHoldsWhilePausedAndForgetsItsHandlerWhenTheSceneExits()
		{
			Fresh();
			ParticleSystem particles;
			SimpleFx fx = ParticleFx(out particles);
			int ended = 0;
			fx.StartFx(go => ended++);

			InGameStageHelper.Pause();
			Assert.True(InGameStageHelper.Paused);
			Assert.Equal(0f, particles.playbackSpeed);
			LevelBuilder.RunFrames(10f); // twice the particles' own duration
			Assert.True(fx.Playing);

			InGameStageHelper.Resume();
			Assert.Equal(1f, particles.playbackSpeed);
			LevelBuilder.RunFrames(5.2f);
			Assert.False(fx.Playing);
			Assert.Equal(1, ended);

			int endEvents = 0;
			fx.fXEndEvent += go => endEvents++;
			fx.StartFx(go => ended++);
			InGameStageHelper.StartExit();
			InGameStageHelper.Pause(); // no longer followed
			Assert.Equal(1f, particles.playbackSpeed);
			InGameStageHelper.Resume();
			fx.StopImmediate();
			Assert.Equal(1, ended); // the start handler was dropped on exit
			Assert.Equal(1, endEvents);
		}

		[Fact]
		public void ProjectileSignalsItsHitThenItsEnd()
		{
			Fresh();
			SimpleProjectile stone = new GameObject("Stone").AddComponent<SimpleProjectile>();
			stone.Speed = 30f; // one unit a frame
			stone.SetSource(Vector3.zero);
			stone.SetTarget(new Vector3(4.5f, 0f, 0f));
			List<string> signals = new List<string>();
			stone.fXHitEvent += go => signals.Add("hit event");
			stone.StartFx(go => signals.Add("end"), go => signals.Add("hit"));

			LevelBuilder.RunFrames(4 * Step);
			Assert.Empty(signals);
			Assert.Equal(4f, stone.transform.position.x, 3);
			EngineLoop.Frame(Step);
			Assert.Equal(new[] { "hit", "hit event", "end" }, signals);
		}

		// ---------------------------------------------------------------- camera shake

		[Fact]
		public void CameraShakeFromALoopingEffectMovesTheCameraUntilStoppedThenSettles()
		{
			Fresh();
			// The scene's camera over a level, the game running.
			new LevelBuilder { Cells = 2 }.FirstLaunch().Play().RunUntilPlaying();
			CameraController camera = Camera.main.GetComponent<CameraController>();
			LevelBuilder.RunFrames(2f); // the camera's move to the hut
			Vector3 rest = camera.transform.position;

			SimpleFx fx = NewFx("Quake", "CameraShakeInfo", "_cameraShakeAtStart", "_inheritLooping", true);
			fx.Loop = true;
			fx.StartFx();
			float farthest = 0f;
			for (float t = 0f; t < 2f; t += Step)
			{
				EngineLoop.Frame(Step);
				farthest = Mathf.Max(farthest, (camera.transform.position - rest).magnitude);
			}
			Assert.True(farthest > 0.5f, "the camera did not shake: " + farthest);
			Assert.True(fx.Playing);

			fx.StopFx();
			EngineLoop.Frame(Step);
			Assert.False(fx.Playing);
			LevelBuilder.RunFrames(1.2f); // the shake's duration to die out
			Assert.True((camera.transform.position - rest).magnitude < 1e-4f, "the camera did not settle: " + camera.transform.position);
		}

		// ---------------------------------------------------------------- timers

		[Fact]
		public void GameplayTimerFiresAfterItsTimeAndNotWhileTheGameIsPaused()
		{
			// A game (launched again until the scene draws the hut mission for it): the mission's timer runs from the game's start (the hut unhit) for its duration.
			LevelBuilder game = new LevelBuilder();
			do
				game.FirstLaunch().Play().RunUntilPlaying();
			while (!LevelBuilder.Drawn("Mission_Easy_Hut30"));
			HutMission mission = (HutMission)CavemenSingleton.MissionManager.CurrentMissions.Find(m => m is HutMission);
			float duration = mission.HutProperties.Duration;
			int fired = 0;
			mission.Timer.timerEndedEvent += () => fired++;

			LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
			LevelBuilder.RunFrames(duration);
			Assert.Equal(0, fired);
			LevelBuilder.Tap("Pause/Resume");
			LevelBuilder.RunFrames(duration - mission.Timer.timerTime - 0.5f);
			Assert.Equal(0, fired);
			LevelBuilder.RunFrames(1f);
			Assert.Equal(1, fired);
			LevelBuilder.RunFrames(duration - 1f); // one-shot: a new run of the timer takes its whole duration
			Assert.Equal(1, fired);
		}

		[Fact]
		public void GlobalTimerRunsAtTheDebugTimeFactorAndAStoppedTimerNeverFires()
		{
			Fresh();
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.timeFactor", "2");
			new GameObject("TimeManager").AddComponent<ValbezoGlobalTimeManager>();
			List<int> elapsed = new List<int>();
			Action<int> onElapsed = n => elapsed.Add(n);
			ValbezoGlobalTimeManager.OnTimeElapsed += onElapsed;
			try
			{
				int fired = 0, stoppedFired = 0;
				ValbezoGlobalTimeManager.StartTimer(4, t => fired++);
				ValbezoTimer stopped = ValbezoGlobalTimeManager.StartTimer(1, t => stoppedFired++);
				EngineLoop.Frame(Step);
				Assert.Equal(2f, ValbezoGlobalTimeManager.TimeFactor);
				ValbezoGlobalTimeManager.StopTimer(stopped);

				LevelBuilder.RunFrames(1.8f);
				Assert.Equal(0, fired);
				LevelBuilder.RunFrames(0.3f); // 4 game seconds pass in 2 real ones
				Assert.Equal(1, fired);
				Assert.Equal(0, stoppedFired);
				Assert.Empty(elapsed);
				LevelBuilder.RunFrames(3.1f); // past 10 game seconds
				Assert.Equal(new[] { 10 }, elapsed);
			}
			finally
			{
				ValbezoGlobalTimeManager.OnTimeElapsed -= onElapsed;
			}
		}

		// ---------------------------------------------------------------- sound routing

		[Fact]
		public void EffectSoundPlaysThroughTheRegisteredAudioManager()
		{
			Fresh();
			AudioClip roar = AudioClip.Create("Roar", 44100, 1, 44100, false, false); // one second
			Assert.Null(AudioManagerHelper.PlaySoundAtPos(roar, Vector3.zero, false)); // nobody registered

			LevelBuilder.Launch(); // the scene's AudioManager

			SimpleFx fx = NewFx("RoarFx", "RandomSound", "_soundsAtStart", "_randomSoundToPlay", new List<AudioClip> { roar });
			fx.transform.position = new Vector3(3f, 0f, 0f);
			int ended = 0;
			fx.StartFx(go => ended++);
			AudioSource played = fx.GetComponentInChildren<AudioSource>();
			Assert.NotNull(played);
			Assert.Same(roar, played.clip);
			Assert.True(played.isPlaying);
			Assert.Equal(3f, played.transform.position.x, 3);

			LevelBuilder.RunFrames(0.8f);
			Assert.Equal(0, ended);
			LevelBuilder.RunFrames(0.4f);
			Assert.Equal(1, ended);
			Assert.False(played.isPlaying);
		}

		// ---------------------------------------------------------------- web-page bridge

		[Fact]
		public void WebBridgeCallsThePageAndKeepsItsAnswerAcrossTheSceneItLoads()
		{
			Fresh();
			JavaScriptBridge bridge = new GameObject("JavaScriptBridge").AddComponent<JavaScriptBridge>();
			Assert.Same(bridge, JavaScriptBridge.Instance);

			JavaScriptBridge.DoPayment("coins", 100, "EUR", "Coins", "A bag of coins");
			Assert.Equal("doPayment(coins, 100, EUR, Coins, A bag of coins)", Application.LastExternalCall);
			JavaScriptBridge.GetWindowLocation();
			Assert.Equal("getWindowLocation()", Application.LastExternalCall);
			Assert.Null(JavaScriptBridge.WindowLocationUrl);

			bridge.gameObject.SendMessage("GetWindowLocationCallback", "http://127.0.0.1:8080/game");
			EngineLoop.Frame(Step);
			Assert.Equal("http://127.0.0.1:8080/game", JavaScriptBridge.WindowLocationUrl);
			Assert.Equal("UserSettingsLoader", Application.loadedLevelName);
			Assert.True(bridge != null); // kept across the load
		}

		// ---------------------------------------------------------------- asset bundles

		[Fact]
		public void AssetBundleBuildWaitsInTheLoaderForItsBundlesWhereTheBuildConfigSaysAndForTheGameThenOpensTheMenu()
		{
			Fresh();
			using (TestWorld.LocalServer server = BundleServer(HttpStatusCode.OK))
			{
				List<string> scenes = new List<string>();
				BundleBuild(server, scenes);

				RunUntil(() => server.Requests.Count == 1 && Application.loadedLevelName == "MainMenu");
				Assert.Equal("/ama/index.php?key=local&file=v1levels", server.Requests[0]);
				Assert.Equal("Loader", scenes[0]);
				Assert.True(ValbezoGame.IsInitialized);
				Assert.True(CavemenSingleton.MenuFlow.InMenu);
			}
		}

		[Fact]
		public void LoaderRetriesAFailedBundleAfterItsDelay()
		{
			Fresh();
			using (TestWorld.LocalServer server = BundleServer(HttpStatusCode.NotFound, HttpStatusCode.OK))
			{
				Loader loader = BundleBuild(server, new List<string>());

				RunUntil(() => server.Requests.Count == 1);
				LevelBuilder.RunFrames((float)Get(loader, "_retryDelay") - 1.5f); // the launch's second of frames may have run since the failure
				Assert.Single(server.Requests); // waits out the retry delay
				RunUntil(() => server.Requests.Count == 2 && Application.loadedLevelName == "MainMenu");
			}
		}

		// ---------------------------------------------------------------- debug console

		[Fact]
		public void DebugConsoleIsRemovedUnlessTheBuildConfigTurnsItOn()
		{
			Fresh();
			ShopTests.StartGame();
			Assert.Null(GameObject.Find("DebugConsole"));
			Assert.DoesNotContain("Debug", GUI.LastDrawnTexts);
		}

		[Fact]
		public void DebugConsoleRunsCommandsFromItsDataFile()
		{
			Fresh();
			ShopTests.StartGame(() => BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.displayConsole", "true"));
			Assert.Equal(new[] { "Debug" }, GUI.LastDrawnTexts);

			Gui("Debug"); // open
			Assert.Equal(new[] { "Cheats", "Utils", "Shop", "Business", "Facebook", "GameCenter", "Leaks" }, Grid());

			Gui("Cheats", "FreeMoney");
			Assert.Equal(new[] { "100", "1000", "10000" }, Grid());
			int money = Shop.Instance.CurrentMoney;
			Gui("1000");
			Assert.Equal(money + 1000, Shop.Instance.CurrentMoney);
			Assert.Contains("Cheats", Grid()); // back to the categories

			Gui("Utils", "SwitchLang", "fre");
			Assert.Equal(ValbezoLocManager.AvailableLanguages.French, ValbezoLocManager.GetCurrentLanguage());

			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "consoleKey", "kept");
			Gui("Utils", "SaveGame");
			string value;
			Assert.True(new UserSettings().GetStoredValue(EEnvDict.Player, "consoleKey", out value));
			Assert.Equal("kept", value);
			Gui("Utils", "DeleteSaveFile");
			Assert.False(new UserSettings().GetStoredValue(EEnvDict.Player, "consoleKey", out value));

			Gui("Utils", "SetRandomValues");
			string printed = TestWorld.Captured(() => Gui("Utils", "DisplayValues"), false);
			Assert.Contains("vec (10.0, 15.0, 20.0)", printed);
			Assert.Contains("booltest True", printed);

			Gui("Utils", "Back");
			Assert.Contains("Cheats", Grid());
			Gui("Debug"); // close
			EngineLoop.Frame(Step);
			Assert.Equal(new[] { "Debug" }, GUI.LastDrawnTexts);
		}

		// ---------------------------------------------------------------- helpers

		static readonly string[] ConsoleControls = { "Back", "Previous", "Next", "Debug" };

		/// <summary>Presses each immediate-mode button in turn, one frame each.</summary>
		static void Gui(params string[] texts)
		{
			foreach (string text in texts)
			{
				GUI.Press(text);
				EngineLoop.Frame(Step);
			}
		}

		/// <summary>The console's entries drawn by the last frame, without its control buttons.</summary>
		static List<string> Grid()
		{
			EngineLoop.Frame(Step);
			List<string> grid = new List<string>(GUI.LastDrawnTexts);
			grid.RemoveAll(t => Array.IndexOf(ConsoleControls, t) >= 0);
			return grid;
		}

		/// <summary>
		/// Start's scene booted with the asset-bundle build config and the bundles' server; the Loader's scene, as it loads (the
		/// scenes it loads are added to <paramref name="scenes"/>), gets the levels' bundle, which the levels come from.
		/// </summary>
		static Loader BundleBuild(TestWorld.LocalServer server, List<string> scenes)
		{
			Loader loader = null;
			// While the loader waits, the game's menu flow looks for the menu screen that the next scene holds.
			ExceptionExpected = true;
			LevelBuilder.Launch(() =>
			{
				BuildConfigVariables.Instance.SetOverrideVariable("valbezo.authoring.asset.bundle.not.used", "false");
				BuildConfigVariables.Instance.SetOverrideVariable("valbezo.downloader.ama.base.url", server.BaseUrl + "ama");
			}, scene =>
			{
				scenes.Add(scene);
				if (scene == "Loader")
				{
					loader = (Loader)UnityEngine.Object.FindObjectOfType(typeof(Loader));
					Set(loader, "_assetBundleNames", new[] { "levels" });
				}
			});
			return loader;
		}

		/// <summary>An effect whose one element is a particle system on a child object.</summary>
		static SimpleFx ParticleFx(out ParticleSystem particles)
		{
			GameObject sparks = new GameObject("Sparks");
			particles = sparks.AddComponent<ParticleSystem>();
			SimpleFx fx = NewFx("SparksFx", "ParticleSystemInfo", "_particleSystemsAtStart", "_particleSytem", particles);
			sparks.transform.parent = fx.transform;
			return fx;
		}

		/// <summary>A SimpleFx holding one element of the named kind, its fields set as the inspector would, before its Awake.</summary>
		static SimpleFx NewFx(string name, string elementType, string listField, params object[] fields)
		{
			object element = Activator.CreateInstance(typeof(SimpleFx).GetNestedType(elementType, BindingFlags.NonPublic), true);
			for (int i = 0; i < fields.Length; i += 2)
			{
				Set(element, (string)fields[i], fields[i + 1]);
			}
			GameObject go = new GameObject(name);
			go.SetActive(false);
			SimpleFx fx = go.AddComponent<SimpleFx>();
			((IList)Get(fx, listField)).Add(element);
			go.SetActive(true);
			return fx;
		}

		static void AddNamedStage(NamedSubStageStage parent, string name, AbstractStage stage)
		{
			object named = Activator.CreateInstance(typeof(NamedSubStageStage).GetNestedType("NamedStage", BindingFlags.NonPublic), true);
			Set(named, "_name", name);
			Set(named, "_stage", stage);
			((IList)Get(parent, "_subStages")).Add(named);
		}

		/// <summary>Frames until it is done, each after 10 ms of real time for the local server's thread.</summary>
		static void RunUntil(Func<bool> done)
		{
			Assert.True(LevelBuilder.RunUntil(() =>
			{
				Thread.Sleep(10);
				return done();
			}, 500 * Step), "timed out");
		}

		/// <summary>An empty world, and the static state of the parts under test set back as a new run has it.</summary>
		static void Fresh()
		{
			EngineLoop.Reset();
			SetStatic(typeof(CavemenSingleton), "_instance", null);
			SetStatic(typeof(BuildConfigVariables), "_instance", null);
			SetStatic(typeof(UserSettings), "_instance", null);
			SetStatic(typeof(ShackableCameraController), "_driver", null);
			SetStatic(typeof(AudioManagerHelper), "_audioManager", null);
			SetStatic(typeof(InGameStageHelper), "_paused", false);
			SetStatic(typeof(MenuTransitionManager), "_instance", null);
			SetStatic(typeof(JavaScriptBridge), "_instance", null);
			SetStatic(typeof(JavaScriptBridge), "_windowLocationUrl", null);
			SetStatic(typeof(LoadingSceneManager), "_currentLevelName", null);
			SetStatic(typeof(ValbezoGlobalTimeManager), "_fTimeFactor", 1f);
			((IList)GetStatic(typeof(ValbezoGlobalTimeManager), "_TimerList")).Clear();
		}

		/// <summary>A download server on this machine: answers each request with the next status (the last one repeats) and records the paths asked for.</summary>
		static TestWorld.LocalServer BundleServer(params HttpStatusCode[] answers)
		{
			return new TestWorld.LocalServer(new byte[] { 1, 2, 3 }, answers);
		}
	}
}
