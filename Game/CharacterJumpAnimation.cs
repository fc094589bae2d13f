/*
 * Scales a jump animation so the character lands just as it reaches the end of a spline.
 * SetCurveLength works out the travel time from the curve length and the character's speed. It
 * then sets every animation state's speed so the clip's landing point falls at that time, and Play
 * restarts the clip. Start must run first to read the clip length and the character.
 */
using UnityEngine;

public class CharacterJumpAnimation : MonoBehaviour {

    [SerializeField] private Animation _jumpAnimation;
    /// <summary>
    /// Fraction of the clip at which the landing happens.
    /// </summary>
    [SerializeField] private float _landRatioInAnim = 0.81f;

    private float _baseAnimationDuration;
    private Character _character;

    public void SetCurveLength(float curveLength)
    {
        if (_jumpAnimation == null || _character == null)
            return;

        float characterSpeed = _character.speedProperties.Speed;
        float curveTime = curveLength/characterSpeed;
        float landTime = _baseAnimationDuration*_landRatioInAnim;

        // A length of 3 at speed 1.5 takes 2 seconds. With a 1 second clip, landing is at 0.81
        // seconds, giving a ratio of 0.405, so the landing frame plays at 2 seconds.
        float ratio = landTime/curveTime;
        foreach (AnimationState animationState in _jumpAnimation)
        {
            animationState.speed = ratio;
        }
            
    }

    public void Play()
    {
        if (_jumpAnimation != null)
        {
            // Stopping first makes Play restart the clip from the start even if it is mid-jump.
            _jumpAnimation.Stop();
            _jumpAnimation.Play();
        }
    }

    public void Stop()
    {
        if (_jumpAnimation != null)
        {
            _jumpAnimation.Rewind();
            _jumpAnimation.Stop();
        }
    }

    public void Reset()
    {
        if (_jumpAnimation != null)
        {
            foreach (AnimationState animationState in _jumpAnimation)
            {
                // Samples each state at time 0 with full weight and then disables it, leaving the
                // first-frame pose on the character.
                animationState.enabled = true;
                animationState.time = 0f;
                animationState.weight = 1.0f;
                _jumpAnimation.Sample();
                animationState.enabled = false;
            }
        }
    }

    private void Start()
    {
        _character = GetComponent<Character>();
        if (_jumpAnimation != null)
        {
            _baseAnimationDuration = _jumpAnimation.clip.length;
        }
    }
}
