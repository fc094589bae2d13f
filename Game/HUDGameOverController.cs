/*
 * Fills the game-over screen's labels once, in Start, from the score manager, the shop and the
 * stone-coin manager: final score, coins owned, and coins and XP gained, with the score-record
 * label shown only on a high score.
 */
#region

using Valbezo;
using UnityEngine;

#endregion

public class HUDGameOverController : MonoBehaviour
{
    public UILabel _score;
    public UILabel _scoreRecord;

    public UILabel _rank;
    public UILabel _rankRecord;

    public UILabel _gainStoneCoins;
    public UILabel _gainXp;
    public UILabel _currentLevel;
    public UILabel _numberStoneCoins;
    public UIFilledSprite _xpBar;

    private void Start()
    {
        _score.text = "Score\n" + CavemenSingleton.ScoreManagerInstance.NbPoints;
        if (CavemenSingleton.ScoreManagerInstance.IsHighScore)
        {
            _scoreRecord.enabled = true;
        }
        else
        {
            _scoreRecord.enabled = false;
        }
        // The rank-record label is always hidden; _rank, _currentLevel and _xpBar are not written
        // here.
        _rankRecord.enabled = false;

        _numberStoneCoins.text = Shop.Instance.CurrentMoney.ToString();
        _gainStoneCoins.text = "+" + CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins;
        _gainXp.text = "XP +" + CavemenSingleton.ScoreManagerInstance.NbXpEarned;
    }

    private void Update()
    {
    }
}
