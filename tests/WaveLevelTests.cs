using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>In a level: waves spawn and walk the hexagonal grid to the hut, harder wave after wave.</summary>
	public class WaveLevelTests
	{
		/// <summary>The level played (LevelBuilder.Play) with one power card in the collection, never fired: no passive acts on the waves.</summary>
		static LevelBuilder Play(int cellsLong, Action<LevelBuilder> configure, params LevelBuilder.WaveSpec[] waves)
		{
			return new LevelBuilder { Cells = cellsLong, Configure = configure, Waves = waves }.FirstLaunch(true, null, new PowerCard { Damage = 1, Strength = 1 }).Play();
		}

		static Character OnlyEnemy(LevelBuilder level)
		{
			GameObject go = level.WaveManager.ActiveEnnemies.FirstOrDefault();
			return go == null ? null : go.GetComponent<Character>();
		}

		/// <summary>A source of the pool plays the sound of that name (the scene's hut names its sounds as their fields).</summary>
		static bool Playing(Pool sources, string sound)
		{
			return sources.ActiveInstances.Any(go => go.GetComponent<AudioSource>().isPlaying && go.GetComponent<AudioSource>().clip.name == sound);
		}

		[Fact]
		public void WavesWalkTheGridCellByCellToTheHutUntilItDiesAndTheLevelEnds()
		{
			LevelBuilder level = new LevelBuilder { Cells = 4, HutHits = 3, Waves = new[] {
				new LevelBuilder.WaveSpec(2, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT),
				new LevelBuilder.WaveSpec(1) } }.FirstLaunch(true, null, new PowerCard { Damage = 1, Strength = 1 }).Play();
			int max = level.Hut.hitPointProperties.maxHitPoint, damage = (max + 2) / 3;
			List<string> log = new List<string>();
			level.WaveManager.newWaveHappened += () => log.Add("wave");
			Action<SpawnPoint, Character> onSpawn = (sp, ch) => log.Add("spawn");
			SpawnPoint.characterIsSpawned += onSpawn;
			level.Hut.HitPointHasChanged += h => log.Add("hut " + h.hitPointProperties.hitPoint);
			bool? victory = null;
			WaveManager.MissionHasFinished onEnd = (v, d) => victory = v;
			WaveManager.MissionHasFinishedEvent += onEnd;
			try
			{
				// The scene gets ready, the first wave starts and its first enemy lands on the path's first cell.
				Character first = null;
				Assert.True(LevelBuilder.RunUntil(() => (first = OnlyEnemy(level)) != null
					&& first.controller.GetCurrentControllerType() == typeof(CharacterControllerWaitNextTurn), 5f));
				Assert.Equal(0, level.PathIndexOf(first));

				// It enters one cell a turn: each cell of the path on the turn after the previous one.
				List<int> cells = new List<int> { 0 };
				List<int> turns = new List<int> { level.TurnManager.NBTurnElapsed };
				LevelBuilder.RunUntil(() =>
				{
					int index = level.PathIndexOf(first);
					if (index > cells[cells.Count - 1])
					{
						cells.Add(index);
						turns.Add(level.TurnManager.NBTurnElapsed);
					}
					return index == level.PathCells.Count - 1;
				}, 10f);
				Assert.Equal(new[] { 0, 1, 2, 3 }, cells);
				Assert.Equal(Enumerable.Range(turns[1], 3), turns.Skip(1));

				// Each enemy that reaches the hut takes its damage (a third of the hut's hit points) off the hut; the second wave
				// starts as the last enemy of the first arrives; the third hit kills the hut and the level ends in defeat.
				Assert.True(LevelBuilder.RunUntil(() => victory != null, 60f));
				Assert.Equal(new[] { "wave", "spawn", "spawn", "hut " + (max - damage), "wave", "hut " + (max - 2 * damage), "spawn", "hut 0" }, log);
				Assert.False(victory.Value);
				Assert.True(CavemenSingleton.InGameFlow.InContinueMode);
			}
			finally
			{
				WaveManager.MissionHasFinishedEvent -= onEnd;
				SpawnPoint.characterIsSpawned -= onSpawn;
			}
		}

		[Fact]
		public void TheGridFindsTheCellUnderAPointAndGivesEachCellItsSixNeighbours()
		{
			HexagonalGrid grid = Play(4, null).Grid;

			// The hexagons tile the grid's area: a point lies in the cell whose centre is nearest.
			for (float x = 0.05f; x < 3f; x += 0.137f)
			{
				for (float z = 0.05f; z < 3 * LevelBuilder.CellHeight; z += 0.131f)
				{
					Assert.Same(grid.GetClosestCellToPoint(new Vector3(x, 0f, z)), grid.GetCellAtCoordinates(x, z));
				}
			}

			// A cell's neighbours are the cells one cell height away, in both kinds of column; at the edge the missing ones are null.
			foreach (GridCell cell in grid.GridCells())
			{
				HashSet<GridCell> adjacent = grid.GridCells().Where(other => other != cell
					&& Mathf.Abs((other.transform.position - cell.transform.position).magnitude - LevelBuilder.CellHeight) < 0.01f).ToHashSet();
				Assert.Equal(6, cell.NeighbourCells.Length);
				Assert.Equal(adjacent, cell.NeighbourCells.Where(n => n != null).ToHashSet());
			}
		}

		[Fact]
		public void AnEnemyWaitsWhileTheNextCellIsTakenAndNoneSpawnsOnATakenFirstCell()
		{
			LevelBuilder level = Play(4, null);
			level.RunUntilPlaying();
			Character slow = level.SpawnEnemy();
			slow.TurnToWaitBetweenMove = 3; // a slow kind: four turns a cell
			LevelBuilder.RunFrames(1f);
			Assert.Equal(0, level.PathIndexOf(slow));
			Assert.Null(level.SpawnEnemy());

			Assert.True(LevelBuilder.RunUntil(() => level.PathIndexOf(slow) == 1, 10f));
			Character fast = level.SpawnEnemy();
			Assert.NotNull(fast);
			Assert.True(LevelBuilder.RunUntil(() => fast.controller.GetCurrentControllerType() == typeof(CharacterControllerWaitNextTurn), 2f));
			int landed = level.TurnManager.NBTurnElapsed;

			int slowLeft = -1;
			int fastMoved = -1;
			LevelBuilder.RunUntil(() =>
			{
				Assert.NotEqual(level.PathIndexOf(slow), level.PathIndexOf(fast));
				if (slowLeft < 0 && level.PathIndexOf(slow) == 2) slowLeft = level.TurnManager.NBTurnElapsed;
				if (fastMoved < 0 && level.PathIndexOf(fast) == 1) fastMoved = level.TurnManager.NBTurnElapsed;
				return fastMoved >= 0;
			}, 15f);
			// The fast one stayed on the first cell for turns, and followed on the turn after the slow one left.
			Assert.True(slowLeft - landed >= 2, "waited " + (slowLeft - landed) + " turns");
			Assert.Equal(slowLeft + 1, fastMoved);
		}

		[Fact]
		public void DifficultyRaisesTheHitPointsAndDamageOfLaterWaves()
		{
			// Ten one-enemy waves, one after the other, of enemies of 100 hit points that take 100 off the hut.
			LevelBuilder.WaveSpec[] waves = Enumerable.Range(0, 10).Select(i => new LevelBuilder.WaveSpec(1, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)).ToArray();
			LevelBuilder level = Play(2, l =>
			{
				LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_baseHp", 100);
				LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_baseDamage", 100);
				l.Hut.hitPointProperties.maxHitPoint = 100000;
			}, waves);
			List<int> hitPoints = new List<int>();
			Action<SpawnPoint, Character> onSpawn = (sp, ch) => hitPoints.Add(ch.hitPointProperties.hitPoint);
			SpawnPoint.characterIsSpawned += onSpawn;
			List<int> hut = new List<int> { level.Hut.hitPointProperties.maxHitPoint };
			level.Hut.HitPointHasChanged += h => hut.Add(h.hitPointProperties.hitPoint);
			try
			{
				Assert.True(LevelBuilder.RunUntil(() => hut.Count == 11, 120f));
			}
			finally
			{
				SpawnPoint.characterIsSpawned -= onSpawn;
			}

			// The scene's difficulty lists no wave and no percentage: it rises every few waves (its loop), and each rise
			// past the first adds the loop's percentage to the hit points and damage.
			int loop = (int)LevelBuilder.Get(level.Difficulty, "LoopDifficultyIncrease");
			Assert.Empty((List<int>)LevelBuilder.Get(level.Difficulty, "WaveIndexesIncreaseDifficulty"));
			Assert.Empty(level.EnemySettings.HPPercentagePerDifficulty);
			Assert.Empty(level.EnemySettings.DamagePercentagePerDifficulty);
			int[] rises = Enumerable.Range(1, 10).Select(wave => Math.Max(0, wave / loop - 1)).ToArray();
			Assert.Equal(rises.Select(r => (int)(100 * (100f + r * level.EnemySettings.LoopHPPercentage) / 100f)), hitPoints);
			Assert.Equal(rises.Select(r => (int)(100 * (100f + r * level.EnemySettings.LoopDamagePercentage) / 100f)), hut.Zip(hut.Skip(1), (before, after) => before - after));
			Assert.Contains(hitPoints, hp => hp > 100);
		}

		[Fact]
		public void TheHutPlaysTheAttackSoundOfTheKindThatReachesItThenItsImpactSound()
		{
			LevelBuilder level = Play(2, null, new LevelBuilder.WaveSpec(1));
			Pool sources = (Pool)LevelBuilder.Get(CavemenSingleton.AudioManagerInstance, "audioSourcePool");

			Assert.True(LevelBuilder.RunUntil(() => level.Hut.hitPointProperties.hitPoint < level.Hut.hitPointProperties.maxHitPoint, 15f));
			Assert.True(Playing(sources, "_humanMeleeAttack"));
			Assert.False(Playing(sources, "_femaleMeleeAttack"));
			Assert.False(Playing(sources, "_soundImpact"));
			LevelBuilder.RunFrames(0.3f);
			Assert.True(Playing(sources, "_soundImpact"));
		}
	}
}
