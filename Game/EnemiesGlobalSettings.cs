using UnityEngine;
using System.Collections.Generic;

public class EnemiesGlobalSettings : MonoBehaviour 
{
    [SerializeField]
    public List<float> HPPercentagePerDifficulty;
    [SerializeField]
    public List<float> DamagePercentagePerDifficulty;
    [SerializeField]
    public List<float> PointsPercentagePerDifficulty;

    [SerializeField]
    public float LoopHPPercentage = 3.0f;
    [SerializeField]
    public float LoopDamagePercentage = 3.0f;
    [SerializeField]
    public float LoopPointsPercentage = 3.0f;

    private float GetIncreasedHPPercentage()
    {
        
        int currentDifficulty = CavemenSingleton.DifficultyManager.CurrentDifficulty;
        // if nothing is set, everything is at 100%
        if(currentDifficulty == 0)
        {
            return 0;
        }

        // We remove 1, wich is the difficulty at 0;
        currentDifficulty = currentDifficulty - 1;
        // We go back to the regular values.
        if (currentDifficulty < HPPercentagePerDifficulty.Count)
        {
            return HPPercentagePerDifficulty[currentDifficulty];
        }
        
        // We use last values as a starting point for the extrapolation;
        float lastPercentage = 0;
        int toAdd = currentDifficulty;
        
        if (HPPercentagePerDifficulty.Count > 0)
        {
            lastPercentage = HPPercentagePerDifficulty[HPPercentagePerDifficulty.Count - 1];
            toAdd = currentDifficulty - (HPPercentagePerDifficulty.Count - 1);
        }
        
        return lastPercentage + (toAdd * LoopHPPercentage);
    }

    public int GetIncreasedHP(int baseHP)
    {
        float percentage = GetIncreasedHPPercentage();

        float addedHP = baseHP * (100.0f + percentage)/ 100.0f;

        return (int)addedHP;
    }


    public float GetIncreasedDamagePercentage()
    {

        int currentDifficulty = CavemenSingleton.DifficultyManager.CurrentDifficulty;
        // if nothing is set, everything is at 100%
        if (currentDifficulty == 0)
        {
            return 0;
        }

        // We remove 1, wich is the difficulty at 0;
        currentDifficulty = currentDifficulty - 1;
        // We go back to the regular values.
        if (currentDifficulty < DamagePercentagePerDifficulty.Count)
        {
            return DamagePercentagePerDifficulty[currentDifficulty];
        }

        // We use last values as a starting point for the extrapolation;
        float lastPercentage = 0;
        int toAdd = currentDifficulty;

        if (DamagePercentagePerDifficulty.Count > 0)
        {
            lastPercentage = DamagePercentagePerDifficulty[DamagePercentagePerDifficulty.Count - 1];
            toAdd = currentDifficulty - (DamagePercentagePerDifficulty.Count - 1);
        }

        return lastPercentage + (toAdd * LoopDamagePercentage);
    }

    public int GetIncreasedDamage(int baseDamage)
    {
        float percentage = GetIncreasedDamagePercentage();

        float addedDamage = baseDamage * (100.0f + percentage) / 100.0f;

        return (int)addedDamage;
    }



    private float GetIncreasedPointPercentage()
    {

        int currentDifficulty = CavemenSingleton.DifficultyManager.CurrentDifficulty;
        // if nothing is set, everything is at 100%
        if (currentDifficulty == 0)
        {
            return 0;
        }

        // We remove 1, wich is the difficulty at 0;
        currentDifficulty = currentDifficulty - 1;
        // We go back to the regular values.
        if (currentDifficulty < PointsPercentagePerDifficulty.Count)
        {
            return PointsPercentagePerDifficulty[currentDifficulty];
        }

        // We use last values as a starting point for the extrapolation;
        float lastPercentage = 0;
        int toAdd = currentDifficulty;

        if (PointsPercentagePerDifficulty.Count > 0)
        {
            lastPercentage = PointsPercentagePerDifficulty[PointsPercentagePerDifficulty.Count - 1];
            toAdd = currentDifficulty - (PointsPercentagePerDifficulty.Count - 1);
        }

        return lastPercentage + (toAdd * LoopPointsPercentage);
    }



    public int GetIncreasedPoints(int basePoint)
    {
        float percentage = GetIncreasedPointPercentage();

        float addedPoints = basePoint * (100.0f + percentage) / 100.0f;

        return (int)addedPoints;

    }

    void OnDestroy()
    {
        CavemenSingleton.EnemiesGlobalSettings = null;
    }
    void Awake()
    {
        CavemenSingleton.EnemiesGlobalSettings = this;
    }


}
