/*
 * Animates a UIFilledSprite's fillAmount from one value toward another at a constant rate per
 * second; nothing moves until StartFilling sets the sprite and rate.
 */
using UnityEngine;

public class FillTween : MonoBehaviour
{
    private bool run = false;

    private UIFilledSprite _sprite;
    private float _to;
    private float _speed = 1f;

	void Start()
	{
	}

    public void StartFilling(float fFrom, float fTo, float time)
    {
        _sprite = GetComponent<UIFilledSprite>();

        _sprite.fillAmount = fFrom;
        // Signed rate per second: filling from 0 to 1 over 2 seconds gives 0.5, and emptying gives
        // a negative rate.
        _speed = (fTo - fFrom) / time;
        _to = fTo;
        run = true;
    }

	void Update()
	{
        if (run)
        {
            _sprite.fillAmount += Time.deltaTime * _speed;
            // The end test follows the sign of the rate; fillAmount is not set to _to here, so the
            // last frame's step can go past it.
            if (_speed >= 0f ? _sprite.fillAmount >= _to : _sprite.fillAmount <= _to)
            {
                run = false;
            }
        }
	}
}
