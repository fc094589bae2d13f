/*
 * Holds comma-separated animation names for defeat, victory and rescue-team endings, set in the
 * inspector, and returns a random entry from each. The getters read from lists that stay empty
 * until Init splits the strings into them, so Init must be called first.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EndGameProperties
{
    [SerializeField] private string _defeatAnimationName = "WC_To_Walk";
    private List<string> _defeatAnimationNamesList = new List<string>();

    [SerializeField] private string _victoryAnimationName = "WC_To_Walk";
    private List<string> _victoryAnimationNamesList = new List<string>();

    [SerializeField] private string _rescueTeamAnimationName = "Sneeze";
    private List<string> _rescueAnimationNamesList = new List<string>();

    public string DefeatAnimationName
    {
        get
        {
            // Random.Range with int bounds excludes the maximum; a list from "A,B" yields index 0
            // or 1.
            return _defeatAnimationNamesList[Random.Range(0, _defeatAnimationNamesList.Count)];
        }
    }

    public string VictoryAnimationName
    {
        get
        {
            return _victoryAnimationNamesList[Random.Range(0, _victoryAnimationNamesList.Count)];
        }
    }

    public string RescueTeamAnimationName
    {
        get
        {
            return _rescueAnimationNamesList[Random.Range(0, _rescueAnimationNamesList.Count)];
        }
    }

    public void Init()
    {
        // Split keeps surrounding spaces, so a space after a comma becomes part of the next name.
        _defeatAnimationNamesList.AddRange(_defeatAnimationName.Split(','));
        _victoryAnimationNamesList.AddRange(_victoryAnimationName.Split(','));
        _rescueAnimationNamesList.AddRange(_rescueTeamAnimationName.Split(','));
    }
}
