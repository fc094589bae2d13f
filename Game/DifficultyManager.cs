/*
 * Tracks a difficulty level that rises at chosen wave numbers and then every fixed number of waves
 * after the last chosen one. Awake publishes the instance on CavemenSingleton. Start sets the
 * starting level and subscribes NewWave to the wave manager, so a wave manager must exist by then.
 * GetMinimumCardStrength maps the level to a card strength through a table, extending it linearly
 * past its end and clamping the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class DifficultyManager : MonoBehaviour
{
    [SerializeField]
    private List<int> WaveIndexesIncreaseDifficulty;
	[SerializeField]
	private int _startingDifficulty;

    private int _currentDifficulty;
    private int _currentWaveIndex;

    [SerializeField]
    private List<int> _minimumCardStrengthPerDifficulty;

    [SerializeField]
    private int LoopDifficultyIncrease = 5;
    [SerializeField]
    private int _loopMinimumCardStrengthIncrease = 1;
    [SerializeField]
    private int _cardStrengthClamp = 6;

    /// <summary>
    /// With indexes [3, 7] and a loop of 5: wave 7 is true, wave 5 is false, wave 12 is true (7 +
    /// 5) and wave 10 is false. With an empty list, every multiple of 5 is true.
    /// </summary>
    public bool HasIncreaseDifficulty(int waveIndex)
    {
        int lastIndex = 0;
        if (WaveIndexesIncreaseDifficulty.Count > 0)
        {
            lastIndex = WaveIndexesIncreaseDifficulty[WaveIndexesIncreaseDifficulty.Count-1];
        }
        if (waveIndex == lastIndex)
        {
            return true;
        }
        else if (waveIndex < lastIndex)
        {
            return WaveIndexesIncreaseDifficulty.Contains(waveIndex);
        }
        else
        { 
            int indexDelta = waveIndex - lastIndex;
            return (indexDelta % LoopDifficultyIncrease == 0);
        }
    }

    public int CurrentDifficulty
    {
        get { return _currentDifficulty; }
    }

    // Use this for initialization
	void Start ()
    {
		_currentDifficulty = _startingDifficulty;
        _currentWaveIndex = 0;

        CavemenSingleton.WaveManagerInstance.newWaveHappened += NewWave;
	}

    void OnDestroy()
    {
        CavemenSingleton.DifficultyManager = null;
        if(CavemenSingleton.WaveManagerInstance != null)
        {
            CavemenSingleton.WaveManagerInstance.newWaveHappened -= NewWave;
        }
    }
	
    void Awake()
    {
        // Registered in Awake so other objects can find it before any Start runs.
        CavemenSingleton.DifficultyManager = this;
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    public void NewWave()
    {
        // The index is increased before the check, so the first wave tested is 1.
        _currentWaveIndex++;
        if (!HasIncreaseDifficulty(_currentWaveIndex))
        {
            return;
        }
        _currentDifficulty++;
    }

    /// <summary>
    /// With the table [1, 2, 3], an increase of 1 and a clamp of 6: level 1 gives 2, level 5 gives
    /// 3 + 3 = 6, and level 7 gives 8, which is clamped to 6. With an empty table the result is the
    /// level times the increase.
    /// </summary>
    public int GetMinimumCardStrength()
    {
        int currentDifficulty = _currentDifficulty;
        // We go back to the regular values.
        if (currentDifficulty < _minimumCardStrengthPerDifficulty.Count)
        {
            return ClampCardStrength(_minimumCardStrengthPerDifficulty[currentDifficulty]);
        }
        // We use last values as a starting point for the extrapolation;
        int lastCardStrength = 0;
        int diffDifficulty = currentDifficulty;
        
        if (_minimumCardStrengthPerDifficulty.Count > 0)
        {
            lastCardStrength = _minimumCardStrengthPerDifficulty[_minimumCardStrengthPerDifficulty.Count - 1];
            diffDifficulty = currentDifficulty - (_minimumCardStrengthPerDifficulty.Count - 1);
        }
        
        return ClampCardStrength(lastCardStrength + (diffDifficulty * _loopMinimumCardStrengthIncrease));
    }

    private int ClampCardStrength(int cardStrength)
    {
        // Results are kept between 1 and _cardStrengthClamp inclusive.
        return Mathf.Clamp(cardStrength, 1, _cardStrengthClamp);
    }
}
