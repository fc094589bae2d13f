/*
 * Builds the statistics screen. StatistiqueScreen creates one StatistiqueItem row under a grid for
 * each key in StaticGameData.Statistiques. Each row shows that key as its localized title and
 * fills its value label from stored user settings, score records or the current card deck. The
 * kill counters read here use the same E_DICT_STATS keys, such as "Ennemies_killed" and
 * "E_T_REX_killed", that the kill statistics code increments. Rows are created in onSwitchMiddle
 * and destroyed in onSwitchFinishExit, so values are read again each time the rows are rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatistiqueItem : MonoBehaviour
{
    [SerializeField] private UILabel labelName;
    [SerializeField] private UILabel labelStat;

    /// <summary>
    /// Picks the value by exact string comparison on the key. A key with no matching branch leaves
    /// the value label as the prefab had it.
    /// </summary>
    public void Init(string name)
    {
        labelName.GetComponent<UILabelValbezo>().KeyLoc = name;

        int count = 0;
        if (name == "StatsMenu_BestScore_Easy")
        {
            labelStat.text = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_EASY).ToString();
        }
        else if (name == "StatsMenu_BestScore_Normal")
        {
            labelStat.text = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_NORMAL).ToString();
        }
        else if (name == "StatsMenu_BestScore_Hard")
        {
            labelStat.text = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_HARD).ToString();
        }
        else if (name == "StatsMenu_BestTime_Easy")
        {
            int val = ScoreManager.BestTime(WaveManager.EDifficulty.E_DIFFICULTY_EASY);
            // Formats the value as the quotient by 60, a colon, and the two-digit remainder: 125
            // gives "2:05" and 59 gives "0:59".
            labelStat.text = (val / 60) + ":" + (val % 60).ToString("00");
        }
        else if (name == "StatsMenu_BestTime_Medium")
        {
            int val = ScoreManager.BestTime(WaveManager.EDifficulty.E_DIFFICULTY_NORMAL);
            labelStat.text = (val / 60) + ":" + (val % 60).ToString("00");
        }
        else if (name == "StatsMenu_BestTime_Hard")
        {
            int val = ScoreManager.BestTime(WaveManager.EDifficulty.E_DIFFICULTY_HARD);
            labelStat.text = (val / 60) + ":" + (val % 60).ToString("00");
        }
        else if (name == "StatsMenu_TotalKills")
        {
            // This is a total across all enemy types, kept under its own key rather than summed
            // from the per-type counters below.
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, "Ennemies_killed", out count);
            labelStat.text = count.ToString();
        }
        else if (name == "StatsMenu_GamesPlayed")
        {
            int val = 0;
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.PUBLIC, "NumberGamedPlayed", out val);
            labelStat.GetComponent<UILabelValbezo>().KeyLoc = val.ToString();
        }
        else if (name == "StatsMenu_Missions")
        {
            int val = 0;
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded", out val);
            labelStat.GetComponent<UILabelValbezo>().KeyLoc = val.ToString();
        }
        else if (name == "StatsMenu_TRex")
        {
            count = 0;
            // Concatenating an enum value with a string uses the enum's name, so the key read here
            // is "E_T_REX_killed", the same name the kill counter writes.
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, Character.ECharacterType.E_T_REX + "_killed", out count);
            labelStat.text = count.ToString();
        }
        else if (name == "StatsMenu_Mammoth")
        {
            count = 0;
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, Character.ECharacterType.E_MAMMOTH + "_killed", out count);
            labelStat.text = count.ToString();
        }
        else if (name == "StatsMenu_Humans")
        {
            count = 0;
            // A literal key is read here because the kill counter stores every character type
            // whose name contains HUMAN under one "E_HUMAN" counter.
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, "E_HUMAN_killed", out count);
            labelStat.text = count.ToString();
        }
        else if (name == "StatsMenu_Triceratops")
        {
            count = 0;
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, Character.ECharacterType.E_TRICERATOPS + "_killed", out count);
            labelStat.text = count.ToString();
        }
        else if (name == "StatsMenu_Tigers")
        {
            count = 0;
            Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, Character.ECharacterType.E_SAVERTOOTH_TIGERS + "_killed", out count);
            labelStat.text = count.ToString();
        }
        else if (name == "StatsMenu_Deck")
        {
            // The deck value is the sum of the passive and power card scores, the same figure the
            // analytics code reports as PlayerDeckValue.
            int deckScore = CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore() + CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore();
            labelStat.text = deckScore.ToString();
        }
    }
}

public class StatistiqueScreen : MonoBehaviour
{
    [SerializeField] private UIGrid _gridPannel;
    [SerializeField] private GameObject _statsItemPrefab;
    [SerializeField] private UIPanel _profilPanel;
    private List<StatistiqueItem> statsItem = new List<StatistiqueItem>();

    /// <summary>
    /// Destroys the row objects but keeps the list that refers to them. onSwitchMiddle replaces the
    /// list before the next build.
    /// </summary>
    private void onSwitchFinishExit()
    {
        foreach (StatistiqueItem item in statsItem)
        {
            Destroy(item.gameObject);
        }
    }

    private void onSwitchMiddle()
    {
        // A fresh list drops the references to rows destroyed by the previous exit.
        statsItem = new List<StatistiqueItem>();
        foreach (string name in StaticGameData.Statistiques)
        {
            StatistiqueItem obj = null;
            obj = NGUITools.AddChild(_gridPannel.gameObject, _statsItemPrefab.gameObject).GetComponent<StatistiqueItem>();
            // Zero position and unit scale give each row a neutral start. The grid's Reposition
            // call at the end sets the final layout.
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.transform.localScale = Vector3.one;
            obj.Init(name);
            statsItem.Add(obj);
        }
        // Every drag-contents child, new rows included, is bound to the first draggable panel
        // found under this screen, so dragging any row scrolls that panel.
        UIDraggablePanel scrollView = GetComponentInChildren<UIDraggablePanel>();
        foreach (UIDragPanelContents content in GetComponentsInChildren<UIDragPanelContents>())
        {
            content.draggablePanel = scrollView;
        }
        // Runs after all rows exist, so the grid lays out the full set in one pass.
        _gridPannel.Reposition();
    }
}
