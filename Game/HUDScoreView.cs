/*
 * Shows the score and the score multiplier from the score manager. On each points event the label
 * counts from the value shown at that moment to the manager's new total over
 * _scoreIncrementDuration seconds, and a scale tween plays. Multiplier changes update the label
 * text and pick a color from _multiplierColor. Handlers are added in Start and removed in
 * OnDestroy while the manager still exists.
 */
using UnityEngine;

public class HUDScoreView : MonoBehaviour
{
    public UILabel _scoreLabel;
    public UILabel _multiplierLabel;
    public UISprite _multiplierBackground;

    [SerializeField]
    private TweenScale _scoreLabelScale;
	
    [SerializeField]
    private TweenScale _multiplierLabelScale;

    private float _currentTimeEffect = 0.0f;
    /// <summary>
    /// Score shown at the start of the current count animation, and it equals _aimedScore when no
    /// animation is running.
    /// </summary>
    private int _startScoreEffect;
    private int _aimedScore;

    /// <summary>
    /// Index i holds the color for multiplier i+1, and Reset uses index 0 for x1.
    /// </summary>
    [SerializeField]
    private Color[] _multiplierColor = new Color[4];

    [SerializeField]
    private float _scoreIncrementDuration = 0.5f;

    private void Start()
    {
        CavemenSingleton.ScoreManagerInstance.PointsHaveBeenEarnedEvent += ScoreChanged;
        CavemenSingleton.ScoreManagerInstance.MultiplierHasChangedEvent += MultiplierChanged;

        Reset();
    }

    private void OnDestroy()
    {
		if(CavemenSingleton.ScoreManagerInstance != null)
		{
        	CavemenSingleton.ScoreManagerInstance.PointsHaveBeenEarnedEvent -= ScoreChanged;
			CavemenSingleton.ScoreManagerInstance.MultiplierHasChangedEvent -= MultiplierChanged;
		}

    }

    public void Reset()
    {
        if (_scoreLabel != null)
        {
            _scoreLabel.text = "" + 0;
        }

        if (_multiplierLabel != null)
        {
            _multiplierLabel.gameObject.SetActive(true);
            _multiplierLabel.text = "x1";
            _multiplierLabel.color = _multiplierColor[0];
        }
        if (_multiplierBackground != null)
        {
            _multiplierBackground.gameObject.SetActive(true);
        }

    }

    void Update()
    {
        if (_startScoreEffect != _aimedScore)
        {
            _currentTimeEffect += Time.deltaTime;
            // On the last frame the label shows the exact target, and the animation ends because
            // start now equals aimed.
            bool lastEffect = _currentTimeEffect >= _scoreIncrementDuration;
            int value = _aimedScore;
            if (lastEffect)
            {
                _startScoreEffect = _aimedScore;
            }
            else
            {
                _currentTimeEffect = Mathf.Clamp(_currentTimeEffect, 0, _scoreIncrementDuration);
                float ratioEffect = _currentTimeEffect / _scoreIncrementDuration;
                // E.g. from 100 to 200 with 0.25 of 0.5 seconds elapsed the label shows 150.
                value = (int)Mathf.Lerp(_startScoreEffect, _aimedScore, ratioEffect);
            }
            
            if (_scoreLabel != null)
            {
                _scoreLabel.text = "" + value;
            }
        }
    }

    public void ScoreChanged(int nbPoints, int currentMultipler, Hittable deadObject)
    {
        if (_startScoreEffect != _aimedScore)
        {
            // If an animation is running, the new animation starts from the value currently shown,
            // e.g. 150 in the case above, so the label does not jump back.
            _startScoreEffect = (int)Mathf.Lerp(_startScoreEffect, _aimedScore, Mathf.InverseLerp(0, _scoreIncrementDuration, _currentTimeEffect));
        }
        _aimedScore = CavemenSingleton.ScoreManagerInstance.NbPoints;
        _currentTimeEffect = 0.0f;
        if (_scoreLabelScale != null)
        {
            _scoreLabelScale.Reset();
            _scoreLabelScale.Play(true);
        }
    }

    public void MultiplierChanged(int oldMultiplier, int newMultiplier)
    {
        
        // A multiplier of 0 leaves the label unchanged.
        if (newMultiplier == 0)
        {
            return;
        }

        Color multiplierColor = Color.red;

        if (newMultiplier > _multiplierColor.Length)
        {
            Debug.LogError("[HUDScoreView] The mulitplier is too big : " + newMultiplier+" (max : "+_multiplierColor.Length+")");
            return;
        }

        // E.g. a multiplier of 3 uses index 2, and any value above the array length is logged and
        // ignored.
        multiplierColor = _multiplierColor[newMultiplier - 1];


        if (_multiplierLabel != null)
        {
            _multiplierLabel.text = "x" + newMultiplier;
            _multiplierLabel.color = multiplierColor;
        }
        
        if (_multiplierLabelScale != null)
        {
            _multiplierLabelScale.Reset();
            _multiplierLabelScale.Play(true);
        }
    }
}
